/*
 * A dialog that resets a forgotten password using a code sent by email. btnSendValideCode_Click
 * checks the email and asks ClientContext.PasswordURL for a code with method "GET", disabling its
 * button while that happens. btnOK_Click checks the email, code and new password, then sends all
 * three to the same URL with method "PUT". The two steps share only the text boxes and the send
 * button's enabled state. Both requests go through ClientCommon.PostData, not the token-adding
 * variant, since no user is signed in.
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
    public class ForgetPasswordForm : Form
    {
        private IContainer components;
        private Button btnSendValideCode;
        private Button btnOK;
        private TextBox txtPassword;
        private TextBox txtValideCode;
        private TextBox txtEmail;
        private Label label5;
        private Label label2;
        private Label label1;
        private TextBox txtPassword2;

        public ForgetPasswordForm()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtEmail.Text))
            {
                MessageBox.Show("请输入邮箱!", "提醒");
                return;
            }
            // The format check runs only after the empty check, so a blank box gets its own
            // prompt.
            if (!ClientCommon.IsEmail(txtEmail.Text))
            {
                MessageBox.Show("邮箱格式不正确 !", "提醒");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtValideCode.Text))
            {
                MessageBox.Show("请输入验证码!", "提醒");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                MessageBox.Show("请输入新密码!", "提醒");
                return;
            }
            // Unlike the change-password dialog, strength is checked before the two entries are
            // compared. A weak password is therefore reported even when the confirmation also
            // differs.
            if (!ClientCommon.PasswordValide(txtPassword.Text))
            {
                MessageBox.Show("密码必须至少8个字符,同时包括以下任意两子类的混合组合:(1)大写字母;(2)小写字母;(3)数字;(4)非字母数字;!", "提醒");
                return;
            }
            if (!txtPassword.Text.Equals(txtPassword2.Text, StringComparison.Ordinal))
            {
                MessageBox.Show("两次密码不相同，请检查!", "提醒");
                return;
            }
            // Only the new password is hashed; the email and code are sent as typed, apart from
            // URL-encoding.
            string password = Pellatix_MD5.HashEncrypt(txtPassword.Text);
            StringBuilder postData = new StringBuilder();
            postData.Append("Email=" + HttpUtility.UrlEncode(txtEmail.Text));
            postData.Append("&NewPassword=" + HttpUtility.UrlEncode(password));
            postData.Append("&ValideCode=" + HttpUtility.UrlEncode(txtValideCode.Text));
            // The same URL serves both steps, and the HTTP method tells the server which step is
            // meant: "GET" asks for a code and "PUT" performs the reset.
            JsonResponse response = ClientCommon.PostData(postData.ToString(), ClientContext.PasswordURL, "PUT");
            if (response.success)
            {
                MessageBox.Show("修改成功,请用新密码登录!", "提醒");
                Close();
            }
            else
            {
                MessageBox.Show(response.message, "提醒");
                // A failed reset re-enables the send button so the user can ask for a fresh code.
                // On success the dialog closes instead.
                btnSendValideCode.Enabled = true;
            }
        }

        private void btnSendValideCode_Click(object sender, EventArgs e)
        {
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
            // Disabling the button before the request stops repeated clicks from sending several
            // codes. It stays disabled after a successful send, so a new code can be requested
            // only after a failure here or in btnOK_Click.
            btnSendValideCode.Enabled = false;

            StringBuilder postData = new StringBuilder();
            postData.Append("Email=" + HttpUtility.UrlEncode(txtEmail.Text));
            //生成请求
            JsonResponse response = ClientCommon.PostData(postData.ToString(), ClientContext.PasswordURL, "GET");
            if (response.success)
            {
                MessageBox.Show("验证码已成功发送到你的邮箱,请注意查收!", "已发送");
                // Focus moves to the code box, since entering that code is the next step.
                txtValideCode.Focus();
            }
            else
            {
                MessageBox.Show(response.message, "提醒");
                btnSendValideCode.Enabled = true;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ForgetPasswordForm));
            btnSendValideCode = new Button();
            btnOK = new Button();
            txtPassword = new TextBox();
            txtValideCode = new TextBox();
            txtEmail = new TextBox();
            label5 = new Label();
            label2 = new Label();
            label1 = new Label();
            txtPassword2 = new TextBox();
            SuspendLayout();
            btnSendValideCode.Location = new Point(468, 53);
            btnSendValideCode.Name = "";
            btnSendValideCode.Size = new Size(82, 40);
            btnSendValideCode.TabIndex = 3;
            btnSendValideCode.Text = "";
            btnSendValideCode.UseVisualStyleBackColor = true;
            btnSendValideCode.Click += new EventHandler(btnSendValideCode_Click);
            btnOK.Location = new Point(198, 213);
            btnOK.Name = "";
            btnOK.Size = new Size(151, 57);
            btnOK.TabIndex = 6;
            btnOK.Text = "";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(btnOK_Click);
            txtPassword.Location = new Point(151, 104);
            txtPassword.Name = "";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(399, 35);
            txtPassword.TabIndex = 4;
            txtValideCode.Location = new Point(151, 58);
            txtValideCode.Name = "";
            txtValideCode.Size = new Size(311, 35);
            txtValideCode.TabIndex = 2;
            txtEmail.Location = new Point(151, 12);
            txtEmail.Name = "";
            txtEmail.Size = new Size(399, 35);
            txtEmail.TabIndex = 1;
            label5.AutoSize = true;
            label5.Location = new Point(20, 58);
            label5.Name = "";
            label5.Size = new Size(106, 24);
            label5.TabIndex = 13;
            label5.Text = "";
            label2.AutoSize = true;
            label2.Location = new Point(44, 107);
            label2.Name = "";
            label2.Size = new Size(82, 24);
            label2.TabIndex = 11;
            label2.Text = "";
            label1.AutoSize = true;
            label1.Location = new Point(44, 15);
            label1.Name = "";
            label1.Size = new Size(82, 24);
            label1.TabIndex = 16;
            label1.Text = "";
            txtPassword2.Location = new Point(151, 153);
            txtPassword2.Name = "";
            txtPassword2.PasswordChar = '*';
            txtPassword2.Size = new Size(399, 35);
            txtPassword2.TabIndex = 5;
            AutoScaleDimensions = new SizeF(12f, 24f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(571, 294);
            Controls.Add(txtPassword2);
            Controls.Add(label1);
            Controls.Add(btnSendValideCode);
            Controls.Add(btnOK);
            Controls.Add(txtPassword);
            Controls.Add(txtValideCode);
            Controls.Add(txtEmail);
            Controls.Add(label5);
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
