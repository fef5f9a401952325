/*
 * Code-behind for a page that browses MVs and plays them. Tapping an item switches from the
 * preview grid to the playback grid and starts playback through the view model. Control panel
 * events are passed on to the view model, and the view model's play-status events update the
 * control panel and the duration slider. The IsFullScreen flag decides which branch the
 * full-screen toggle takes, and it also governs the Esc handler and the tap handler. While in full
 * screen, a one-second timer hides the control bar after a short countdown.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using ZalteTec.Models.Enum;
using ZalteTec.Player;
using ZalteTec.UserControls;
using ZalteTec.ViewModels;
using Windows.System;
using ZalteTec.Common;
using Windows.UI;
using Windows.System.Display;
using ZalteTec.Models;


namespace ZalteTec.Views
{
    public sealed partial class MvView
    {
        #region 字段

        MvViewModel viewModel;
        bool IsFullScreen;
        private DispatcherTimer collapseTimer;
        /// <summary>
        /// Counts down once per timer tick. A tap sets it to 3, ticks two to four lower it 3→2→1→0,
        /// and the fourth tick hides the bar, so the bar disappears about four seconds after the
        /// tap.
        /// </summary>
        private int timeToCollapse = 0;
        PlayerBase mvPlayer;
        #endregion

        #region 初始化和页面加载
        public MvView()
        {
            this.InitializeComponent();
            viewModel = MvViewModel.GetInstance();
            // The XAML bindings on this page resolve against the view model.
            this.DataContext = viewModel;
            collapseTimer = new DispatcherTimer();
            collapseTimer.Interval = TimeSpan.FromSeconds(1);
            collapseTimer.Tick += collapseTimer_Tick;
            RegisterEvent();
            initPlayer();
            // This runs after initPlayer, so the slider already has its player when it resumes.
            durationSlider.Resume();
        }

        private void RegisterEvent()
        {
            ctrlPanel.PlayEvent += PlayButton_Click;
            ctrlPanel.PlayNext += NextButton_Click;
            ctrlPanel.PlayPrev += LastButton_Click;
            ctrlPanel.PauseEvent += PauseButton_Click;
            ctrlPanel.VolumeChanged += ctrlPanel_VolumeChanged;

            viewModel.PlayStatusChanged += (o, e) =>
            {
                PlayStatus status;
                // The status arrives as the sender and is parsed from its text. If parsing fails,
                // status keeps PlayStatus's default value, and any value without a case leaves the
                // UI unchanged.
                Enum.TryParse(o.ToString(), out status);
                switch (status)
                {
                    case PlayStatus.Normal:
                        // Only Normal resets the slider, so after a pause the slider keeps its
                        // position.
                        durationSlider.Reset();
                        ctrlPanel.SetPlay(false);
                        break;
                    case PlayStatus.Pause:
                        ctrlPanel.SetPlay(false);
                        break;
                    case PlayStatus.Playing:
                        ctrlPanel.SetPlay(true);
                        break;
                }
            };
        }

        public void LoadData()
        {
            viewModel.Load();
        }
        #endregion

        #region 播放相关
        //初始化播放器
        void initPlayer()
        {
            mvPlayer = PlayerManager.GetMvPlayer();
            mvPlayer.AddToParent(playerBorder);
            durationSlider.SetPlayer(mvPlayer);
        }

       

        private void playerBorderGrid_KeyUp(object sender, KeyRoutedEventArgs e)//在画面上按下Esc时exit全屏播放
        {
            if (e.Key == VirtualKey.Escape && IsFullScreen == true)
            {
                // Passing nulls reuses the toggle; because IsFullScreen is true here, it takes the
                // exit branch.
                PlayViewButton_Click(null, null);
            }
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Play();
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Pause();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.PlayNext();
        }

        private void LastButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.PlayPrev();
        }


        void ctrlPanel_VolumeChanged(object sender, EventArgs e)
        {
            // The volume value comes in as the sender and is divided by 100 before it reaches the
            // view model, so 50 becomes 0.5.
            double volume = Convert.ToDouble(sender);
            viewModel.SetVolume(volume / 100);
        }
        #endregion

        #region 页面全屏和大小窗口模式
        //画面全屏和普通播放
        private void PlayViewButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsFullScreen == false)
            {
                Messenger.Send(this, "SetMvFullScreen");
                this.playRegionGrid.Visibility = Visibility.Collapsed;
                this.BtnBack.Visibility = Visibility.Collapsed;
                // With the control region collapsed, the player grid spans both rows and fills
                // that space as well.
                playerBorderGrid.SetValue(Grid.RowSpanProperty, 2);
                UpdateLayout();
                playerBorder.Background = new SolidColorBrush(Colors.Black);
            }
            else
            {
                Messenger.Send(this, "ExitMvFullScreen");
                // Stopping the timer keeps a pending tick from hiding the control region that is
                // made visible below.
                collapseTimer.Stop();
                playerBorderGrid.SetValue(Grid.RowSpanProperty, 1);
                playRegionGrid.Visibility = Visibility.Visible;
                this.BtnBack.Visibility = Visibility.Visible;
                playerBorder.Background = null;
            }
            // The flag flips after either branch, so each call alternates between entering and
            // leaving full screen.
            this.IsFullScreen = !this.IsFullScreen;
        }

        private void playerBorder_PointerPressed(object sender, PointerRoutedEventArgs e)//全屏时单击显示控制条
        {
            if (IsFullScreen == false)//如果不是全屏
            {
                // Outside full screen, a timer still running is stopped so it cannot collapse the
                // controls.
                if (collapseTimer.IsEnabled)
                { collapseTimer.Stop(); }
                return;
            }
            // Stopping and then starting restarts the interval, so the countdown begins again from
            // this tap.
            collapseTimer.Stop();
            playRegionGrid.Visibility = Visibility.Visible;
            timeToCollapse = 3; //设置隐藏控制条的时间刷新
            collapseTimer.Start();
        }

        private void collapseTimer_Tick(object sender, object e)
        {
            if (timeToCollapse <= 0)//隐藏控制条
            {
                playRegionGrid.Visibility = Visibility.Collapsed;
                collapseTimer.Stop();
            }

            timeToCollapse--;
        }
        #endregion

        #region 单击事件
        private void MVItem_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Unlike MVItem_Tapped, this handler does not change SelectMV, so it plays whatever is
            // already selected.
            this.previewGrid.Visibility = Visibility.Collapsed;
            this.playMvGrid.Visibility = Visibility.Visible;

            PlayButton_Click(null, null);

        }

        private void MVItem_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // If the item's DataContext is not an MvModel, the as cast sets SelectMV to null.
            viewModel.SelectMV = (sender as FrameworkElement).DataContext as MvModel;
            this.previewGrid.Visibility = Visibility.Collapsed;
            this.playMvGrid.Visibility = Visibility.Visible;

            PlayButton_Click(null, null);

        }

        /// <summary>
        /// Shared by the area, genre and year lists; the tapped type's MVs are listed from page 1.
        /// </summary>
        private void MvType_ItemClick(object sender, ItemClickEventArgs e)
        {
            // If the clicked item is not an MvType, SelectType is set to null.
            viewModel.SelectType = e.ClickedItem as MvType;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            playMvGrid.Visibility = Visibility.Collapsed;
            previewGrid.Visibility = Visibility.Visible;
            viewModel.Stop();
            // The control panel is switched back to its non-playing state directly after the stop.
            ctrlPanel.SetPlay(false);
        }
        #endregion

        private void SetFullScreen()
        {
            // Moves the player grid to cell (0,0) and spans every row and column of LayoutRoot.
            // ZIndex 10 draws it above lower siblings, and its size is fixed to the window bounds
            // at the time of the call.
            playerBorderGrid.SetValue(Grid.RowProperty, 0);
            playerBorderGrid.SetValue(Grid.ColumnProperty, 0);
            playerBorderGrid.SetValue(Grid.RowSpanProperty, this.LayoutRoot.RowDefinitions.Count);
            playerBorderGrid.SetValue(Grid.ColumnSpanProperty, this.LayoutRoot.ColumnDefinitions.Count);
            playerBorderGrid.SetValue(Canvas.ZIndexProperty, 10);
            playerBorderGrid.Width = Window.Current.Bounds.Width;
            playerBorderGrid.Height = Window.Current.Bounds.Height;
        }
    }
}
