/*
 * A lyric panel whose data context is the shared PlayViewModel instance. On Loaded, the lyric
 * control receives the music player from PlayerManager. Play and Pause only switch the lyric
 * control's SetCanPlay flag; MainView calls them on tab changes, in InitLayout and in Stop.
 */
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using ZalteTec.ViewModels;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Documents;
using ZalteTec.Common;
using ZalteTec.Player;
using ZalteTec.UserControls;

// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上有介绍

namespace ZalteTec.Views.Snap
{
    public sealed partial class PlayView : UserControl
    {
        /// <summary>
        /// The data context: lrcCtrl's LrcSource binds to its MusicLyricSource.
        /// </summary>
        PlayViewModel viewModel = PlayViewModel.GetInstance();

        public PlayView()
        {
            this.DataContext = viewModel;
            this.InitializeComponent();
            this.Loaded += PlayView_Loaded;
        }

        /// <summary>
        /// 当PlayView_Loaded事件的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PlayView_Loaded(object sender, RoutedEventArgs e)
        {
            // Fetched on each Loaded, so the lyric control is handed the player again if the view
            // is reloaded.
            PlayerBase playbase = PlayerManager.GetMusicPlayer();
            lrcCtrl.SetPlayer(playbase);
        }

        public void Play()
        {
            // Affects only the lyric display, not audio playback.
            lrcCtrl.SetCanPlay(true);
        }
        public void Pause()
        {
            lrcCtrl.SetCanPlay(false);
        }
    }
}
