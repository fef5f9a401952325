/*
 * Plays video through a single XAML MediaElement that is created and wired up in the constructor,
 * taking its source from a URL, a stream, a storage file or a local path. Play, Resume, Pause and
 * Stop forward to the element and also set or clear IsAutoPlay. Player_MediaOpened reads that
 * flag, so a Play issued while the media is still opening takes effect once it opens. The
 * element's events are turned into the base class's PlayEvent, error and download-progress
 * notifications. AddToParent places the element into a panel.
 */
using System;
using Windows.UI.Xaml;
using Windows.Storage;
using System.Threading.Tasks;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Controls;
using Windows.Storage.Streams;

namespace ZalteTec.Player
{

    /// <summary>
    /// MV视频播放器
    /// </summary>
    public class MvPlayer : PlayerBase
    {
        private readonly MediaElement mediaPlayer;

        // 自动播放标志，为true时在Source加载完毕后自动开始播放
        private bool IsAutoPlay;

        /// <summary>
        /// 初始化MVPlayer
        /// </summary>
        public MvPlayer()
        {
            // AutoPlay is off, so opening a source does not start playback by itself; whether
            // playback starts on open is decided only by IsAutoPlay in Player_MediaOpened.
            this.mediaPlayer = new MediaElement();
            this.mediaPlayer.MinWidth = 900;
            this.mediaPlayer.MinHeight = 600;
            this.mediaPlayer.HorizontalAlignment = HorizontalAlignment.Left;
            this.mediaPlayer.AutoPlay = false;
            // Handlers are attached once here and stay attached for the element's lifetime, since
            // the same element is reused for every source.
            this.mediaPlayer.MediaEnded += Player_MediaEnded;
            this.mediaPlayer.MediaFailed += Player_MediaFailed;
            this.mediaPlayer.MediaOpened += Player_MediaOpened;
            this.mediaPlayer.CurrentStateChanged += Player_CurrentStateChanged;
            this.mediaPlayer.DownloadProgressChanged += Player_DownloadProgressChanged;
            this.mediaPlayer.Stop();
        }

        public override void SetSource(String url)
        {
            // UriKind.Absolute makes a relative or malformed string throw UriFormatException,
            // which reaches the caller because this overload does not catch.
            this.mediaPlayer.Source = new Uri(url, UriKind.Absolute);
            this.mediaPlayer.UpdateLayout();
        }

        public override void SetSource(IRandomAccessStream stream, string mime)
        {
            this.mediaPlayer.SetSource(stream, mime);
        }

        public override async Task<bool> SetSource(StorageFile file)
        {
            // Any failure while opening the file or setting the stream becomes false. True only
            // means the source was handed to the element; whether it actually opens is reported
            // later through Player_MediaOpened or Player_MediaFailed.
            try
            {
                var stream = await file.OpenAsync(FileAccessMode.Read);
                this.SetSource(stream, file.ContentType);
            }
            catch (Exception ex)
            {
            	return false;
            }

            return true;
        }

        public override async Task<bool> SetLocalPath(string path)
        {
            // Errors from the path lookup and from SetSource(StorageFile) both come back as false,
            // so a caller cannot tell which step failed.
            try
            {
                var file = await StorageFile.GetFileFromPathAsync(path);
                return await this.SetSource(file);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public override void Play()
        {
            this.mediaPlayer.Play();
            this.mediaPlayer.UpdateLayout();
            // Setting the flag covers a source that has not opened yet. For example,
            // SetSource(url) followed at once by Play() leaves the flag true, and
            // Player_MediaOpened then calls Play again when the media opens.
            this.IsAutoPlay = true;
        }

        public override void Resume()
        {
            this.mediaPlayer.Play();
            this.IsAutoPlay = true;
        }

        public override void Pause()
        {
            this.mediaPlayer.Pause();
            // Clearing the flag means the next source that opens waits for an explicit Play or
            // Resume.
            this.IsAutoPlay = false;
        }

        public override void Stop()
        {
            this.mediaPlayer.Stop();
            this.IsAutoPlay = false;
        }

        public override double GetCurrentTime()
        {
            double position = this.mediaPlayer.Position.TotalSeconds;
            return position;
        }

        public override double GetDuration()
        {
            double duration = this.mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
            return duration;
        }

        public override double GetDownloadProgress()
        {
            // Reads the element's DownloadProgress as is; it is passed through without scaling.
            return this.mediaPlayer.DownloadProgress;
        }

        public override void SetPosition(double value)
        {
            // NaN is skipped because TimeSpan.FromSeconds throws on NaN. Any other value is
            // converted directly, so 75.5 becomes 1 min 15.5 s.
            if (double.IsNaN(value))
            {
                return;
            }
            this.mediaPlayer.Position = TimeSpan.FromSeconds(value);
        }

        public override void SetVolume(double vol)
        {
            // Values outside 0 to 1 are ignored without an error, so SetVolume(1.5) leaves the
            // volume unchanged, while 0 and 1 are both accepted.
            if (vol<0 || vol>1)
            {
                return;
            }
            this.mediaPlayer.Volume = vol;
        }

        public override void AddToParent(Panel panel)
        {
            // An element can have only one parent, so it is detached first, even when the old
            // parent is the same panel; the old parent's other children stay.
            Panel parentPanel = VisualTreeHelper.GetParent(this.mediaPlayer) as Panel;
            if (parentPanel!=null)
            {
                parentPanel.Children.Remove(this.mediaPlayer);
            }
            panel.Children.Add(this.mediaPlayer);
        }

        public override void SetSize(double width, double height)
        {
            // The MinWidth of 900 and MinHeight of 600 set in the constructor take precedence over
            // these values, so SetSize(640, 360) still lays out at least 900 by 600.
            this.mediaPlayer.Width = width;
            this.mediaPlayer.Height = height;
            this.mediaPlayer.UpdateLayout();
        }

        void Player_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            OnDownloadProgressChanged(sender, e);
        }

        /// <summary>
        /// Closed and Stopped both map to Stop, and Opening is reported as BeginPlay. Any other
        /// state is sent as Unknown, so the event is raised on every state change.
        /// </summary>
        private void Player_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            PlayEvent eve = PlayEvent.Unknown;
            switch (this.mediaPlayer.CurrentState)
            {
                case Windows.UI.Xaml.Media.MediaElementState.Buffering:
                    eve = PlayEvent.Buffering;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Closed:
                    eve = PlayEvent.Stop;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Opening:
                    eve = PlayEvent.BeginPlay;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Paused:
                    eve = PlayEvent.Pause;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Playing:
                    eve = PlayEvent.Play;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Stopped:
                    eve = PlayEvent.Stop;
                    break;
                default:
                    break;
            }
            OnPlayEventChanged(eve);
        }

        private void Player_MediaOpened(object sender, RoutedEventArgs e)
        {
            this.mediaPlayer.UpdateLayout();
            // Opened is raised before playback is started, so subscribers see Opened first and
            // then Play through a later state change.
            OnPlayEventChanged(PlayEvent.Opened);
            if (this.IsAutoPlay)
            {
                this.mediaPlayer.Play();
                this.mediaPlayer.UpdateLayout();
            }
        }

        private void Player_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // The source text is empty when Source is null.
            OnPlayError(this.mediaPlayer.Source != null ? this.mediaPlayer.Source.OriginalString : String.Empty, e.ErrorMessage);
        }

        private void Player_MediaEnded(object sender, RoutedEventArgs e)
        {
            // IsAutoPlay keeps its value here, so after the end a newly opened source starts
            // playing without another Play call.
            OnPlayEventChanged(PlayEvent.PlayEnd);
        }
    }
}
