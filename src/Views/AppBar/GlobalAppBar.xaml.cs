/*
 * App bar page that takes the MainView as its navigation parameter and shares its DataContext, so
 * its bindings use the same view model. Login clicks go to MainView.LogInOut, and About shows an
 * AboutDialog through MessageBox.
 */
using ZalteTec.Common;
using ZalteTec.ViewModels;
using Windows.ApplicationModel.DataTransfer;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace ZalteTec.Views.AppBar
{
    public sealed partial class GlobalAppBar : Page
    {
        MainView mainView;
        public GlobalAppBar()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Any other parameter leaves mainView null and DataContext unchanged, and the login
            // button then does nothing.
            mainView = e.Parameter as MainView;
            if (mainView != null)
            {
                this.DataContext = mainView.DataContext;
            }
        }

        private void LoginButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            if (mainView == null) return;
            mainView.LogInOut();
        }

        private void SettingButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            return;
        }

        private void SwitchUI_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            return;
        }

        private void About_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            var dlg = new UserControls.AboutDialog();
            var box = Controls.MessageBox.MessageBox.Show(dlg, null);
            // Set after Show; whatever result the dialog passes, closing removes the box that Show
            // returned.
            dlg.CloseHander = result =>
            {
                Controls.MessageBox.MessageBox.Close(box);
            };
        }
    }
}
