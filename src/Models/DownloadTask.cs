/*
 * Models a song in the download list: a SongInfo that also carries progress, status, file name and
 * a cache flag, wrapped around the song it was built from. Building a task from a song copies that
 * song's descriptive and link fields into the task and keeps the song as InnerSong. Setting
 * LocalPath writes the path back to that song and raises LocalPathChanged. Setting Status raises
 * notifications for Status and its text, plus StatusChanged.
 */
using System;
using System.Xml.Serialization;
using ZalteTec.Models.Enum;

namespace ZalteTec.Models
{
    public class DownloadTask : SongInfo
    {
        /// <summary>
        /// Null for a task made with the parameterless constructor; then IsSameSong is false and
        /// LocalPath changes stay on the task.
        /// </summary>
        private SongInfo InnerSong;

        private double _progressValue;
        /// <summary>
        /// 当前下载进度
        /// </summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set 
            { 
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        private DownloadStatus _status;
        /// <summary>
        /// 当前任务状态
        /// </summary>
        [XmlIgnore]
        public DownloadStatus Status
        {
            get 
            { 
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
                // StatusTtext is derived from Status, so it is notified here too; StatusChanged
                // gets null event args.
                OnPropertyChanged("StatusTtext");
                if (StatusChanged != null)
                {
                    StatusChanged(this, null);
                }
            }
        }

        [XmlIgnore]
        public string StatusTtext {
            get {
                string text=string.Empty;
                // A status not listed here gives an empty string.
                switch (Status)
                {
                    case DownloadStatus.Start:
                        text = "Downloading";
                        break;
                    case DownloadStatus.Ready:
                        text = "Ready";
                        break;
                    case DownloadStatus.Pause:
                        text = "Pause";
                        break;
                    case DownloadStatus.Stop:
                        text = "Stop";
                        break;
                    case DownloadStatus.Completed:
                        text = "Completed";
                        break;
                    case DownloadStatus.Failed:
                        text = "Failed";
                        break;
                
                }
                return text;
                }
        }

        private string _localPath;

        /// <summary>
        /// Hides SongInfo.LocalPath, so code holding the task as a SongInfo reads the base
        /// property, which this class never sets.
        /// </summary>
        public new string LocalPath
        {
            get 
            {
                return _localPath;
            }
            set 
            { 
                _localPath = value;
                if (InnerSong !=null)
                InnerSong.LocalPath = value;
                OnPropertyChanged("LocalPath");
                if (LocalPathChanged != null)
                {
                    // The sender is the inner song, not the task, and is null when there is no
                    // inner song.
                    LocalPathChanged(InnerSong, null);
                }
            }
        }

        public event EventHandler StatusChanged;

        [XmlIgnore]
        public EventHandler LocalPathChanged;

        /// <summary>
        /// 下载的文件名
        /// </summary>
        public string FileName {get;set;}

        private bool _isAbort;
        [XmlIgnore]
        public bool IsAbort {
            get {
                return _isAbort;
            }
            set { 
                _isAbort=value;
                OnPropertyChanged("IsAbort");
            }
        }

        /// <summary>
        /// 是否缓存歌曲
        /// </summary>
        public bool IsCache { get; set; }

        public DownloadTask()
        {

        }

        /// <summary>
        /// 缓存的歌曲
        /// </summary>
        /// <param name="song"></param>
        public DownloadTask(SongInfo song)
        {
            this.InnerSong = song;
            // LocalPath and FolderName are not copied from the song, and the task keeps its own
            // GUID from the base constructor.
            album = song.album;
            gl = song.gl;
            gt = song.gt;
            href1 = song.href1;
            href2 = song.href2;
            href3 = song.href3;
            imgUrl = song.imgUrl;
            localImg = song.localImg;
            singer = song.singer;
            songType = song.songType;
            title = song.title;
        }

        public bool IsSameSong(SongInfo song) {
            if (InnerSong == null)
                return false;
            // With the Equals that SongInfo inherits, this matches only the wrapped instance
            // itself.
            return InnerSong.Equals(song);
        }

        public DownloadTask Copy()
        {
            // The base copy keeps this task's GUID and becomes the new task's inner song, while
            // the new task gets a fresh GUID. Setting LocalPath in the initializer also writes it
            // to that inner copy. Status and IsAbort keep their defaults.
            var song=base.Copy();
            return new DownloadTask(song)
            { 
                ProgressValue = ProgressValue,
                LocalPath = LocalPath,
                FileName = FileName,
                IsCache = IsCache
            };
        }
    }
}
