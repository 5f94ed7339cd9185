/*
 * Dialog that stores the user name and password as app settings when the password and its
 * confirmation match, then offers to restart the program; Cancel closes the window without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace BatteryMonitor
{
    /// <summary>
    /// UpdUserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UpdUserInfo : Window
    {
        public UpdUserInfo()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the two passwords are compared, ordinally and case-sensitively, and the user
            // name is stored as typed, even if empty.
            if (this.passwordTxb.Password.Equals(this.confirmPasswordTxb.Password))
            {
                StudioCtrl.setAppSettingItem("UserName", this.userNameTxb.Text);
                StudioCtrl.setAppSettingItem("Password", this.passwordTxb.Password);
                MessageBoxResult mbr = MessageBox.Show((string)Application.Current.Resources["UpdForm_UserInfoResetSucess"],
                    (string)Application.Current.Resources["UpdForm_Tips"],
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Information);
                if (mbr == MessageBoxResult.Yes)
                {
                    // On Yes this requests shutdown, pauses two seconds in this handler, then
                    // starts BatteryMonitor.exe from the base directory; on No both settings stay
                    // saved and the dialog stays open.
                    Application.Current.Shutdown();
                    System.Threading.Thread.Sleep(2000);
                    string sysDir = AppDomain.CurrentDomain.BaseDirectory;
                    Process.Start(Path.Combine(sysDir, "BatteryMonitor.exe"));
                }
            }
            else
            {
                MessageBox.Show((string)Application.Current.Resources["UpdForm_UserInfoResetFail"]);
            }
        }

        private void CancleBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
