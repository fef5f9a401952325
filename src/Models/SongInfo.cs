/*
 * Describes one song: its link, title, singer and album fields, local path and cover, and its play
 * state, raising PropertyChanged as the fields a view shows change. Fields marked XmlIgnore are
 * left out of XML serialization, among them the GUID, the quality links and the runtime flags. A
 * deserialized song therefore gets a fresh GUID from the constructor. Copy duplicates the stored
 * fields and keeps the GUID.
 */
using System;
using System.ComponentModel;
using Windows.UI.Xaml.Media.Imaging;
using ZalteTec.Models.Enum;
using System.Xml.Serialization;
using ZalteTec.Common;

namespace ZalteTec.Models
{
    public class SongInfo : INotifyPropertyChanged
    {
        public SongInfo()
        {
            // Each new instance gets its own GUID; only Copy carries one over.
            GUID = Guid.NewGuid().ToString();
        }

        [XmlIgnore]
        public String GUID { get; private set; }
        
        public string href1{ get; set; }

        public string href2{ get; set; }
        
        public string href3{ get; set; }
        /// <summary>
        /// 歌曲标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 歌手
        /// </summary>
        public string singer { get; set; }
        /// <summary>
        /// 歌曲专辑
        /// </summary>
        public string album { get; set; }

        private string _imgUrl;
        /// <summary>
        /// 专辑封面地址
        /// </summary>
        public string imgUrl
        {
            get
            {
                return _imgUrl;
            }
            set
            {
                _imgUrl = value;
                OnPropertyChanged("imgUrl");
                // ImageSource depends on imgUrl, so it is notified as well.
                OnPropertyChanged("ImageSource");
            }
        }
        [XmlIgnore]
        public object ImageSource
        {
            get
            {
                // A loaded local bitmap wins over the URL; with neither set the result is null.
                if (localImg == null)
                    return imgUrl;
                else
                    return localImg;
            }
        }
        
        /// <summary>
        /// 高音质MP3资源地址
        /// </summary>
        [XmlIgnore]
        public string gt { get; set; }
        /// <summary>
        /// 低音质MP3资源地址
        /// </summary>
        [XmlIgnore]
        public string gl { get; set; }

        /// <summary>
        /// Plain auto-property: changing it raises no notification, for itself or for IsLocal,
        /// which reads it.
        /// </summary>
        public string LocalPath { get; set; }

        private BitmapImage _localImg;

        [XmlIgnore]
        public BitmapImage localImg
        {
            get { return _localImg; }
            set { _localImg = value;
            OnPropertyChanged("localImg");
            OnPropertyChanged("ImageSource");
                }
        }


        public SongType songType { get; set; }

        private PlayStatus _playStatus;
        [XmlIgnore]
        public PlayStatus PlayStatus
        {
            get { return _playStatus; }
            set
            {
                _playStatus = value;
                OnPropertyChanged("PlayStatus");
            }
        }

        /// <summary>
        /// Starts true, so a song counts as existing until told otherwise.
        /// </summary>
        private bool _isExist = true;
        [XmlIgnore]
        public bool IsExist
        {           
            get { return _isExist; }
            set 
            { 
                _isExist=value;
                OnPropertyChanged("IsExist");
            }
        }

        [XmlIgnore]
        public bool IsLocal
        {
            get 
            {
                // Either a Local song type or any non-empty LocalPath makes the song local.
                if (songType == SongType.Local || !String.IsNullOrEmpty(LocalPath))
                {
                    return true;
                }
                return false;
            }

        }

        private string _folderName;
        public string FolderName
        {
            get
            { 
                return _folderName;
            }
            set
            {
                _folderName = value;
                OnPropertyChanged("FolderName");
            }
        }
       

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public SongInfo Copy()
        {
            // The GUID is copied, which its private setter allows inside the class. PlayStatus and
            // IsExist are not copied, so the copy starts Normal and existing. localImg is shared
            // as the same bitmap object.
            SongInfo song = new SongInfo()
            {
                album = album,
                FolderName = FolderName,
                LocalPath = LocalPath,
                gl = gl,
                gt = gt,
                href1 = href1,
                href2 = href2,
                href3 = href3,
                imgUrl = imgUrl,
                localImg = localImg,
                singer = singer,
                songType = songType,
                title = title,
                GUID = GUID
            };
            return song;
        }
    }
}
