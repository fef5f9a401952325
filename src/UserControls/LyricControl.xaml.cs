/*
 * Displays a lyric list that follows playback: setting LrcSource copies the lines, pads them with
 * blank rows at both ends and shows them in a LyricListBox. A one-second timer reads the player's
 * position and highlights the last line that has begun, and a second timer then moves the scroll
 * viewer in 20 small steps spread over the time until the next line. The timers run only while
 * lyrics are present, SetCanPlay(true) has been called and the player reports Play; SetPlayer
 * subscribes to the player state changes that start and stop them. Dispose, also run on Unloaded,
 * stops both timers and unsubscribes.
 */
using ZalteTec.Controls;
using ZalteTec.Models;
using ZalteTec.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace ZalteTec.UserControls
{
    public sealed partial class LyricControl : UserControl, IDisposable
    {
        public static readonly DependencyProperty LrcSourceProperty = DependencyProperty.Register("LrcSource", typeof(object), typeof(LyricControl), new PropertyMetadata(null, LrcSourceChanged));
        public object LrcSource
        {
            get { return GetValue(LrcSourceProperty); }
            set { SetValue(LrcSourceProperty, value); }
        }

        /// <summary>
        /// A value that is not a List&lt;LyricLine&gt; becomes null and clears the display; any
        /// exception from SetSource is caught and goes no further.
        /// </summary>
        private static void LrcSourceChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = o as LyricControl;
            var newValue = args.NewValue as List<LyricLine>;

            try
            {
                ctrl.SetSource(newValue);
            }
            catch (System.Exception ex)
            {
                var msg = ex.Message;
            }
        }

        PlayerBase Player { get; set; }

        private const double lyricInterval = 1000; //ms
        private bool CanPlay = false;

        private List<LyricLine> LrcList;
        private long CurrentTime = 0;
        private int CurrentIndex = -1;
        private bool IsPlaying = false;
        private DispatcherTimer lyricTimer;
        private DispatcherTimer scrollTimer;
        /// <summary>
        /// Animation state set by ScrollToLine: tick interval, per-tick offset and remaining tick
        /// count.
        /// </summary>
        private double scrollInterval = 0;
        /// <summary>
        /// Blank rows padded at each end, taken as half the viewport height cast to int; a
        /// 600-pixel viewport gives 300 rows per side.
        /// </summary>
        private int blankLine = 0;
        private double scrollOffset = 0;
        private int scrollCount = 0;

        public LyricControl()
        {
            this.InitializeComponent();
        }

        private void LyricControl_Loaded(object sender, RoutedEventArgs e)
        {
            // StartTimer relies on these timers existing, so the control must be loaded before
            // playback can start them.
            lyricTimer = new DispatcherTimer();
            lyricTimer.Interval = System.TimeSpan.FromMilliseconds(lyricInterval);
            lyricTimer.Tick += lyricTimer_Tick;

            scrollTimer = new DispatcherTimer();
            // The real interval is set by ScrollToLine before each scroll animation.
            scrollTimer.Interval = TimeSpan.FromMilliseconds(scrollInterval);
            scrollTimer.Tick += scrollTimer_Tick;
        }

        public void SetPlayer(PlayerBase player)
        {
            this.Player = player;
            this.Player.PlayEventChanged += Player_PlayEventChanged;
            // Catches up with a player that is already playing when it is attached.
            if (this.Player.CurrentState == PlayEvent.Play)
            {
                IsPlaying = true;
                StartTimer();
            }
        }
        
        public void SetSource(List<LyricLine> list)
        {
            // Stops the timers and forgets the highlighted line, so the new list is matched from
            // scratch.
            StopTimer();
            CurrentIndex = -1;
            LrcList = list;

            if (lbxLyric.CanScroll)
                blankLine = (int)(lbxLyric.scrollView.ViewportHeight / 2);

            if (list != null && list.Count > 0)
            {
                // Padding goes into a copy, so LrcList keeps the lyric indexes while ListBox items
                // sit blankLine positions further down.
                var copyList = list.ToList();
                //增加空行
                for (int i = 0; i < blankLine; i++)
                {
                    copyList.Insert(0, new LyricLine(0, string.Empty));
                    copyList.Add(new LyricLine(0, string.Empty));
                }
 
                // ItemsSource is set through the dispatcher, so the items may not be in place yet
                // when the timers start below.
                lbxLyric.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    lbxLyric.ItemsSource = copyList;
                });

                tbNullText.Visibility = Visibility.Collapsed;
                lbxLyric.Visibility = Visibility.Visible;

                if (lbxLyric.CanScroll)
                    lbxLyric.scrollView.ScrollToVerticalOffset(0);

                StartTimer();
            }
            else
            {
                lbxLyric.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    lbxLyric.ItemsSource = null;

                    lbxLyric.Visibility = Visibility.Collapsed;
                    tbNullText.Visibility = Visibility.Visible;
                });
            }
        }

        public void SetCanPlay(bool canPlay)
        {
            CanPlay = canPlay;

            if (canPlay)
                StartTimer();
            else
                StopTimer();
        }



        private void Player_PlayEventChanged(object sender, PlayerStateEventArgs e)
        {
            switch (e.PlayStatus)
            {
                case PlayEvent.Play:
                    IsPlaying = true;
                    StartTimer();
                    break;
                case PlayEvent.Pause:
                    StopTimer();
                    IsPlaying = false;
                    break;
                case PlayEvent.Stop:
                    StopTimer();
                    IsPlaying = false;
                    break;
                case PlayEvent.PlayEnd:
                    StopTimer();
                    IsPlaying = false;
                    break;
            }
        }
        private void StartTimer()
        {
            // Starts only when every condition holds and the lyric timer is not already running;
            // the scroll timer also needs the template's scroll viewer.
            if (CanPlay && IsPlaying && LrcList != null && LrcList.Count > 0 && !lyricTimer.IsEnabled)
            {
                lyricTimer.Start();
                if (lbxLyric.CanScroll)
                    scrollTimer.Start();
            }
        }
        private void StopTimer()
        {
            if (lyricTimer != null && lyricTimer.IsEnabled)
                lyricTimer.Stop();

            if (scrollTimer != null && scrollTimer.IsEnabled)
                scrollTimer.Stop();
        }
        void lyricTimer_Tick(object sender, object e)
        {
            if (LrcList == null) return;
            double nowTime = this.Player.GetCurrentTime();
            // The position is multiplied by 1000 and truncated to match BeginTime, e.g. 12.5
            // becomes 12500.
            PlayLyric((int)(nowTime * 1000));
        }
        private void PlayLyric(long currentTime)
        {
            // Takes the line being sung: the last line whose BeginTime <= now. Before the first
            // line begins nothing matches and nothing is highlighted.
            var line = LrcList.LastOrDefault(x => x.BeginTime <= currentTime);
            if (line == null) return;
            int lineIndex = LrcList.IndexOf(line);

            // Still on the same line as the last tick, so nothing is reselected or scrolled.
            if (lineIndex == CurrentIndex) return;

            // True when the new line comes before the previously highlighted one.
            bool upForward = CurrentIndex > lineIndex;

            CurrentIndex = lineIndex;

            // The copy holds the same line objects, so selecting the original item selects it in
            // the padded list.
            lbxLyric.SelectedItem = LrcList[CurrentIndex];

            int itemIndex = CurrentIndex + blankLine + blankLine;
            if (upForward)
                itemIndex = CurrentIndex >= blankLine ? CurrentIndex - blankLine + 2 : 0;

            lbxLyric.ScrollIntoView(lbxLyric.Items[itemIndex]);
            // Forces layout so the scroll viewer's offset reflects ScrollIntoView before the step
            // animation adds to it.
            lbxLyric.UpdateLayout();

            // The last line has no successor, so no step animation follows it.
            if (lbxLyric.CanScroll && LrcList.Count > CurrentIndex + 1)
            {
                var nextLyric = LrcList[CurrentIndex + 1];
                // scroll
                ScrollToLine(nextLyric.BeginTime - LrcList[CurrentIndex].BeginTime);
            }
            CurrentTime = currentTime;
        }

        private void ScrollToLine(double msTime)
        {
            scrollTimer.Stop();
            scrollCount = 20;
            // A 3000 ms gap gives a 150 ms tick, and each of the 20 ticks adds 1/20, 1.0 in total.
            scrollInterval = msTime / scrollCount;
            scrollTimer.Interval = TimeSpan.FromMilliseconds(scrollInterval);
            scrollOffset = 1.0 / scrollCount;
            scrollTimer.Start();
        }
        void scrollTimer_Tick(object sender, object e)
        {
            // After the 20 steps the timer keeps firing but does nothing until ScrollToLine resets
            // the count.
            if (scrollCount > 0)
            {
                lbxLyric.scrollView.ScrollToVerticalOffset(lbxLyric.scrollView.VerticalOffset + scrollOffset);
                scrollCount--;
            }
        }

        private void LyricControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            // With Loaded detached as well, a later reload does not create new timers.
            this.Loaded -= LyricControl_Loaded;
            this.Unloaded -= LyricControl_Unloaded;
            if (scrollTimer != null)
            {
                scrollTimer.Stop();
                scrollTimer.Tick -= scrollTimer_Tick;
            }
            if (lyricTimer != null)
            {
                lyricTimer.Stop();
                lyricTimer.Tick -= lyricTimer_Tick;
            }
            if (Player != null)
            {
                this.Player.PlayEventChanged -= Player_PlayEventChanged;
            }
        }
    }
}
