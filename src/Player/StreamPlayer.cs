/*
 * Wraps one XAML MediaElement behind the PlayerBase interface. The constructors set the element up
 * and hook its events, the SetSource overloads load a URL, stream or storage file, and the
 * transport methods forward to the element. Because AutoPlay is off on the element, the IsAutoPlay
 * flag decides whether playback starts once new media opens; Play and Resume set it, Pause and
 * Stop clear it. Element events become PlayEvent values and progress and error notifications
 * through the base class's On* methods. Every instance starts by loading and playing a fixed
 * cookie URL from its parameterless constructor.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace ZalteTec.Player
{
    public class StreamPlayer : PlayerBase
    {
        /// <summary>
        /// The single element that every call goes through; AddToParent moves it into the visual
        /// tree.
        /// </summary>
        private readonly MediaElement mediaPlayer;

        /// <summary>
        /// Set after Play or Resume and cleared after Pause or Stop; Player_MediaOpened reads it to
        /// start media that opened after a Play call.
        /// </summary>
        private bool IsAutoPlay;

        /// <summary>
        /// The last URL or file path given to SetSource, reported with the message in
        /// Player_MediaFailed. Stream sources leave it unchanged, so a failing stream reports the
        /// previous value.
        /// </summary>
        private string CurrentUri;

        public StreamPlayer()
        {
            mediaPlayer = new MediaElement();
            CurrentUri = "";

            // Stays off so that only IsAutoPlay, checked in Player_MediaOpened, starts playback of
            // newly opened media.
            mediaPlayer.AutoPlay = false;
            mediaPlayer.AudioCategory = AudioCategory.BackgroundCapableMedia;
            mediaPlayer.MediaEnded += Player_MediaEnded;
            mediaPlayer.MediaFailed += Player_MediaFailed;
            mediaPlayer.MediaOpened += Player_MediaOpened;
            mediaPlayer.BufferingProgressChanged += Player_BufferingProgressChanged;
            mediaPlayer.CurrentStateChanged += Player_CurrentStateChanged;
            mediaPlayer.DownloadProgressChanged += Player_DownloadProgressChanged;

            mediaPlayer.Stop();

            // The url and stream constructors chain here, so this runs before their bodies. Their
            // source then replaces the cookie URL, while IsAutoPlay stays true from this Play
            // call, so their media starts as soon as it opens.
            PlayCookieCgi();
        }

        public StreamPlayer(string url) : this()
        {
            // Accepts a relative URI, unlike SetSource(string), and leaves CurrentUri unchanged.
            mediaPlayer.Source = new Uri(url, UriKind.RelativeOrAbsolute);
        }

        public StreamPlayer(IRandomAccessStream stream, string mime) : this()
        {
            mediaPlayer.SetSource(stream, mime);
        }

        public void PlayCookieCgi()
        {
            const string strCookieCgi = @"http://music.example/fcg-bin/fcg_set_musiccookie.fcg?fromtag=31";
            SetSource(strCookieCgi);
            Play();
        }

        public override void SetSource(string url)
        {
            CurrentUri = url;
            // UriKind.Absolute makes the Uri constructor throw for a relative or malformed url;
            // CurrentUri is already set by then.
            mediaPlayer.Source = new Uri(url, UriKind.Absolute);
        }

        public override void SetSource(IRandomAccessStream stream, string mime)
        {
            mediaPlayer.SetSource(stream, mime);
        }

        public async override Task<bool> SetSource(StorageFile file)
        {
            CurrentUri = file.Path;
            try
            {
                // Opens the file read-only and passes its MIME content type; the stream goes to
                // the element and isn't disposed here.
                SetSource(await file.OpenAsync(FileAccessMode.Read), file.ContentType);

                return true;
            }
            catch
            {
                // Any failure opening or setting the source gives false instead of an exception;
                // CurrentUri keeps the file path.
                return false;
            }
        }

        public async override Task<bool> SetLocalPath(string path)
        {
            try
            {
                // A failed lookup, such as a missing file or a path the app can't reach, ends in
                // false, as does a false or failing SetSource(StorageFile).
                StorageFile file = await Windows.Storage.StorageFile.GetFileFromPathAsync(path);
                return await SetSource(file);
            }
            catch
            {
                return false;
            }
        }

        public override void Play()
        {
            mediaPlayer.Play();
            // Recorded even when no media is open yet, so Player_MediaOpened starts playback once
            // it opens.
            this.IsAutoPlay = true;
        }

        public override void Pause()
        {
            mediaPlayer.Pause();
            this.IsAutoPlay = false;
        }
        public override void Stop()
        {
            mediaPlayer.Stop();
            this.IsAutoPlay = false;
        }

        public override void Resume()
        {
            mediaPlayer.Play();
            this.IsAutoPlay = true;
        }

        public override double GetCurrentTime()
        {
            return mediaPlayer.Position.TotalSeconds;
        }

        public override double GetDuration()
        {
            return mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
        }

        public override void SetPosition(double value)
        {
            // NaN is ignored; any other value goes straight to Position, e.g. 90.5 becomes 1
            // minute 30.5 seconds.
            if (double.IsNaN(value))
            {
                return;
            }
            mediaPlayer.Position = TimeSpan.FromSeconds(value);
        }

        public override void AddToParent(Panel panel)
        {
            // A MediaElement can have only one parent, so it is detached from the old panel first;
            // the panel's other children stay.
            Panel parent = VisualTreeHelper.GetParent(mediaPlayer) as Panel;
            if (parent != null)
            {
                parent.Children.Remove(mediaPlayer);
            }
            panel.Children.Add(mediaPlayer);
        }

        public override void SetVolume(double vol)
        {
            // Only 0 to 1 inclusive is applied, e.g. 0.5; values such as 1.2 or -0.1 leave the
            // volume as it was.
            if (vol < 0 || vol > 1)
            {
                return;
            }
            mediaPlayer.Volume = vol;
        }

        public override double GetDownloadProgress()
        {
            return mediaPlayer.DownloadProgress;
        }

        public override void SetSize(double width, double height)
        {
        }

        private void Player_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Buffering and Playing both report Play, and Closed and Stopped both report Stop; a state
        /// outside the switch reports Unknown.
        /// </summary>
        private void Player_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            PlayEvent evenType = PlayEvent.Unknown;
            switch (mediaPlayer.CurrentState)
            {
                case MediaElementState.Buffering:
                    evenType = PlayEvent.Play;
                    break;
                case MediaElementState.Closed:
                    evenType = PlayEvent.Stop;
                    break;
                case MediaElementState.Opening:
                    evenType = PlayEvent.BeginPlay;
                    break;
                case MediaElementState.Paused:
                    evenType = PlayEvent.Pause;
                    break;
                case MediaElementState.Playing:
                    evenType = PlayEvent.Play;
                    break;
                case MediaElementState.Stopped:
                    evenType = PlayEvent.Stop;
                    break;
            }

            OnPlayEventChanged(evenType);
        }

        private void Player_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            OnDownloadProgressChanged(sender, e);
        }

        private void Player_MediaEnded(object sender, RoutedEventArgs e)
        {
            // IsAutoPlay is left unchanged, so media opened after this still starts if it was set.
            OnPlayEventChanged(PlayEvent.PlayEnd);
        }

        private void Player_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Reports CurrentUri rather than the element's source, along with the element's error
            // message.
            OnPlayError(CurrentUri, e.ErrorMessage);
        }

        private void Player_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Opened is raised before playback restarts, so handlers see it first.
            OnPlayEventChanged(PlayEvent.Opened);

            if (IsAutoPlay)
            {
                mediaPlayer.Play();
            }
        }
	}
}
