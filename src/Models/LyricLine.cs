using System.ComponentModel;
using System.Runtime.Serialization;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace ZalteTec.Models
{
    /// <summary>
    /// Only SongWord and BeginTime are serialized; the brush is created white on first read.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class LyricLine : INotifyPropertyChanged
    {
        [System.Runtime.Serialization.DataMember]
        public string SongWord { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long BeginTime { get; set; }

        private SolidColorBrush foregroundColor = null;

        [IgnoreDataMember]
        public SolidColorBrush ForegroundColor
        {
            get
            {
                // Neither the constructor nor deserialization sets the brush, so this lazy
                // default keeps it non-null.
                if (foregroundColor == null)
                    foregroundColor = new SolidColorBrush(Colors.White);

                return foregroundColor;
            }
            set
            {
                foregroundColor = value;
                NotifyPropertyChanged("ForegroundColor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// BeginTime is kept as given; its unit comes from the caller.
        /// </summary>
        public LyricLine(long time, string text)
        {
            BeginTime = time;
            SongWord = text;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
