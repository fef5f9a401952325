/*
 * A snapped main screen that connects a MainViewModel to a control panel, a tab control, a
 * duration slider and several child views. Nothing is wired until SetDataContext receives a
 * MainViewModel: it then subscribes to control panel, tab and view model events, and gives the
 * shared music player from PlayerManager to the duration slider. A tab change records the tab id
 * on the view model, sets CurrentView, reloads data for some child views, and stores the tab id in
 * session state. Lyrics run only while the PlayView tab is chosen. InitLayout restores the saved
 * tab and the playback display, and Stop pauses the lyrics and resets the slider.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using ZalteTec.ViewModels;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Shapes;
using Windows.Storage;
using ZalteTec.Models;
using ZalteTec.Player;
using ZalteTec.Common;
using ZalteTec.Models.Enum;
using Windows.UI.Xaml.Input;
using ZalteTec.UserControls;
using ZalteTec.Controls;
using Windows.UI.Core;

// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上有介绍

namespace ZalteTec.Views.Snap
{
    public sealed partial class MainView : UserControl
    {
        /// <summary>
        /// Null until SetDataContext gets a MainViewModel; tabControl_TabChanged and InitLayout
        /// dereference it without a check, so SetDataContext must run first.
        /// </summary>
        MainViewModel mainViewModel = null;

        /// <summary>
        /// Only validates the text: null, empty or whitespace-only gives false, anything else true,
        /// and nothing is stored.
        /// </summary>
        public bool SetKeyword(string keyword)
        {
            if (string.IsNullOrWhiteSpace(keyword))
                return false;
            return true;
        }

        /// <summary>
        /// Set in initPlayer; the same instance is handed to durationSlider.
        /// </summary>
        PlayerBase Player;

        public MainView()
        {
            this.InitializeComponent();

            this.Loaded += MainView_Loaded;
        }

        void MainView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void SetDataContext(object data)
        {
            this.DataContext = data;
            // The as-cast yields null for any other type; DataContext still holds the data, but no
            // events are wired and no player is set.
            mainViewModel = this.DataContext as MainViewModel;
            if (mainViewModel == null)
                return;

            RegisterEvent();
            initPlayer();
        }

        void initPlayer()
        {
            Player = PlayerManager.GetMusicPlayer();

            durationSlider.SetPlayer(Player);
        }

        private void RegisterEvent()
        {
            // Routes the panel's play, next, previous and pause buttons to the view model's
            // PlayAsync, Next, Prev and Pause, and volume changes to ctrlPanel_VolumeChanged.
            ctrlPanel.PlayEvent += new RoutedEventHandler(PlayButton_Click);
            ctrlPanel.PlayNext += new RoutedEventHandler(NextButton_Click);
            ctrlPanel.PlayPrev += new RoutedEventHandler(LastButton_Click);
            ctrlPanel.PauseEvent += new RoutedEventHandler(PauseButton_Click);
            ctrlPanel.VolumeChanged += new EventHandler(ctrlPanel_VolumeChanged);

            // Removing before adding keeps a single subscription if RegisterEvent runs again.
            // Delegates for the same method and target compare equal, so -= drops the earlier one.
            this.tabControl.TabChanged -= new EventHandler(tabControl_TabChanged);
            this.tabControl.TabChanged += new EventHandler(tabControl_TabChanged);

            // Same remove-then-add pattern, so each status change updates the panel once.
            mainViewModel.PlayStatusChanged -= new EventHandler(mainViewModel_PlayStatusChanged);
            mainViewModel.PlayStatusChanged += new EventHandler(mainViewModel_PlayStatusChanged);
        }

        /// <summary>
        /// 当播放状态度发生变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mainViewModel_PlayStatusChanged(object sender, EventArgs e)
        {
            PlayStatus playStatus;
            // The status arrives as the sender and is parsed from its text. If parsing fails,
            // playStatus is left at the enum's zero value, and the switch acts only if that value
            // matches a case.
            Enum.TryParse(sender.ToString(), out playStatus);

            switch (playStatus)
            {
                //当播放停止时
                case PlayStatus.Normal:
                    // Stopped: slider progress is cleared and the panel shows the not-playing
                    // state.
                    durationSlider.Reset();
                    ctrlPanel.SetPlay(false);
                    break;
                //当播放暂停时
                case PlayStatus.Pause:
                    // Paused: the slider keeps its position and only the panel state changes.
                    ctrlPanel.SetPlay(false);
                    break;
                //当正常播放时
                case PlayStatus.Playing:
                    ctrlPanel.SetPlay(true);
                    break;
            }
        }

        /// <summary>
        /// 当页面切换的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tabControl_TabChanged(object sender, EventArgs e)
        {
            // The sender carries the tab name. A null sender is ignored and nothing is saved.
            if (sender == null)
                return;
            string name = sender.ToString();
            // Set before the switch, so an unknown name is still recorded and saved to session
            // state, even though CurrentView stays unchanged.
            mainViewModel.CurrentTabID = name;

            switch (name)
            {
                case "RandomMusic":
                    {
                        mainViewModel.CurrentView = "RandomMusic";
                        break;
                    }
                case "MyPlayList":
                    {
                        // Reloads the playlist each time this tab is entered.
                        playlistView.LoadData();
                        mainViewModel.CurrentView = "MyPlayList";
                        break;
                    }
                case "LocalMusic":
                    {
                        localMusicView.LoadData();
                        mainViewModel.CurrentView = "LocalMusic";
                        break;
                    }
                case "MyFavorite":
                    {
                        mainViewModel.CurrentView = "MyFavorite";
                        break;
                    }
                case "PlayView":
                    {
                        mainViewModel.CurrentView = "PlayView";
                        // Enables lyric playback. The check below disables it on every other tab,
                        // so lyrics advance only while this tab is active.
                        playView.Play();
                        break;
                    }
                case "Download":
                    {
                        mainViewModel.CurrentView = "Download";
                        break;
                    }
                case "MV":
                    {
                        mainViewModel.CurrentView = "MV";
                        break;
                    }
                case "Search":
                    {
                        mainViewModel.CurrentView = "Search";
                        break;
                    }
                default:
                    break;
            }

            if (name != "PlayView")
            {
                playView.Pause();
            }

            //保存状态
            SuspensionManager.SessionState["TabID"] = name;
        }

        /// <summary>
        /// 检测视图状态
        /// </summary>
        public void InitLayout()
        {
            // The tab is restored only when one was recorded, and randomMusicView.Resume runs only
            // in that case.
            if (!string.IsNullOrEmpty(mainViewModel.CurrentTabID))
            {
                tabControl.SetCurrent(mainViewModel.CurrentTabID);
                randomMusicView.Resume();
            }

            //刷新播放进度
            bool isPlaying = durationSlider.Resume();
            // The play button state follows whatever durationSlider.Resume reports, for example
            // false when nothing is playing.
            ctrlPanel.SetPlay(isPlaying);

            // Called unconditionally, so lyric playback is enabled here whichever tab was
            // restored.
            playView.Play();

            localMusicView.Resume();
        }

        /// <summary>
        /// Touches only the lyric control and the slider; it does not call the view model.
        /// </summary>
        public void Stop()
        {
            playView.Pause();
            durationSlider.Reset();
        }

        private void Logo_Tapped(object sender, TappedRoutedEventArgs e)
        {
        }

        async private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler is async void because it is an event handler; PlayAsync is awaited so
            // the UI thread stays free while it runs.
            await mainViewModel.PlayAsync();
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.Pause();
        }
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.Next();
        }
        private void LastButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.Prev();
        }

        /// <summary>
        /// 当设置控件音量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlPanel_VolumeChanged(object sender, EventArgs e)
        {
            // The volume arrives as the sender and is divided by 100 before it reaches the view
            // model, so 75 becomes 0.75.
            double volume = Convert.ToDouble(sender);
            mainViewModel.SetVolume(volume / 100);
        }

        private void PlayViewButton_Click(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle: a collapsed play grid selects the PlayView tab, and a visible one
            // steps back through the tab control.
            if (this.gridPlayview.Visibility == Windows.UI.Xaml.Visibility.Collapsed)
            {
                this.tabControl.SetCurrent("PlayView");
            }
            else
            {
                this.tabControl.Back();
            }
        }

        #region 播放控制


        private void imgAlbum_bar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // PlayViewButton_Click ignores its arguments, so nulls are passed through.
            PlayViewButton_Click(null, null);
        }

        #endregion
    }
}
