/*
 * Converts temperatures between Celsius, Fahrenheit and Kelvin, identifying each unit by either
 * its localized resource name or its symbol. Every conversion goes through Celsius: GetC
 * normalizes the source value and Get then converts that Celsius value to the target unit. The
 * float and decimal overloads follow the same steps.
 */
using System;
using System.Windows;

namespace BatteryMonitor
{
    public class Temperature
    {
        /// <summary>
        /// These names are read from application resources when the class is first used, so
        /// App.Current must exist by then.
        /// </summary>
        public static String C_Degree = (String)App.Current.Resources["Temperature_DegreesCelsius"];
        public static String C_DegreeSymbol = "℃";
        public static String F_Degree = (String)App.Current.Resources["Temperature_Fahrenheit"];
        public static String F_DegreeSymbol = "F";
        public static String K_Degree = (String)App.Current.Resources["Temperature_Kelvin"];
        public static String K_DegreeSymbol = "K";
        public enum TmprType
        {
            K,
            C,
            F,
            NonTmpr
        }

        /// <summary>
        /// Comparison is exact and case-sensitive; any string matching neither a name nor a symbol
        /// yields NonTmpr.
        /// </summary>
        public static TmprType GetType(String typeStr)
        {
            TmprType type;
            if (typeStr == C_Degree || typeStr == C_DegreeSymbol)
            {
                type = TmprType.C;
            }
            else if (typeStr == K_Degree || typeStr == K_DegreeSymbol)
            {
                type = TmprType.K;
            }
            else if (typeStr == F_Degree || typeStr == F_DegreeSymbol)
            {
                type = TmprType.F;
            }
            else
            {
                type = TmprType.NonTmpr;
            }
            return type;
        }

        public static float GetC(float srcVal, String srcTypeStr)
        {
            float desVal = 0.0f;
            TmprType srcType = GetType(srcTypeStr);
            if (srcType == TmprType.C)
            {
                // Celsius input is truncated toward zero to a whole number, so 21.7 becomes 21.
                Int32 origVal = (Int32)srcVal;
                desVal = origVal;
            }
            else if (srcType == TmprType.F)
            {
                // Example: 212 F gives (212 - 32) * 5 / 9 = 100.
                desVal = (srcVal - 32.0f) * 5.0f / 9.0f;
            }
            else
            {
                // Any source that is not Celsius or Fahrenheit, including NonTmpr, is treated as
                // Kelvin with a 273.1 offset: 373.1 gives 100.
                desVal = (srcVal - 273.1f);
            }
            return desVal;
        }

        public static float Get(String desTypeStr, float srcVal, String srcTypeStr)
        {
            float desVal = 0.0f;

            float CVal = GetC(srcVal, srcTypeStr);

            TmprType desType = GetType(desTypeStr);

            if (desType == TmprType.C)
            {
                desVal = CVal;
            }
            else if (desType == TmprType.F)
            {
                desVal = (CVal * 9.0f / 5.0f + 32.0f);
            }
            else
            {
                // Any target other than C or F, including NonTmpr, is returned as Kelvin.
                desVal = CVal + 273.1f;
            }

            return desVal;
        }
        public static decimal GetC(decimal srcVal, String srcTypeStr)
        {
            decimal desVal = 0.0m;
            TmprType srcType = GetType(srcTypeStr);
            if (srcType == TmprType.C)
            {
                Int32 origVal = (Int32)srcVal;
                // Values from 32768 up are read as 16-bit two's complement: 65535 gives (~65535 +
                // 1) & 0xFFFF = 1, so -1, and 32768 gives -32768.
                if (origVal >= 32768)
                    origVal = -((~origVal + 1) & 0xFFFF);
                desVal = origVal;
            }
            else if (srcType == TmprType.F)
            {
                desVal = (srcVal - 32m) * 5m / 9m;
            }
            else
            {
                desVal = (srcVal - 273.1m);
            }
            return desVal;
        }

        public static decimal Get(String desTypeStr, decimal srcVal, String srcTypeStr)
        {
            decimal desVal = 0.0m;

            decimal CVal = GetC(srcVal, srcTypeStr);

            TmprType desType = GetType(desTypeStr);

            if (desType == TmprType.C)
            {
                desVal = CVal;
            }
            else if (desType == TmprType.F)
            {
                desVal = (CVal * 9m / 5m + 32m);
            }
            else
            {
                desVal = (CVal + 273.1m);
            }

            return desVal;
        }
    }
}
