/*
 * A dialog for changing the signed-in user's password. It collects the current password and a new
 * password typed twice, and checks them locally. It then posts both passwords to
 * ClientContext.PasswordURL with the session token, each passed through Pellatix_MD5.HashEncrypt
 * and URL-encoded. If the request fails because the token is null, it logs in again through
 * ClientCommon.AutoLogin and retries once. On success the dialog closes; otherwise the server's
 * message is shown.
 */
using VeldaVia.Client.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace VeldaVia.MapDownloader.Client
{
    public class ChangePasswordForm : Form
    {
        private IContainer components;
        private TextBox txtNewPassword2;
        private Button btnOK;
        private TextBox txtNewPassword1;
        private Label label2;
        private TextBox txtPassword;
        private Label label1;

        public ChangePasswordForm()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The checks run in a fixed order, and the first one that fails shows a prompt and
            // returns before any request is built.
            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                MessageBox.Show("请输入当前密码!", "提醒");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtNewPassword1.Text))
            {
                MessageBox.Show("请输入新密码!", "提醒");
                return;
            }
            // The comparison is ordinal, so two entries that differ only in letter case or
            // culture-equivalent characters count as a mismatch.
            if (!txtNewPassword1.Text.Equals(txtNewPassword2.Text, StringComparison.Ordinal))
            {
                MessageBox.Show("两次密码不相同，请检查!", "提醒");
                return;
            }

            // Only the new password is checked for strength, and only once both entries are known
            // to match.
            if (!ClientCommon.PasswordValide(txtNewPassword1.Text))
            {
                MessageBox.Show("密码必须至少8个字符,同时包括以下任意两子类的混合组合:(1)大写字母;(2)小写字母;(3)数字;(4)非字母数字;!", "提醒");
                return;
            }

            StringBuilder postData = new StringBuilder();
            postData.Append("OldPassword=" + HttpUtility.UrlEncode(Pellatix_MD5.HashEncrypt(txtPassword.Text)));
            postData.Append("&NewPassword=" + HttpUtility.UrlEncode(Pellatix_MD5.HashEncrypt(txtNewPassword1.Text)));
            //生成请求
            JsonResponse response = ClientCommon.PostDataAddToken(postData.ToString(), ClientContext.PasswordURL, "POST");
            // The retry happens only when the failure is due to a null token. The second response
            // replaces the first, and no further retry follows.
            if (!response.success && response.IsTokenNull)
            {
                ClientCommon.AutoLogin(VeldaVia.Client.Common.ProductName.GIS_MapDownloader, AppContext.VersionInfo, null);
                response = ClientCommon.PostDataAddToken(postData.ToString(), ClientContext.PasswordURL, "POST");
            }
            if (response.success)
            {
                MessageBox.Show("修改成功,请用新密码登录!", "提醒");
                Close();
            }
            else
            {
                MessageBox.Show(response.message, "提醒");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChangePasswordForm));
            txtNewPassword2 = new TextBox();
            btnOK = new Button();
            txtNewPassword1 = new TextBox();
            label2 = new Label();
            txtPassword = new TextBox();
            label1 = new Label();
            SuspendLayout();
            txtNewPassword2.Location = new Point(139, 107);
            txtNewPassword2.Name = "";
            txtNewPassword2.PasswordChar = '*';
            txtNewPassword2.Size = new Size(399, 35);
            txtNewPassword2.TabIndex = 3;
            btnOK.Location = new Point(186, 167);
            btnOK.Name = "";
            btnOK.Size = new Size(151, 57);
            btnOK.TabIndex = 4;
            btnOK.Text = "";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(btnOK_Click);
            txtNewPassword1.Location = new Point(139, 58);
            txtNewPassword1.Name = "";
            txtNewPassword1.PasswordChar = '*';
            txtNewPassword1.Size = new Size(399, 35);
            txtNewPassword1.TabIndex = 2;
            label2.AutoSize = true;
            label2.Location = new Point(32, 61);
            label2.Name = "";
            label2.Size = new Size(106, 24);
            label2.TabIndex = 18;
            label2.Text = "";
            txtPassword.Location = new Point(139, 12);
            txtPassword.Name = "";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(399, 35);
            txtPassword.TabIndex = 1;
            label1.AutoSize = true;
            label1.Location = new Point(32, 15);
            label1.Name = "";
            label1.Size = new Size(106, 24);
            label1.TabIndex = 22;
            label1.Text = "";
            AutoScaleDimensions = new SizeF(12f, 24f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(571, 248);
            Controls.Add(txtPassword);
            Controls.Add(label1);
            Controls.Add(txtNewPassword2);
            Controls.Add(btnOK);
            Controls.Add(txtNewPassword1);
            Controls.Add(label2);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Icon = (Icon)resources.GetObject("");
            Name = "";
            StartPosition = FormStartPosition.CenterParent;
            Text = "";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
