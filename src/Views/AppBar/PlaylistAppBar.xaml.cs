/*
 * A page used as an app bar. When it is navigated to with a MainView as the parameter, it shares
 * that view's data context and finds the playlist view by name. Its buttons forward login and
 * folder add or remove to those views, doing nothing when the matching field is null. About opens
 * an AboutDialog in a message box that closes when the dialog invokes its close handler.
 */
using ZalteTec.Controls;
using ZalteTec.Controls.MessageBox;
using ZalteTec.UserControls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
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
    public sealed partial class PlaylistAppBar : Page
    {
        MainView mainView;
        PlayListView playListView;

        public PlaylistAppBar()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // A non-MainView parameter leaves both fields null, so the login and folder handlers
            // return early.
            mainView = e.Parameter as MainView;
            if (mainView == null) return;
 
            this.DataContext = mainView.DataContext;

            // The element name looked up here is playlistView. The result is null when no element
            // by that name is a PlayListView.
            playListView = mainView.FindName("playlistView") as PlayListView;
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (mainView == null) return;
            mainView.LogInOut();
        }
        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
         
        }
        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            if (playListView == null) return;
            // Only the playlist view's method is called. The sender and event arguments are not
            // passed on.
            playListView.AddFolder_Click();
        }
        

        private void DelFolder_Click(object sender, RoutedEventArgs e)
        {
            if (playListView == null) return;
            playListView.DelFolder_Click();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var uc = new AboutDialog();
            var box = MessageBox.Show(uc);
            // Closing uses the box reference returned by Show, which the lambda captures.
            uc.CloseHander = result => MessageBox.Close(box);
        }
    }
}
