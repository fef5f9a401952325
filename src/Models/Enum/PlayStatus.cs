using System;

namespace ZalteTec.Models.Enum
{
    /// <summary>
    /// Play state of a song or MV in a list; Normal is the state of one that is not playing.
    /// </summary>
    public enum PlayStatus
    {
        Normal,
        Playing,
        Pause,
    }

    /// <summary>
    /// String keys that name the views; None is the empty key.
    /// </summary>
    public class ViewType
    {
        public const string None = "";
        public const string RandomMusic = "RandomMusic";
        public const string PlayList = "MyPlayList";
        public const string FavoriteMusic = "MyFavorite";
        public const string LocalMusic = "LocalMusic";
        public const string Search = "Search";
        public const string PlayView = "PlayView";
        public const string MV = "MV";
        public const string Download = "Download";
    }

    public class LocalViewType
    {
        public const string All = "All";
        public const string Artist = "Artist";
        public const string Album = "Album";
        public const string File = "File";
    }
}
