/*
 * Shows the current song's lyrics through lrcCtrl and binds to the shared PlayViewModel instance.
 * On Loaded it hands lrcCtrl the player from PlayerManager; Play and Pause only switch lrcCtrl's
 * can-play flag.
 */
using ZalteTec.Common;
using ZalteTec.Controls;
using ZalteTec.Models;
using ZalteTec.Player;
using ZalteTec.ViewModels;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace ZalteTec.Views
{
    public sealed partial class PlayView : UserControl
    {
        PlayViewModel viewModel;

        public PlayView()
        {
            this.InitializeComponent();
            viewModel = PlayViewModel.GetInstance();
            this.DataContext = viewModel;
        }

        private void PlayView_Loaded(object sender, RoutedEventArgs e)
        {
            var player = PlayerManager.GetMusicPlayer();
            // lrcCtrl needs this player before its can-play flag matters.
            this.lrcCtrl.SetPlayer(player);
        }

        public void Play()
        {
            this.lrcCtrl.SetCanPlay(true);
        }

        public void Pause()
        {
            this.lrcCtrl.SetCanPlay(false);
        }

    }
}
