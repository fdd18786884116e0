/*
 * Loads settings into the login control, creates the shared server client and starts an update
 * check when the window is built. ShowRegister swaps the login and register controls. After a
 * successful login, the window saves the entered credentials, parses the user and pet from the
 * reply and replaces itself with the main window. InstallUpdate hands a wait, copy and restart job
 * to PowerShell, then shuts the app down.
 */
using FPet.Controls.Login;
using FySystem.IO;
using FySystem.Net.LSTP.MC;
using Models.DTO;
using Models.Entities;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using System.Windows;

namespace FPet.Global.Windows
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();

            try
            {
                // This must run first, since every line below reads ProjResources.Settings; if it
                // throws, the catch shows the message and no client is created.
                ProjResources.Settings = Settings.Load();
                this.ctlLogin.UserName = ProjResources.Settings.UserName;
                this.ctlLogin.Password = ProjResources.Settings.Password;
                this.ctlLogin.IsRememberMe = ProjResources.Settings.IsRememberMe;
                this.ctlLogin.IsAutoLogin = ProjResources.Settings.IsAutoLogin;
                this.ctlLogin.OnClickRegister = (ctl) =>
                {
                    // Client is read at click time, so this gets the client created further down.
                    this.ctlRegister.Client = ProjResources.Client;
                    this.ShowRegister(true);
                };
                this.ctlLogin.OnLoginSuccess = this.LoginSuccess;
                this.ctlRegister.OnCancel = () => this.ShowRegister(false);
                this.ctlRegister.OnRegisterSuccess = (ctl) => this.ShowRegister(false);

                ProjResources.Client = new LSTPMCClient(ProjResources.Settings.ServerIP, ProjResources.Settings.ServerPort, typeof(App).Assembly);
                this.ctlLogin.CheckUpdate(ProjResources.Client, Assembly.GetExecutingAssembly().GetName().Version!.ToString(), this.InstallUpdate);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ShowRegister(bool isRegister)
        {
            this.ctlRegister.Visibility = isRegister ? Visibility.Visible : Visibility.Collapsed;
            this.ctlLogin.Visibility = isRegister ? Visibility.Collapsed : Visibility.Visible;
        }

        private void LoginSuccess(LoginControl ctl, CSon body)
        {
            try
            {
                ProjResources.Settings.UserName = ctl.UserName;
                // With remember-me off, the stored password is blanked, so settings.json keeps it
                // only when asked.
                ProjResources.Settings.Password = ctl.IsRememberMe ? ctl.Password : string.Empty;
                ProjResources.Settings.IsRememberMe = ctl.IsRememberMe;
                ProjResources.Settings.IsAutoLogin = ctl.IsAutoLogin;
                ProjResources.Settings.Save();

                // The user and pet arrive as JSON text inside string fields and are parsed again
                // here; any failure lands in the catch and this window stays open.
                ProjUtils.User = JsonSerializer.Deserialize<User>(body["user"].StringValue!);
                ProjUtils.Pet = JsonSerializer.Deserialize<ClientProperties>(body["mpet"].StringValue!)!;
                new MainWindow().Show();
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 程序退出后把下载的文件复制到程序目录，再重新启动
        /// </summary>
        private void InstallUpdate()
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Wait-Process holds until this process exits. xcopy /E /Y then copies all
                    // downloaded files and subfolders over the program folder without prompting,
                    // and Start-Process relaunches this executable.
                    string command = $"Wait-Process -Id {Environment.ProcessId}; xcopy '{LoginControl.BASE_PATH}*' '{AppDomain.CurrentDomain.BaseDirectory}' /E /Y; Start-Process '{Environment.ProcessPath}'";
                    Process.Start(new ProcessStartInfo("powershell.exe") { ArgumentList = { "-NoProfile", "-Command", command }, CreateNoWindow = true });
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            });
        }
    }
}
