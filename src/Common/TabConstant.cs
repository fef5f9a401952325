using ZalteTec.Models.Enum;

namespace ZalteTec.Common
{
    /// <summary>
    /// Ids of the main tabs, the TabID of each TabContent: the view names of ViewType.
    /// </summary>
    public static class TabConstant
    {
        public const string RandomMusic = ViewType.RandomMusic;
        public const string MyPlayList = ViewType.PlayList;
        public const string LocalMusic = ViewType.LocalMusic;
        public const string MyFavorite = ViewType.FavoriteMusic;
        public const string PlayView = ViewType.PlayView;
        public const string Download = ViewType.Download;
        public const string MV = ViewType.MV;
        public const string Search = ViewType.Search;
    }
}
