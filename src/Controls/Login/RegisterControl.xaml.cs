/*
 * Collects the registration fields, checks that none is blank, and sends them to the server's
 * register endpoint. On success it shows a message and notifies the owner; on failure it enables
 * the form again. Validation failures are thrown as exceptions and shown by the click handler's
 * own catch.
 */
using FySystem.Net.LSTP;
using FySystem.Net.LSTP.MC;
using FySystem.IO;
using FySystem.Secure;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FPet.Controls.Login
{
    /// <summary>
    /// RegisterControl.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterControl : UserControl
    {
        public Action OnCancel { get; set; }
        public Action<RegisterControl> OnRegisterSuccess { get; set; }
        /// <summary>
        /// Must be assigned before OK is clicked, because btnOk_Click calls through it directly.
        /// </summary>
        public LSTPMCClient Client { get; set; }

        public RegisterControl()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.OnCancel != null)
                    this.OnCancel();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string user = this.txtUser.Text;
                string pwd = this.pwd.Password;
                string pwdConfirm = this.pwdConfirm.Password;
                string nickName = this.txtNickName.Text;
                // An indeterminate (null) male radio button counts as not checked.
                bool gender = this.rdoMale.IsChecked.HasValue && this.rdoMale.IsChecked.Value;

                if (string.IsNullOrWhiteSpace(user))
                    throw new Exception("请输入用户名~");

                if (string.IsNullOrWhiteSpace(pwd))
                    throw new Exception("请输入密码~");

                // Only emptiness is checked here; the two passwords are not compared in this
                // method, and both hashes are sent.
                if (string.IsNullOrWhiteSpace(pwdConfirm))
                    throw new Exception("请输入确认密码~");

                if (string.IsNullOrWhiteSpace(nickName))
                    throw new Exception("请输入昵称~");

                CSon request = new CSon(CSon.CSonTypes.Object);
                // Only the user name is trimmed; the nickname is sent as typed.
                request.Add("username", user.Trim());
                // Both passwords are sent as MD5 hashes from FySystem.Secure, not as typed.
                request.Add("password", MD5.MD5Encrypt(pwd));
                request.Add("pwdconfirm", MD5.MD5Encrypt(pwdConfirm));
                request.Add("nickname", nickName);
                // A checked male radio button sends "g"; any other state sends "m".
                request.Add("sex", gender ? "g" : "m");

                // The form is disabled only after validation passes, so a failed check leaves it
                // usable. It is enabled again in both callback branches and in the catch.
                this.gridMain.IsEnabled = false;

                Client.LSTPConnection.BeginCall(new LSTPWebRequest("/apiusers/register") { Body = request }, (response) =>
                  {
                      if (response.Status != 0)
                      {
                          this.Dispatcher.Invoke(() =>
                          {
                              MessageBox.Show(response.Error);
                              this.gridMain.IsEnabled = true;
                          });

                          return;
                      }

                      this.Dispatcher.Invoke(() =>
                      {
                          this.gridMain.IsEnabled = true;

                          MessageBox.Show("注册成功~");
                          if (this.OnRegisterSuccess != null)
                              this.OnRegisterSuccess(this);
                      });
                  });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.gridMain.IsEnabled = true;
            }
        }
    }
}
