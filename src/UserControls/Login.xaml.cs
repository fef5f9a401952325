/*
 * Login form bound to the shared favorites view model. Clicking login, or pressing Enter in the
 * password box, checks both fields, hands them to the view model and shows a progress bar; the
 * view model reports back through two handlers wired on Loaded. A captcha request swaps the login
 * grid for the captcha grid, whose submit goes through LoginWithCaptcha. The host hears the
 * outcome through CloseHander: true after a successful login, false on cancel.
 */
using ZalteTec.ViewModels;
using System;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace ZalteTec.UserControls
{
    public sealed partial class Login : UserControl
    {
        FavoriteViewModel viewModel = FavoriteViewModel.GetInstance();
        public Action<bool?> CloseHander;
        public Login()
        {
            this.DataContext = viewModel;
            this.InitializeComponent();
        }
        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterEvent();
        }
        private void RegisterEvent()
        {
            // Handlers are assigned, not added, so each Loaded replaces whatever handler the
            // shared view model held before instead of stacking them.
            viewModel.OnLoginCompleted = (o, e) =>
            {
                progressBar.Visibility = Visibility.Collapsed;
                // Success is read from the helper's Logined flag, not from the event arguments.
                if (viewModel.loginHelper.Logined)
                { // 登录成功
                    tbLoginMsg.Text = "登陆成功";
                    // 关闭登陆框
                    if (CloseHander != null)
                        CloseHander(true);
                }
                else
                {
                    tbLoginMsg.Text = "登录失败";
                }
            };
            viewModel.OnLoginNeedCaptcha = (o, args) =>
            {
                // Clears any earlier captcha entry before the captcha grid is shown.
                tbCaptcha.Text = string.Empty;
                gridLogin.Visibility = Visibility.Collapsed;
                gridCaptcha.Visibility = Visibility.Visible;
                progressBar.Visibility = Visibility.Collapsed;
            };
        }
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty, and the view model is left untouched.
            if (string.IsNullOrWhiteSpace(tbAcount.Text) || string.IsNullOrWhiteSpace(tbPassword.Password))
            {
                tbLoginMsg.Text = "用户名或密码不能为空";
                return;
            }
            viewModel.UserId = tbAcount.Text;
            viewModel.Password = tbPassword.Password;
            viewModel.Login();
            // The progress bar is hidden again by either view-model callback.
            progressBar.Visibility = Visibility.Visible;
            tbLoginMsg.Text = "登录中...";
        }
        private void CaptchaButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tbCaptcha.Text))
            {
                return;
            }
            viewModel.LoginWithCaptcha(tbCaptcha.Text);
            progressBar.Visibility = Visibility.Visible;
        }
        private void tbPassword_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key != VirtualKey.Enter)
                return;
            // Null sender and args are passed, which works because the click handler reads
            // neither.
            LoginButton_Click(null, null);
        }
        private void tbCaptcha_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key != VirtualKey.Enter)
                return;
            CaptchaButton_Click(null, null);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancels the helper's pending login before telling the host to close with false.
            viewModel.loginHelper.CancelLogin();
            if (CloseHander != null)
                CloseHander(false);
        }
    }
}
