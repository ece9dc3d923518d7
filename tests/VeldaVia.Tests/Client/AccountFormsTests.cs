using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VeldaVia.MapDownloader.Client;
using Xunit;

namespace VeldaVia.Tests.Client
{
    public class AccountFormsTests
    {
        // Runs the action while a timer closes each modal window that opens (dialogs and message boxes),
        // so no test waits on one; returns each window's type name, or a message box's text (Mono keeps it
        // in the box's msgbox_text field).
        private static List<string> CloseModalWindows(Action action)
        {
            var seen = new List<string>();
            var closed = new HashSet<Form>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var window in Application.OpenForms.Cast<Form>().Where(f => f.Modal && closed.Add(f)).ToList())
                    {
                        var text = window.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(text != null ? (string)text.GetValue(window) : window.GetType().Name);
                        window.Close();
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        // ClientCommon's licence check refuses our build; under Mono, which has no WPF, loading
        // ClientContext (its fields are WPF windows) fails first unless the check has already refused:
        // as a type load, or as a missing field where a method that reads one of its fields is compiled.
        private static void AssertStoppedAtTheGuard(Exception error)
        {
            Assert.True(error is TypeInitializationException && error.InnerException.StackTrace.Contains("ValideAssembly")
                || (error is TypeLoadException || error is MissingFieldException) && error.Message.Contains("ClientContext"), error.ToString());
        }

        private static ToolStripItemCollection MenuItems(MainForm form, string menu)
        {
            return form.MainMenu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == menu).DropDownItems;
        }

        // Each Account item opens its dialog. The recharge dialog looks for the login when it loads, which
        // stops at ClientContext: it stays empty and the main window shows why.
        [Fact]
        public void AccountMenu_OpensEachDialog()
        {
            using (var form = new MainFormTests.RecordingMainForm())
            {
                form.Show();
                var items = MenuItems(form, "账号");
                var opened = CloseModalWindows(() =>
                {
                    foreach (ToolStripItem item in items)
                    {
                        item.PerformClick();
                    }
                });

                Assert.Equal(new[] { "登录", "修改密码", "忘记密码", "VIP充值" }, items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal(new[] { "LoginForm", "ChangePasswordForm", "ForgetPasswordForm", "RechargeForm" }, opened);
                AssertStoppedAtTheGuard(Assert.Single(form.Errors));
                form.Close();
            }
        }

        // The fields and buttons of a form in tab order (their names are blank in the designer).
        private static T[] InTabOrder<T>(Form form) where T : Control
        {
            return form.Controls.OfType<T>().OrderBy(c => c.TabIndex).ToArray();
        }

        // Changing the password checks the current password, the new one and its repeat before anything
        // is sent: each refusal shows its message and asks nothing of ClientCommon (which would throw here).
        // Past the checks the form goes on to ClientCommon, which stops at the guard.
        [Fact]
        public void ChangePassword_ChecksItsFieldsBeforeSending_ThenStopsAtTheGuard()
        {
            using (var form = new ChangePasswordForm())
            {
                form.Show();
                var fields = InTabOrder<TextBox>(form);
                var ok = InTabOrder<Button>(form).Single();

                Assert.Equal(new[] { "请输入当前密码!" }, CloseModalWindows(ok.PerformClick));
                fields[0].Text = "Current1";
                Assert.Equal(new[] { "请输入新密码!" }, CloseModalWindows(ok.PerformClick));
                fields[1].Text = "NewPass12";
                fields[2].Text = "NewPass13";
                Assert.Equal(new[] { "两次密码不相同，请检查!" }, CloseModalWindows(ok.PerformClick));

                fields[2].Text = "NewPass12";
                AssertStoppedAtTheGuard(Record.Exception(() => CloseModalWindows(ok.PerformClick)));
            }
        }

        // Both buttons of the forgotten-password form first ask for the e-mail; given one, they go on to
        // ClientCommon (checking its form), which stops at the guard.
        [Fact]
        public void ForgottenPassword_AsksForTheEmailBeforeSending_ThenStopsAtTheGuard()
        {
            using (var form = new ForgetPasswordForm())
            {
                form.Show();
                var buttons = InTabOrder<Button>(form);

                foreach (var button in buttons)
                {
                    Assert.Equal(new[] { "请输入邮箱!" }, CloseModalWindows(button.PerformClick));
                }
                InTabOrder<TextBox>(form)[0].Text = "user@example.com";
                foreach (var button in buttons)
                {
                    AssertStoppedAtTheGuard(Record.Exception(() => CloseModalWindows(button.PerformClick)));
                }
            }
        }

        // Logging in checks the e-mail with ClientCommon, which stops at the guard: no token is set.
        [Fact]
        public void LogIn_StopsAtTheGuard()
        {
            using (var form = new LoginForm())
            {
                form.Show();
                var fields = InTabOrder<TextBox>(form);
                fields[0].Text = "user@example.com";
                fields[1].Text = "Password1";

                AssertStoppedAtTheGuard(Record.Exception(() => CloseModalWindows(InTabOrder<Button>(form).Single().PerformClick)));
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
        }

        // Each install stops at ClientContext / ClientCommon before any progress window opens, and the
        // window shows why. (Installing .NET 4.8 asks first; under Mono its method, which reads a field of
        // ClientContext, cannot even be compiled, so it stops before asking.)
        [Fact]
        public void InstallMenu_StopsAtTheGuard()
        {
            using (var form = new MainFormTests.RecordingMainForm())
            {
                form.Show();
                var items = MenuItems(form, "安装");
                var opened = CloseModalWindows(() =>
                {
                    foreach (ToolStripItem item in items)
                    {
                        item.PerformClick();
                    }
                });

                Assert.Equal(new[] { "地图浏览器", "三维地图浏览器", ".NET 4.8" }, items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Empty(opened);
                Assert.Equal(3, form.Errors.Count);
                Assert.All(form.Errors, AssertStoppedAtTheGuard);
                form.Close();
            }
        }
    }
}
