/*
 * Shows a track's play and download progress on two range controls, and lets the user seek by
 * moving the play slider, whose value is a percentage of the track. SetPlayer subscribes to the
 * player's state and download events. A Play state starts a one-second DispatcherTimer whose ticks
 * turn the player's current time into a slider value, while Stop, Pause and PlayEnd stop it. Both
 * the timer and the user move the slider, and the shared IsTimerUpdate flag tells
 * progressPlay_ValueChanged which moves must seek. Dispose unsubscribes from the player and
 * releases the timer.
 */
using ZalteTec.Common;
using ZalteTec.Common.Converter;
using ZalteTec.Player;
using System;
using System.ComponentModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace ZalteTec.UserControls
{
    public sealed partial class MusicProgressBar : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Created once in the Loaded handler and set to null by Dispose. Each use checks for null
        /// because Resume, Reset and player events can run before Loaded or after Dispose.
        /// </summary>
        private DispatcherTimer ProgressTimer;
        /// <summary>
        /// True while the timer moves the slider, so that move does not seek the player.
        /// </summary>
        private bool IsTimerUpdate;
        /// <summary>
        /// Track length as reported by the player. Zero or less stops the ticks and disables
        /// seeking.
        /// </summary>
        private double _currentDuration;
        /// <summary>
        /// Set by Resume and cleared by Pause. While it is false, a Play event does not start the
        /// timer, and a running tick pauses.
        /// </summary>
        private bool CanPlay;
        /// <summary>
        /// Set when Resume finds a playing track before Loaded has created the timer, so that
        /// Loaded calls Resume again once the timer exists.
        /// </summary>
        private bool IsAutoStart;
        /// <summary>
        /// Defaults to 0. The change callback copies each new value to progressDownload.
        /// </summary>
        public static readonly DependencyProperty DownloadProgressValueProperty = DependencyProperty.Register("DownloadProgressValue", typeof(double), typeof(MusicProgressBar), new PropertyMetadata(0d, DownloadProgressValueChanged));
        /// <summary>
        /// Receives every ValueChanged of the play slider, including those caused by the timer and
        /// those raised while the duration is still zero.
        /// </summary>
        public RangeBaseValueChangedEventHandler PlayValueChanged;

        /// <summary>
        /// Setting this moves the slider, and through ValueChanged it seeks the player unless the
        /// duration is zero or less.
        /// </summary>
        public double PlayProgressValue
        {
            get
            {
                return this.progressPlay.Value;
            }
            set
            {
                this.progressPlay.Value = value;
            }
        }

        public double DownloadProgressValue
        {
            get
            {
                return (double)this.GetValue(DownloadProgressValueProperty);
            }
            set
            {
                this.SetValue(DownloadProgressValueProperty, value);
            }
        }

        private static void DownloadProgressValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            double newValue = (double)args.NewValue;

            var progressBar = o as MusicProgressBar;

            // Player_DownloadProgressChanged writes this same bar directly, so whichever source
            // writes last is what the bar shows.
            progressBar.progressDownload.Value = newValue;
        }

        private PlayerBase Player { get; set; }

        /// <summary>
        /// When the thumb tooltip converter is not a SliderValueConverter, the value is still
        /// stored but PropertyChanged is not raised.
        /// </summary>
        public double CurrentDuration
        {
            get
            {
                return this._currentDuration;
            }
            set
            {
                this._currentDuration = value;
                var converter = this.progressPlay.ThumbToolTipValueConverter as SliderValueConverter;

                if (converter == null)
                {
                    return;
                }

                converter.Duraton = value;
                OnPropertyChanged("CurrentDuration");
            }
        }

        public bool IsShowDuration
        {
            set
            {
                // Write-only: true shows tbD, false collapses it.
                this.tbD.Visibility = value == true ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
            }
        }

        public String ParentName { get; set; }

        public MusicProgressBar()
        {
            this.InitializeComponent();
        }

        private void MusicProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Creating the timer only once means a repeated Loaded does not add a second Tick
            // subscription.
            if (this.ProgressTimer == null)
            {
                this.ProgressTimer = new DispatcherTimer();
                this.ProgressTimer.Interval = TimeSpan.FromSeconds(1);
                this.ProgressTimer.Tick += new EventHandler<object>(this.ProgressTimer_Tick);
            }

            if (this.Player != null && this.IsAutoStart)
            {
                this.Resume();
            }

            var converter = this.progressPlay.ThumbToolTipValueConverter as SliderValueConverter;

            if (converter == null)
            {
                return;
            }

            converter.TimeText = this.tbPosition;
        }

        public void SetPlayer(PlayerBase player)
        {
            // Removing from the previous player before adding keeps one subscription per handler,
            // on the current player only, when SetPlayer is called again.
            if (this.Player != null)
            {
                this.Player.PlayEventChanged -= new EventHandler<PlayerStateEventArgs>(this.Player_PlayEventChanged);
                this.Player.DownloadProgressChanged -= new RoutedEventHandler(this.Player_DownloadProgressChanged);
            }
            this.Player = player;
            this.Player.PlayEventChanged += new EventHandler<PlayerStateEventArgs>(this.Player_PlayEventChanged);
            this.Player.DownloadProgressChanged += new RoutedEventHandler(this.Player_DownloadProgressChanged);
        }

        /// <summary>
        /// Stops the timer at once, but the values are cleared through a queued dispatcher call.
        /// Anything set directly before that call runs is zeroed, so values meant to survive a
        /// Reset must be queued after it.
        /// </summary>
        public void Reset()
        {
            if (this.ProgressTimer != null)
            {
                this.ProgressTimer.Stop();
            }

            base.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.High, delegate
            {
                this.CurrentDuration = 0D;
                this.progressDownload.Value = 0;
                this.progressPlay.Value = 0;
                this.tbDuration.Text = "00:00";
                this.tbPosition.Text = "00:00";
            });
        }

        /// <summary>
        /// Returns true only when a player is set and its state is Play, showing duration and
        /// position at once. If the timer exists, it replays a Play event so
        /// Player_PlayEventChanged starts the timer. Otherwise IsAutoStart defers the start to
        /// Loaded.
        /// </summary>
        public bool Resume()
        {
            // Set before the checks, so a later Play event can start the timer even when this call
            // returns false.
            this.CanPlay = true;

            if (this.Player == null)
            {
                return false;
            }

            PlayEvent state = this.Player.CurrentState;

            if (state != PlayEvent.Play)
            {
                return false;
            }

            this.CurrentDuration = this.Player.GetDuration();
            this.tbDuration.Text = this.CurrentDuration.SecondToTimeString();
            double position = this.Player.GetCurrentTime();
            this.tbPosition.Text = position.SecondToTimeString();

            if (this.ProgressTimer == null)
            {
                this.IsAutoStart = true;
                return true;
            }

            var args = new PlayerStateEventArgs();
            args.PlayStatus = state;

            this.Player_PlayEventChanged(null, args);
            return true;
        }

        public void Pause()
        {
            this.CanPlay = false;

            if (this.ProgressTimer != null)
            {
                this.ProgressTimer.Stop();
            }
        }

        private void ProgressTimer_Tick(object sender, object e)
        {
            // With a duration of zero the percentage below could not be computed, so the tick
            // pauses instead. Pausing also clears CanPlay, so Play events do not restart the timer
            // until Resume is called.
            if (this.CurrentDuration <= 0 || !this.CanPlay)
            {
                this.Pause();
                return;
            }

            double position = this.Player.GetCurrentTime();

            base.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.High, delegate
            {
                // Percent of the track: 30 s into 120 s gives 25. Setting Value raises
                // ValueChanged, which updates the position text but does not seek.
                this.IsTimerUpdate = true;
                try
                {
                    this.progressPlay.Value = position * 100 / this.CurrentDuration;
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from setting Value pauses the bar instead of failing
                    // the tick.
                    this.Pause();
                }
                // Cleared after the assignment, so later user moves seek again. ValueChanged is
                // raised during the assignment, while the flag is still true.
                this.IsTimerUpdate = false;
            });
        }

        private void Player_PlayEventChanged(object sender, PlayerStateEventArgs e)
        {
            switch (e.PlayStatus)
            {
                case PlayEvent.Stop:
                    this.Reset();
                    break;
                case PlayEvent.Opened:
                    // Reset comes before reading the new duration so the previous track's values
                    // are cleared first; the duration goes through the dispatcher as well, so it
                    // is set after Reset's queued clearing and not zeroed by it.
                    this.Reset();
                    base.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.High, delegate
                    {
                        this.CurrentDuration = this.Player.GetDuration();
                        this.tbDuration.Text = this.CurrentDuration.SecondToTimeString();
                    });
                    break;
                case PlayEvent.Play:
                    // The timer starts only if Loaded has created it, it is not already running,
                    // and Resume has allowed playing.
                    if (this.ProgressTimer != null && !this.ProgressTimer.IsEnabled && this.CanPlay)
                    {
                        this.ProgressTimer.Start();
                    }
                    break;
                case PlayEvent.PlayEnd:
                    // The timer stops without clearing the values, so the last position stays
                    // shown.
                    if (this.ProgressTimer != null)
                    {
                        this.ProgressTimer.Stop();
                    }
                    break;
                case PlayEvent.Pause:
                    if (this.ProgressTimer != null)
                    {
                        this.ProgressTimer.Stop();
                    }
                    break;
            }
        }

        private void Player_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            // The player's value is multiplied by 100, so 0.4 becomes 40.
            this.progressDownload.Value = this.Player.GetDownloadProgress() * 100;
        }

        private void progressPlay_ValueChanged(object sender, Windows.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (this.PlayValueChanged != null)
            {
                this.PlayValueChanged(sender, e);
            }

            if (this.CurrentDuration <= 0)
            {
                return;
            }

            // Turns the percentage back into track time: 25 on a 120 s track gives 30 s.
            double position = this.progressPlay.Value * this.CurrentDuration / 100;
            // Only moves not made by the timer seek, so a tick never seeks the player to where it
            // already is.
            if (!this.IsTimerUpdate)
                this.Player.SetPosition(position);
            this.tbPosition.Text = position.SecondToTimeString();
        }

        #region INotifyPropertyChanged interface
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDisposable interface
        /// <summary>
        /// Removal with new delegates works because delegates with the same target and method
        /// compare equal. Setting the timer to null lets a later Loaded create a fresh one.
        /// </summary>
        public void Dispose()
        {
            if (this.Player != null)
            {
                this.Player.PlayEventChanged -= new EventHandler<PlayerStateEventArgs>(this.Player_PlayEventChanged);
                this.Player.DownloadProgressChanged -= new RoutedEventHandler(this.Player_DownloadProgressChanged);
            }

            if (this.ProgressTimer != null)
            {
                this.ProgressTimer.Stop();
                this.ProgressTimer.Tick -= new EventHandler<object>(this.ProgressTimer_Tick);
                this.ProgressTimer = null;
            }
        }
        #endregion
    }
}
