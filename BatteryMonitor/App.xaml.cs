/*
 * Application-level handlers: on startup it updates the DevExpress application theme name,
 * initializes I18N and sets the language to zh; on exit it saves the default settings.
 */
using BatteryMonitor.Properties;
using DevExpress.Xpf.Core;
using System.Windows;

namespace BatteryMonitor
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void OnAppStartup_UpdateThemeName(object sender, StartupEventArgs e)
        {
            ApplicationThemeHelper.UpdateApplicationThemeName();
        
            I18N.Initialize();
            I18N.CurrentLanguage = "zh";
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Settings.Default.Save();
        }
    }
}
