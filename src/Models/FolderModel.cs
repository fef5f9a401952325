/*
 * A named list of songs that tells bound UI about changes. Setting Name or IsPlaying raises
 * PropertyChanged. Setting or changing List raises nothing, and Count is derived from List, so
 * callers must call FireCount afterwards to refresh bindings on Count.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ZalteTec.Models
{
    public class FolderModel : INotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public List<SongInfo> List { get; set; }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// Derived on each read and never stored: a null List gives 0, and a List of 3 songs gives
        /// 3.
        /// </summary>
        public int Count
        {
            get
            {
                if (List != null)
                    return List.Count;

                return 0;
            }
        }

        public FolderModel()
        {
        }

        /// <summary>
        /// Name is set through its property, but no handler can be attached yet, so the
        /// notification reaches no one.
        /// </summary>
        public FolderModel(string name, List<SongInfo> list)
        {
            Name = name;
            List = list;
        }

        public void FireCount()
        {
            OnPropertyChanged("Count");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
