/*
 * Runs the update check and the login over an LSTP client. CheckUpdate sends the running version
 * to the server. If nothing newer comes back, the form is unlocked and the code either logs in at
 * once or focuses the user name. Otherwise RequestFiles downloads each listed file into the
 * UpdateFiles folder and runs the finish callback once the count is reached. Login reuses the
 * client stored by CheckUpdate, so CheckUpdate must run first. Server replies arrive in callbacks,
 * so every change to a control goes through the Dispatcher.
 */
using FySystem;
using FySystem.Extension;
using FySystem.IO;
using FySystem.Net.LSTP;
using FySystem.Net.LSTP.MC;
using FySystem.Secure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace FPet.Controls.Login
{
    /// <summary>
    /// LoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoginControl : UserControl
    {
        /// <summary>
        /// Download root next to the executable; the trailing backslash matters because file tags
        /// are appended to it directly.
        /// </summary>
        public static string BASE_PATH = AppDomain.CurrentDomain.BaseDirectory + @"UpdateFiles\";
        private Action _updateFinishedCallback = null;
        private LSTPMCClient _client = null;
        /// <summary>
        /// Static, so one count is shared by every LoginControl instance; RequestFiles resets it at
        /// the start of each download round.
        /// </summary>
        private static int _totalFiles = 0;

        public Action<LoginControl> OnClickRegister { get; set; }
        public Action<LoginControl, CSon> OnLoginSuccess { get; set; }

        public string UserName
        {
            get => this.txtUser.Text;
            set => this.txtUser.Text = value;
        }
        public string Password
        {
            get => this.pwd.Password;
            set => this.pwd.Password = value;
        }
        public bool IsRememberMe
        {
            // An unchecked box and an indeterminate (null) box both read as false.
            get => this.chkRemUserAndPwd.IsChecked.HasValue ? this.chkRemUserAndPwd.IsChecked.Value : false;
            set => this.chkRemUserAndPwd.IsChecked = value;
        }
        public bool IsAutoLogin
        {
            get => this.chkAutoLogin.IsChecked.HasValue ? this.chkAutoLogin.IsChecked.Value : false;
            set => this.chkAutoLogin.IsChecked = value;
        }

        public LoginControl()
        {
            InitializeComponent();
        }

        public void CheckUpdate(LSTPMCClient client, string version, Action updateFinishedCallback)
        {
            try
            {
                // Stored so that Login can reuse the same connection later.
                _client = client;

                if (!Directory.Exists(BASE_PATH))
                    Directory.CreateDirectory(BASE_PATH);

                _updateFinishedCallback = updateFinishedCallback;

                CSon request = new CSon(CSon.CSonTypes.Object);
                request.Add("ver", version);

                // BeginCall returns at once; the lambda runs when the server answers.
                client.LSTPConnection.BeginCall(new LSTPWebRequest("/ApiUpdate/CheckUpdate") { Body = request }, (LSTPResponse response) =>
                {
                    try
                    {
                        if (response.Status != 0)
                        {
                            this.ShowMsg(response.Error);
                            return;
                        }

                        CSon resbody = response.Body;
                        string newVer = resbody["ver"].StringValue;
                        // An empty or whitespace "ver" means the server has nothing newer, so the
                        // bar is filled and the form is unlocked before the login step.
                        if (string.IsNullOrWhiteSpace(newVer))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                this.proUpdate.Value = 100;
                                this.txtPro.Text = "当前已为最新版本……";
                                this.grdMain.IsEnabled = true;

                                // With auto login checked, the user name and password already in
                                // the boxes are submitted straight away; otherwise the cursor is
                                // placed in the user name box.
                                if (this.IsAutoLogin)
                                    this.Login();
                                else
                                    this.ProcessLogin();
                            });

                            return;
                        }

                        List<string> files = new List<string>();
                        // Each entry of "files" is read as a string and later sent back unchanged
                        // to GetFile.
                        foreach (CSon file in resbody["files"].Values)
                        {
                            files.Add(file.StringValue);
                        }

                        // An empty list starts no download.
                        if (files.IsNullOrEmpty() == false)
                            this.RequestFiles(client, files, newVer);
                    }
                    catch (Exception ex)
                    {
                        // The outer catch cannot see exceptions from this callback, because it
                        // runs later on another call stack, so they are shown here.
                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(ex.Message);
                        });
                    }
                });

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void RequestFiles(LSTPMCClient client, List<string> files, string ver)
        {
            try
            {
                _totalFiles = 0;

                // The connection calls this when a file transfer starts, and the returned config
                // tells it where to write the file.
                client.LSTPConnection.OnBeginReceiveFile = (fileRequest) =>
                {
                    ReceiveFileConfig ret = new ReceiveFileConfig();
                    try
                    {
                        ret.Path = "";

                        string baseDir = Path.GetFullPath(BASE_PATH);
                        // The separator is appended so that a sibling folder whose name only
                        // begins with the same text, such as "UpdateFilesOld", fails the prefix
                        // test.
                        if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            baseDir += Path.DirectorySeparatorChar;

                        // GetFullPath resolves ".." segments in the tag, so a tag like "..\x.dll"
                        // resolves outside baseDir and is rejected below.
                        string destName = Path.GetFullPath(BASE_PATH + fileRequest.Tag);
                        if (!destName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                            throw new Exception("文件路径无效：" + fileRequest.Tag);

                        ret.DestName = destName;

                        // Folders named inside the tag are created before the transfer writes into
                        // them.
                        string dir = new FileInfo(ret.DestName).DirectoryName.NVL("");
                        if (Directory.Exists(dir) == false)
                            Directory.CreateDirectory(dir);

                        this.Dispatcher.Invoke(() =>
                        {
                            this.txtPro.Text = "正在下载文件：" + fileRequest.FileName;
                        });
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(ex.Message);
                        });
                    }

                    // If an error was shown, the config is still returned, with Path "" and
                    // whatever DestName was set before the failure.
                    return ret;
                };

                client.LSTPConnection.OnEndReceiveFile = (fileRequest) =>
                {
                    // The multiply runs in int and the division in double, so fractions are kept.
                    // Example: with 8 files, the third completion sets the bar to 3*100/8 = 37.5.
                    _totalFiles++;
                    this.Dispatcher.Invoke(() =>
                    {
                        this.proUpdate.Value = (double)(_totalFiles * 100) / files.Count;
                    });

                    // When every requested file has finished, the bar is forced to 100. The finish
                    // callback then runs on the thread that raised this event, not through the
                    // Dispatcher.
                    if(_totalFiles >= files.Count)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.txtPro.Text = "文件下载完成……";
                            this.proUpdate.Value = 100;
                        });

                        if (_updateFinishedCallback != null)
                            _updateFinishedCallback();
                    }
                };

                // The handlers above are installed before any request goes out, so no transfer
                // starts unobserved. All requests are sent one after another without waiting for
                // earlier ones.
                foreach (string file in files)
                {
                    CSon request = new CSon(CSon.CSonTypes.Object);
                    request.Add("file", file);
                    request.Add("ver", ver);
                    client.LSTPConnection.BeginCall(new LSTPWebRequest("/ApiUpdate/GetFile") { Body = request }, (LSTPResponse response) =>
                    {
                        // Only failed requests are handled here; successful ones are counted
                        // through OnEndReceiveFile.
                        if (response.Status != 0)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(response.Error);
                            });
                        }
                    });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Login();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Login()
        {
            try
            {
                // The form stays disabled while the call is in flight. It is enabled again only on
                // failure; on success, control passes to OnLoginSuccess.
                this.grdMain.IsEnabled = false;

                CSon request = new CSon(CSon.CSonTypes.Object);
                request.Add("username", this.UserName);
                request.Add("pwd", this.Password);

                // _client is set by CheckUpdate; the exception reaches btnLogin_Click, which shows
                // it.
                if (_client == null)
                    throw new Exception("传入连接为空~");

                _client.LSTPConnection.BeginCall(new LSTPWebRequest("/apiusers/login") { Body = request }, (response) =>
                {
                    if (response.Status != 0)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(response.Error);
                            this.grdMain.IsEnabled = true;
                        });

                        return;
                    }

                    // The response body is handed to the subscriber on the UI thread.
                    if (this.OnLoginSuccess != null)
                        this.Dispatcher.Invoke(() =>
                        {
                            OnLoginSuccess(this, response.Body);
                        });
                });
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnClickRegister != null)
                this.OnClickRegister(this);
        }

        private void ShowMsg(string msg)
        {
            this.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(msg);
            });
        }

        /// <summary>
        /// Uses Invoke because it is reached from the update-check callback.
        /// </summary>
        private void ProcessLogin()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.txtUser.Focus();
                });
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(ex.Message);
                });
            }
        }
    }
}
