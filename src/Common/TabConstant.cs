namespace ZalteTec.Common
{
    /// <summary>
    /// Ids of the main tabs, the TabID of each TabContent.
    /// </summary>
    public static class TabConstant
    {
        public const string RandomMusic = "RandomMusic";
        public const string MyPlayList = "MyPlayList";
        public const string LocalMusic = "LocalMusic";
        public const string MyFavorite = "MyFavorite";
        public const string PlayView = "PlayView";
        public const string Download = "Download";
        public const string MV = "MV";
        public const string Search = "Search";
    }
}
