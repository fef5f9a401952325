/*
 * Holds one online music category for data binding: its name, cid, gt, gl, image URL, playing and
 * local flags, and the songs loaded for it. Every settable property stores the value and then
 * raises PropertyChanged with its own name, so bound views refresh. onlineType is not stored but
 * computed from cid each time it is read.
 */
using System;
using System.ComponentModel;
using ZalteTec.Models.Enum;

namespace ZalteTec.Models
{
    public class RandMusicType : INotifyPropertyChanged
    {
        string _name;
        int _cid;
        int _gt;
        string _gl;
        string _imgUrl;
        bool _isPlaying;
        bool _isLocal;
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }

        }

        public int cid
        {
            get { return _cid; }
            set
            {
                _cid = value;
                OnPropertyChanged("cid");
            }
        }

        public int gt
        {
            get { return _gt; }
            set
            {
                _gt = value;
                OnPropertyChanged("gt");
            }
        }

        public string gl
        {
            get { return _gl; }
            set
            {
                _gl = value;
                OnPropertyChanged("gl");
            }
        }
        public string imgUrl
        {
            get { return _imgUrl; }
            set
            {
                _imgUrl = value;
                OnPropertyChanged("imgUrl");
            }
        }
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }
        /// <summary>
        /// Maps cid to OnlineType by subtracting one, so cid 1 yields the member with value 0. When
        /// cid - 1 is not a defined member, for example cid 0 giving -1, DianTai is returned.
        /// Setting cid raises only "cid", not "onlineType".
        /// </summary>
        public OnlineType onlineType
        {
            get
            {
                var res = cid - 1;
                if(System.Enum.IsDefined(typeof(OnlineType), res))
                {
                    return (OnlineType)(cid - 1);
                }
                return OnlineType.DianTai;
            }
        }
        /// <summary>
        /// Private auto-property behind randMusicModels; the public property adds the change
        /// notification.
        /// </summary>
        RandMusicModels _randMusicModels {get; set;}
        public RandMusicModels randMusicModels
        {
            get { return _randMusicModels; }
            set
            {
                _randMusicModels = value;
                OnPropertyChanged("randMusicModels");
            }
        }

        public bool IsLocal
        {
         get { return _isLocal; }
        set
        {
            _isLocal = value;
            OnPropertyChanged("IsLocal");
        }
        }
        public event PropertyChangedEventHandler PropertyChanged;
      
        /// <summary>
        /// Raises nothing when no handler is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
