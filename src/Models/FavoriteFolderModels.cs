/*
 * Keeps the user's favorite folders in an observable collection and loads the songs of one folder
 * on request. OnGetFavFolderComplete passes a successful, non-null XML reply to LoadFolder.
 * LoadFolder replaces the contents with one FavoriteFolder per "d" element, decoding the Base64
 * name, and then raises LoadFoldersCompleted. GetMusic sends a ProtocolGetFavMusic request, and
 * its callback hands the reply to LoadMusic, which rebuilds that folder's musicModels and raises
 * LoadMusicCompleted. Both events are raised with a null sender and null args, so handlers must
 * read the collection or the folder themselves.
 */
using Windows.UI.Popups;
using ZalteTec.Common;
using ZalteTec.Protocol;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace ZalteTec.Models
{
    public class FavoriteFolderModels : ObservableCollection<FavoriteFolder>
    {
        public EventHandler LoadFoldersCompleted = null;
        public EventHandler LoadMusicCompleted = null;

        public FavoriteFolderModels()
        {
        }

        public void OnGetFavFolderComplete(bool bSuccessful, XElement xFavor)
        {
            if (bSuccessful)
            {
                if (xFavor != null)
                    LoadFolder(xFavor);
            }
        }

        public void LoadFolder(XElement xFavor)
        {
            // Clearing first makes a reload replace the folders instead of appending to them;
            // ObservableCollection reports this to bindings as a Reset.
            ClearItems();

            foreach (var ele in xFavor.Elements("d"))
            {
                FavoriteFolder folder = new FavoriteFolder();
                // Each child is read without a null check, so a missing id, dv, n or c element
                // throws partway through. The collection is then left partly filled and the event
                // is not raised.
                folder.id = Convert.ToInt32(ele.Element("id").Value);
                folder.ver = Convert.ToInt32(ele.Element("dv").Value);
                folder.name = Base64Helper.Base64Decode(ele.Element("n").Value);
                folder.songcount = Convert.ToInt32(ele.Element("c").Value);
                Add(folder);
            }

            if (LoadFoldersCompleted != null)
                LoadFoldersCompleted(null, null);
        }

        /// <summary>
        /// 拉取该收藏夹歌曲。
        /// </summary>
        /// <param name="folder">收藏夹</param>
        public void GetMusic(FavoriteFolder folder)
        {
            ProtocolGetFavMusic protocol = new ProtocolGetFavMusic();
            // The callback captures folder, so the reply is stored on the folder that was
            // requested; a result that is not an XElement is ignored.
            protocol.OnCompleted = (o, args) =>
            {
                var xFavor = o as XElement;
                if (xFavor == null)
                    return;

                LoadMusic(folder, xFavor);
            };
            protocol.GetMusic(folder);
        }

        private void LoadMusic(FavoriteFolder folder, XElement xFavor)
        {
            if (xFavor == null)
                return;

            // A missing ret element throws here. Any ret other than 0 leaves musicModels as it was
            // and raises no event.
            int ret = Convert.ToInt32(xFavor.Element("ret").Value);
            if (ret == 0)
            {
                // Each successful load replaces the list, so songs from an earlier load are
                // dropped.
                folder.musicModels = new List<SongInfo>();
                var xitem = xFavor.Element("d");
                foreach (var ele in xitem.Elements("item"))
                {
                    string o = ele.Element("o").Value;

                    // Only items whose o is "1" become songs and all others are skipped, so
                    // musicModels can hold fewer entries than the reply has items.
                    switch (o)
                    {
                        case "1"://网络歌曲
                            SongInfo model = new SongInfo();
                            model.gl = ele.Element("gl").Value;
                            model.title = Base64Helper.Base64Decode(ele.Element("info1").Value);
                            model.singer = Base64Helper.Base64Decode(ele.Element("info2").Value);
                            model.album = Base64Helper.Base64Decode(ele.Element("info3").Value);
                            model.href1 = ele.Element("href1").Value;
                            model.href2 = ele.Element("href2").Value;
                            model.href3 = ele.Element("href3").Value;
                            model.imgUrl = ImageHelper.GetDefaultSongImage();
                            model.songType = Enum.SongType.Favorite;
                            folder.musicModels.Add(model);
                            break;
                    }
                }

                if (LoadMusicCompleted != null)
                    LoadMusicCompleted(null, null);
            }
        }
    }
}
