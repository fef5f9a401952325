/*
 * Holds the lyric lines for a lyric display and raises PropertyChanged when the list is replaced,
 * so bound views refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ZalteTec.Models;

namespace ZalteTec.ViewModels.Controls
{
    public class LyricControlViewModel : INotifyPropertyChanged
    {
        private List<LyricLine> musicLyricSource = null;

        public List<LyricLine> MusicLyricSource
        {
            get { return musicLyricSource; }
            set
            {
                musicLyricSource = value;
                OnPropertyChanged("MusicLyricSource");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only whole-list replacement notifies; adding to or editing the current List raises
        /// nothing.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
