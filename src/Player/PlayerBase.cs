/*
 * Defines the contract every player implements: setting a source, transport control, position and
 * volume, and sizing. Subclasses report what happens through three protected raisers, which fire
 * the public events. OnPlayEventChanged also records CurrentState and builds display text and a
 * playing flag for subscribers. AddToParent does nothing by default, which suits a player with no
 * visual element.
 */
using System;
using Windows.UI.Xaml;
using Windows.Storage;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Windows.Storage.Streams;

namespace ZalteTec.Player
{
    
    /// <summary>
    /// 播放器基类
    /// </summary>
    public abstract class PlayerBase
    {
        /// <summary>
        /// 当前状态
        /// </summary>
        public PlayEvent CurrentState { get; private set; }

        /// <summary>
        /// 播放状态改变
        /// </summary>
        public event EventHandler<PlayerStateEventArgs> PlayEventChanged;

        /// <summary>
        /// 出现错误
        /// </summary>
        public event EventHandler<string> PlayError;

        /// <summary>
        /// 下载进度改变
        /// </summary>
        public event RoutedEventHandler DownloadProgressChanged;

        /// <summary>
        /// The default is a no-op; MvPlayer overrides it to insert its MediaElement.
        /// </summary>
        public virtual void AddToParent(Panel panel)
        {
        }

        public abstract void SetSource(String url);

        public abstract void SetSource(IRandomAccessStream stream, string mime);

        public abstract Task<bool> SetLocalPath(string path);

        public abstract Task<bool> SetSource(StorageFile file);

        public abstract void Play();

        public abstract void Resume();

        public abstract void Pause();

        public abstract void Stop();

        public abstract double GetCurrentTime();

        public abstract double GetDuration();

        public abstract double GetDownloadProgress();

        public abstract void SetPosition(double value);

        public abstract void SetVolume(double vol);

        public abstract void SetSize(double width, double height);

        protected void OnPlayEventChanged(PlayEvent playEvent)
        {
            bool playing = false;
            String stateText = String.Empty;
            // CurrentState is recorded before the subscriber check, so it stays current even when
            // nobody listens.
            this.CurrentState = playEvent;
            // Only Play yields Playing = true. Unknown matches no case and keeps empty text with
            // Playing false. For example, Pause gives the pause text with Playing false.
            switch (playEvent)
            {
                case PlayEvent.Opened:
                    stateText = "加载完毕";
                    playing = false;
                    break;
                case PlayEvent.BeginPlay:
                    stateText = "开始播放";
                    playing = false;
                    break;
                case PlayEvent.Buffering:
                    stateText = "正在缓冲...";
                    playing = false;
                    break;
                case PlayEvent.Play:
                    stateText = "";
                    playing = true;
                    break;
                case PlayEvent.Pause:
                    stateText = "暂停";
                    playing = false;
                    break;
                case PlayEvent.PlayEnd:
                    stateText = "";
                    playing = false;
                    break;
                case PlayEvent.Stop:
                    stateText = "";
                    playing = false;
                    break;
            }

            // Without subscribers the event field is null, so it is skipped; otherwise a new args
            // object is built for each raise.
            if (this.PlayEventChanged != null)
            {
                var arg = new PlayerStateEventArgs();
                arg.stateText = stateText;
                arg.Playing = playing;
                arg.PlayStatus = playEvent;
                this.PlayEventChanged(this, arg);
            }
        }

        protected void OnPlayError(string source, string errorText)
        {
            if (this.PlayError != null)
            {
                // Subscribers receive the error message in the sender parameter and the source
                // string as the event argument.
                this.PlayError(errorText, source);
            }
        }

        protected void OnDownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            if (this.DownloadProgressChanged != null)
            {
                // The original sender and arguments are forwarded unchanged, so subscribers see
                // the media element as sender.
                this.DownloadProgressChanged(sender, e);
            }
        }
    }
}
