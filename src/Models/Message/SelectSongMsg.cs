/*
 * Carries a chosen song and, optionally, a song list; CurrentList is null when no list is passed.
 */
using System.Collections.Generic;

namespace ZalteTec.Models.Message
{
    class SelectSongMsg
    {
        public SongInfo selectSong { get; set; }
        public List<SongInfo> CurrentList { get; set; }
        public SelectSongMsg(SongInfo song,List<SongInfo> CurrentPlayList = null)
        {
            selectSong = song;
            CurrentList = CurrentPlayList;
        }
    }
}
