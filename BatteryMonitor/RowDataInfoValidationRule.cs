/*
 * Validation helpers for WPF data entry. RowDataInfoValidationRule checks a whole binding group by
 * collecting the IDataErrorInfo.Error text of its items. SNDataValidationRule limits a serial
 * number string to 30 characters and fails with a localized message. CommonFun reports whether
 * generated DataGrid or ListBox item containers currently carry a validation error, so callers can
 * test a grid or list before accepting its edits.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Data;

namespace BatteryMonitor
{
    public class RowDataInfoValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The rule must be used at binding-group level, since value is cast directly and any
            // other type throws InvalidCastException.
            BindingGroup bindingGroup = (BindingGroup)value;
            // Stays null until the first error is found, so null after the loop means every item
            // passed.
            StringBuilder sb = null;

            foreach (object item in bindingGroup.Items)
            {
                // Items that do not implement IDataErrorInfo are skipped and cannot fail the
                // check.
                IDataErrorInfo info = item as IDataErrorInfo;
                if (info != null)
                {
                    if (!string.IsNullOrEmpty(info.Error))
                    {
                        if (sb == null)
                        {
                            sb = new StringBuilder();
                        }

                        // Messages are joined with a comma, so items reporting "A" and "B" give
                        // "A, B".
                        sb.Append((sb.Length > 0 ? ", " : "") + info.Error);
                    }
                }
            }

            if (sb != null)
            {
                return new ValidationResult(false, sb.ToString());
            }

            return ValidationResult.ValidResult;
        }
    }
    public class SNDataValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            String str = (String)value;
            // A string of exactly 30 characters passes; 31 or more fails.
            if (str.Length > 30)
            {
                return new ValidationResult(false, (String)App.Current.Resources["SnSettingForm_BatSnTooLong"]);
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
    public class CommonFun
    {
        public static Boolean DataGridRowsHasError(DataGrid dg)
        {
            Boolean hasErro = false;
            for (int i = 0; i < dg.Items.Count; i++)
            {
                // ContainerFromIndex returns null for items whose container has not been
                // generated, for example when virtualized off screen, so those items are not
                // checked and cannot make the result true.
                DependencyObject dependencyObject = dg.ItemContainerGenerator.ContainerFromIndex(i);
                if (dependencyObject != null)
                {
                    if (System.Windows.Controls.Validation.GetHasError(dependencyObject))
                    {
                        hasErro = true;
                        break;
                    }
                }
            }
            return hasErro;
        }

        /// <summary>
        /// Same check for one row; an index without a generated container reports false rather than
        /// an error.
        /// </summary>
        public static Boolean DataGridRowHasError(DataGrid dg, int index)
        {
            Boolean hasErro = false;
            DependencyObject dependencyObject = dg.ItemContainerGenerator.ContainerFromIndex(index);
            if (dependencyObject != null)
            {
                if (System.Windows.Controls.Validation.GetHasError(dependencyObject))
                {
                    hasErro = true;
                }
            }
            return hasErro;
        }
        public static Boolean ListBoxItemsHasErro(System.Windows.Controls.ListBox ls)
        {
            Boolean hasErro = false;
            for (int i = 0; i < ls.Items.Count; i++)
            {
                DependencyObject dependencyObject = ls.ItemContainerGenerator.ContainerFromIndex(i);
                if (dependencyObject != null)
                {
                    if (System.Windows.Controls.Validation.GetHasError(dependencyObject))
                    {
                        hasErro = true;
                        break;
                    }
                }
            }
            return hasErro;
        }
        public static Boolean ListBoxItemHasErro(System.Windows.Controls.ListBox ls, int index)
        {
            Boolean hasErro = false;
            DependencyObject dependencyObject = ls.ItemContainerGenerator.ContainerFromIndex(index);
            if (dependencyObject != null)
            {
                if (System.Windows.Controls.Validation.GetHasError(dependencyObject))
                {
                    hasErro = true;
                }
            }
            return hasErro;
        }
    }
}
