/*
 * A page used as an app bar. When it is navigated to with a MainView as the parameter, it shares
 * that view's data context and finds the local music view by name. Its buttons forward login,
 * refresh and file picking to those two views. About opens an AboutDialog in a message box that
 * closes when the dialog invokes its close handler.
 */
using ZalteTec.Controls;
using ZalteTec.Controls.MessageBox;
using ZalteTec.UserControls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage.Pickers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Automation.Provider;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace ZalteTec.Views.AppBar
{
    public sealed partial class LocalmusicAppBar : Page
    {
        MainView mainView;
        LocalMusicView localMusicView;

        public LocalmusicAppBar()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Any parameter other than a MainView leaves both fields null, so the forwarding
            // handlers below return early.
            mainView = e.Parameter as MainView;
            if (mainView == null) return;
            this.DataContext = mainView.DataContext;

            // If no element named localMusicView is a LocalMusicView, this stays null.
            localMusicView = mainView.FindName("localMusicView") as LocalMusicView;
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (mainView == null) return;
            mainView.LogInOut();
        }
        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Refresh_Click_1(object sender, RoutedEventArgs e)
        {
            if (localMusicView == null) return;
            // The as-cast passes null when the sender is not a Button.
            localMusicView.RefreshButton_Click(sender as Button);
        }

        private async void PickFile_Click_1(object sender, RoutedEventArgs e)
        {
            if (localMusicView == null) return;
            // The handler is async void because event handlers return void. It awaits the picking
            // that the local music view performs.
            await localMusicView.PickFiles();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var uc = new AboutDialog();
            var box = MessageBox.Show(uc);
            // The handler captures the box returned by Show and closes that same box. The result
            // argument is ignored.
            uc.CloseHander = result => MessageBox.Close(box);
        }
    }
}
