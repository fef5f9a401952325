/*
 * Holds a favorites folder, with its id, version, name, song count and song list, for data
 * binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;

namespace ZalteTec.Models
{
    public class FavoriteFolder : INotifyPropertyChanged
    {
        public int id { get; set; }
        public int ver { get; set; }

        private string _name;
        public string name { 
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }
        /// <summary>
        /// Only name and songcount raise PropertyChanged; nothing here keeps songcount in step with
        /// musicModels.
        /// </summary>
        private int _songcount;
        public int songcount { get {
            return _songcount;
        } 
            set {
                _songcount = value;
                OnPropertyChanged("songcount");
            }
        }
        public List<SongInfo> musicModels { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so one removed between the null check and
            // the call is not invoked as null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
