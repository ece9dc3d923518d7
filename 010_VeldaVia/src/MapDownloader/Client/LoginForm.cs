using VeldaVia.Client.Common;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VeldaVia.MapDownloader.Client
{
    /// <summary>
    /// 登录窗口：输入邮箱和密码，经 ClientCommon 登录；成功时保存令牌（ClientContext.TokenID）
    /// 与自动登录所用的账号，返回 DialogResult.OK。
    /// </summary>
    public class LoginForm : Form
    {
        private TextBox txtEmail;
        private TextBox txtPassword;
        private Button btnOK;

        public LoginForm()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The checks run as empty email, email format, then empty password. The first one that
            // fails shows its message and leaves the dialog open.
            if (string.IsNullOrWhiteSpace(txtEmail.Text))
            {
                MessageBox.Show("请输入邮箱!", "提醒");
                return;
            }
            if (!ClientCommon.IsEmail(txtEmail.Text))
            {
                MessageBox.Show("邮箱格式不正确 !", "提醒");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                MessageBox.Show("请输入密码!", "提醒");
                return;
            }
            // Only the hash is passed to Login. The same hash, not the typed text, is kept in
            // UserModel.Default.
            string password = Pellatix_MD5.HashEncrypt(txtPassword.Text);
            JsonResponse response = ClientCommon.Login(txtEmail.Text, password, VeldaVia.Client.Common.ProductName.GIS_MapDownloader, AppContext.VersionInfo);
            if (response.success)
            {
                ClientContext.TokenID = response.data.ToString();
                UserModel.Default = new UserModel { Email = txtEmail.Text, Password = password };
                // DialogResult is set only on success, so closing the window any other way reports
                // a result other than OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(response.message, "提醒");
            }
        }

        private void InitializeComponent()
        {
            txtEmail = new TextBox { Location = new Point(100, 12), Size = new Size(250, 24), TabIndex = 1 };
            txtPassword = new TextBox { Location = new Point(100, 48), Size = new Size(250, 24), TabIndex = 2, PasswordChar = '*' };
            btnOK = new Button { Location = new Point(150, 88), Size = new Size(100, 32), TabIndex = 3, Text = "登录" };
            btnOK.Click += new EventHandler(btnOK_Click);
            Controls.Add(new Label { Location = new Point(20, 15), AutoSize = true, Text = "邮箱" });
            Controls.Add(new Label { Location = new Point(20, 51), AutoSize = true, Text = "密码" });
            Controls.Add(txtEmail);
            Controls.Add(txtPassword);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            ClientSize = new Size(380, 135);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            Text = "登录";
        }
    }
}
