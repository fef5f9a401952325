/*
 * Holds the song and lyric lines shown on the play view in a single lazily created instance, both
 * set only by Messenger messages. A SelectSongMsg replaces the song and clears the lyrics.
 * LyricsChanged then supplies the lines for whatever song is current.
 */
using ZalteTec.Models;
using ZalteTec.Models.Message;
using System.Collections.Generic;

namespace ZalteTec.ViewModels
{
    public class PlayViewModel : ViewModelBase
    {
        private static PlayViewModel Instance;

        private PlayViewModel()
        {

            Common.Messenger.AddListener(this, "SelectSongMsg", (o, e) =>
            {
                SelectSongMsg msg = e as SelectSongMsg;
                // Payloads that are not a SelectSongMsg are ignored.
                if (msg == null)
                {
                    return;
                }
                SelectSong = msg.selectSong;
                // Cleared so the previous song's lines do not show until LyricsChanged delivers
                // new ones.
                MusicLyricSource = null;
            });
            Common.Messenger.AddListener(this, "LyricsChanged", (o, e) =>
            {
                // A payload that is not a LyricLine list becomes null and clears the lyrics.
                List<LyricLine> lyric = e as List<LyricLine>;
                MusicLyricSource = lyric;
            });
        }
        public static PlayViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new PlayViewModel();
            }
            return Instance;
        }
        private SongInfo _selectSong;

        public SongInfo SelectSong
        {
            get { return _selectSong; }
            set
            {
                _selectSong = value;
                OnPropertyChanged("SelectSong");
            }
        }

        private List<LyricLine> musicLyricSource;

        public List<LyricLine> MusicLyricSource
        {
            get { return musicLyricSource; }
            set { musicLyricSource = value;
                OnPropertyChanged("MusicLyricSource");
            }
        }
    }
}
