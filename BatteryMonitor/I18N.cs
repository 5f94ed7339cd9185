/*
 * Swaps the application's language texts: setting CurrentLanguage builds a resource dictionary
 * from Lang/{value}.xaml, removes the one merged before and merges the new one, so resource keys
 * resolve in the new language. Initialize starts with "zh".
 */
using System;
using System.Windows;

namespace BatteryMonitor
{
    /// <summary>
    /// Loads the texts of the current language (Lang/{language}.xaml) into the application
    /// resources, where the windows read them.
    /// </summary>
    public static class I18N
    {
        private static ResourceDictionary languageDictionary;
        private static string currentLanguage;

        public static void Initialize()
        {
            CurrentLanguage = "zh";
        }

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                // Setting Source loads the file here, so a missing language throws before the old
                // dictionary is removed and the current language stays.
                dictionary.Source = new Uri(string.Format("/BatteryMonitor;component/Lang/{0}.xaml", value), UriKind.Relative);
                if (languageDictionary != null)
                    Application.Current.Resources.MergedDictionaries.Remove(languageDictionary);
                Application.Current.Resources.MergedDictionaries.Add(dictionary);
                languageDictionary = dictionary;
                currentLanguage = value;
            }
        }
    }
}
