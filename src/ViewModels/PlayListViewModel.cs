using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Models.Message;
using ZalteTec.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace ZalteTec.ViewModels
{
    public class PlayListViewModel : ViewModelBase
    {
        private static PlayListViewModel Instance;
        /// <summary>
        /// Stored in the app's local folder.
        /// </summary>
        private const string PLAYLIST_FILE = "PlayList.xml";
        /// <summary>
        /// This is also the default folder name for songs without one, and the prefix for generated
        /// folder names.
        /// </summary>
        private const string DEFAULT_LISTNAME = "默认列表";
        /// <summary>
        /// The read of PlayList.xml started by Load; an add waits until it has finished.
        /// </summary>
        private Task loading = Task.CompletedTask;
        #region 构造函数
        private PlayListViewModel()
        {
            Messenger.AddListener(this, "AddToPlayList", AddToPlaylist);
            // Next/previous requests from the player are ignored unless the current song came from
            // a play list.
            Messenger.AddListener(this, "PlayNextMsg", (o, msg) =>
            {
                PlayNextMsg play = msg as PlayNextMsg;
                if (play.CurrentPlayType != SongType.PlayList)
                {
                    return;
                }
                // Playback resumes only if the song actually changed and was playing before.
                if (PlayNext() && play.CurrentStatus == PlayStatus.Playing)
                {
                    Play();
                }
            });
            Messenger.AddListener(this, "PlayPrevMsg", (o, msg) =>
            {
                // Previous requests reuse the PlayNextMsg message type.
                PlayNextMsg play = msg as PlayNextMsg;
                if (play.CurrentPlayType != SongType.PlayList)
                {
                    return;
                }
                if (PlayPrev() && play.CurrentStatus == PlayStatus.Playing)
                {
                    Play();
                }
            });
            Messenger.AddListener(this, "LocalPathChanged", (o, song) =>
            {
                SongInfo newSong = song as SongInfo;
                // Updates the stored copy with the same GUID, so saved entries pick up the new
                // local path. Before the play list has loaded there is no stored copy.
                SongInfo oldSong = SongDictionary == null ? null : SongDictionary.GetByGuid(newSong.GUID);
                if (oldSong != null)
                {
                    oldSong.LocalPath = newSong.LocalPath;
                }
            });
        }


        /// <summary>
        /// 获取ViewModel实例
        /// </summary>
        /// <returns></returns>
        public static PlayListViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new PlayListViewModel();
            }
            return Instance;
        }
        /// <summary>
        /// 页面加载时
        /// </summary>
        public void Load()
        {
            if (IsLoaded)
            {
                return;
            }
            loading = LoadXml();
            IsLoaded = true;
        }
        #endregion

        #region 视图界面属性
        /// <summary>
        /// 当前播放列表
        /// </summary>
        private List<SongInfo> _currentPlayList;
        /// <summary>
        /// 当前播放列表
        /// </summary>
        public List<SongInfo> CurrentList
        {
            // CurrentList is the folder being viewed. CurrentPlayList is the list being played,
            // and the two can differ.
            get
            {
                if (SelectFolder == null)
                {
                    return null;
                }
                return SelectFolder.List;
            }
        }
        /// <summary>
        /// 正在播放的列表
        /// </summary>
        public List<SongInfo> CurrentPlayList
        {
            get
            {
                return _currentPlayList;
            }
            set
            {
                if (value == _currentPlayList)
                {
                    return;
                }
                _currentPlayList = value;
                OnPropertyChanged("CurrentPlayList");
            }
        }

        private SongInfo _selectSong;
        /// <summary>
        /// 选中的歌曲
        /// </summary>
        public SongInfo SelectSong
        {
            get { return _selectSong; }
            set
            {
                _selectSong = value;
                // Each non-null selection sends "SelectSongMsg" to the play view.
                SongSelected();
                OnPropertyChanged("SelectSong");
            }
        }
        /// <summary>
        /// 磁盘中读取的全部数据
        /// </summary>
        private FolderModelList _songDictionary;

        public FolderModelList SongDictionary
        {
            get { return _songDictionary; }
            set
            {
                _songDictionary = value;
                OnPropertyChanged("SongDictionary");
            }
        }
        /// <summary>
        /// 选择的分类
        /// </summary>
        private FolderModel _selectFolder;

        public FolderModel SelectFolder
        {
            get { return _selectFolder; }
            set
            {
                _selectFolder = value;
                OnPropertyChanged("SelectFolder");
                OnPropertyChanged("CurrentList");
            }
        }
        #endregion

        #region 数据交互
        private void SongSelected()
        {
            if (SelectSong == null)
            {
                return;
            }
            Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(SelectSong));
        }
        #region 文件读写
        /// <summary>
        /// Load returns and sets IsLoaded before the file is read, so SongDictionary may still be
        /// null briefly; AddToPlaylist waits for the returned task.
        /// </summary>
        private async Task LoadXml()
        {
            StorageFolder folder = ApplicationData.Current.LocalFolder;
            FolderModelList list = await XmlHelper.LoadXmlAsync<FolderModelList>(folder, PLAYLIST_FILE);
            // A missing or unreadable file gives an empty list. InitVector runs in either case.
            SongDictionary = list ?? new FolderModelList();
            SongDictionary.InitVector();
            if (SongDictionary.Count < 1)
            {
                // There is always at least one folder, so SongDictionary[0] below is valid.
                SongDictionary.Add(DEFAULT_LISTNAME, new List<SongInfo>());
            }
            SelectFolder = SongDictionary[0];
        }
        /// <summary>
        /// 保存到文件
        /// </summary>
        private void SaveToXml()
        {
            StorageFolder folder = ApplicationData.Current.LocalFolder;
            // A list not yet loaded is never written, so the file keeps its previous contents. An
            // empty one is, so a deleted last folder stays deleted.
            if (SongDictionary == null)
            {
                return;
            }
            XmlHelper.WriteXmlAsync(SongDictionary, folder, PLAYLIST_FILE);
        }
        #endregion
        #endregion
        #region 播放列表操作
        #region 播放列表播放
        /// <summary>
        /// 播放歌曲
        /// </summary>
        public void Play()
        {
            // Playing a song of the viewed folder makes it the list that next and previous move
            // through; a song sent by next or previous plays on in the playing list.
            if (CurrentList != null && CurrentList.Contains(SelectSong))
            {
                CurrentPlayList = CurrentList;
            }
            Messenger.Send(this, "PlaySongMsg", new SelectSongMsg(SelectSong, CurrentPlayList));
        }
        /// <summary>
        /// 播放下一首
        /// </summary>
        /// <returns></returns>
        private bool PlayNext()
        {
            if (CurrentPlayList == null)
            {
                // Falls back to the viewed folder if nothing has been played yet.
                CurrentPlayList = CurrentList;
            }
            if (CurrentPlayList == null || CurrentPlayList.Count < 1)
            {
                return false;
            }
            if (SelectSong == null)
            {
                // With no selection, playback starts at the first song and returns true so the
                // caller may play it.
                SelectSong = CurrentPlayList[0];
                return true;
            }
            int index = CurrentPlayList.IndexOf(SelectSong);
            // At the last song this returns false, so the caller does not restart playback.
            if (index > -1 && CurrentPlayList.Count > index + 1)
            {
                SelectSong = CurrentPlayList[index + 1];
                return true;
            }
            return false;
        }
        /// <summary>
        /// 播放上一首
        /// </summary>
        /// <returns></returns>
        private bool PlayPrev()
        {
            if (CurrentPlayList == null)
            {
                CurrentPlayList = CurrentList;
            }
            if (CurrentPlayList == null || CurrentPlayList.Count < 1)
            {
                return false;
            }
            if (SelectSong == null)
            {
                SelectSong = CurrentPlayList[CurrentPlayList.Count - 1];
                return true;
            }
            int index = CurrentPlayList.IndexOf(SelectSong);
            if (index > 0)
            {
                SelectSong = CurrentPlayList[index - 1];
                return true;
            }
            return false;
        }

        public void Pause()
        {
            Messenger.Send(this, "PauseSong");
        }
        #endregion
        #region 播放列表管理
        /// <summary>
        /// 在播放列表中添加歌曲
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        private void AddToPlaylist(object sender, object msg)
        {
            AddToPlaylistMsg songMsg = msg as AddToPlaylistMsg;
            if (songMsg == null)
            {
                return;
            }
            // Starts loading if it has not started yet. While the saved list is still being read,
            // the add waits for it, so the songs go into it and the save below cannot overwrite it.
            Load();
            if (!loading.IsCompleted)
            {
                AddAfterLoad(sender, msg);
                return;
            }
            string insertFolder = "";
            bool hasChange = false;
            foreach (SongInfo song in songMsg.songs)
            {
                // Songs already stored are skipped. What is stored is a copy marked as a play list
                // song, not the caller's object.
                if (!SongDictionary.IsExist(song))
                {
                    SongInfo newSong = song.Copy();
                    newSong.songType = SongType.PlayList;
                    if (string.IsNullOrWhiteSpace(newSong.FolderName))
                    {
                        newSong.FolderName = DEFAULT_LISTNAME;
                    }
                    if (!SongDictionary.ContainsKey(newSong.FolderName))
                    {
                        SongDictionary.Add(newSong.FolderName, new List<SongInfo>());
                    }
                    FolderModel folder = SongDictionary.GetByName(newSong.FolderName);
                    folder.List.Add(newSong);
                    folder.FireCount();
                    // The last inserted song's folder wins. With IsPlay, the song played is the
                    // last one in that folder, which is the last one added.
                    insertFolder = newSong.FolderName;
                    hasChange = true;
                }
            }
            // If nothing new was added, there is no refresh, no save and no playback, even when
            // IsPlay is set.
            if (!hasChange)
            {
                return;
            }
            FlushCurrentList();
            if (songMsg.IsPlay)
            {
                SelectFolder = SongDictionary.GetByName(insertFolder);
                CurrentPlayList = CurrentList;
                SelectSong = CurrentPlayList[CurrentPlayList.Count - 1];
                Play();
            }
            else if (SelectFolder == null)
            {
                SelectFolder = SongDictionary.GetByName(insertFolder);
            }
            SaveToXml();
        }
        /// <summary>
        /// Runs the add again once the read of PlayList.xml has finished.
        /// </summary>
        private async void AddAfterLoad(object sender, object msg)
        {
            await loading;
            AddToPlaylist(sender, msg);
        }
        /// <summary>
        /// 从分类中删除指定的歌曲
        /// </summary>
        /// <param name="song"></param>
        public void DeleteFromPlayList(SongInfo song)
        {
            // Songs with no folder, or a folder not in the dictionary, are ignored.
            if (song == null || song.FolderName == null || !SongDictionary.ContainsKey(song.FolderName))
            {
                return;
            }
            FolderModel folder = SongDictionary.GetByName(song.FolderName);
            folder.List.Remove(song);
            folder.FireCount();

            // The view is refreshed only when the viewed folder changed.
            if (song.FolderName == SelectFolder.Name)
            {
                FlushCurrentList();
            }
            SaveToXml();
        }
        /// <summary>
        /// 刷新当前分类显示
        /// </summary>
        private void FlushCurrentList()
        {
            FolderModel model = SelectFolder;
            // The folder and its list keep the same instances, so clearing and restoring the
            // selection forces the bindings to re-read them.
            SelectFolder = null;
            SelectFolder = model;
        }

        #region 创建、删除分类
        /// <summary>
        /// 验证是否能创建新的列表
        /// </summary>
        /// <param name="name"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool CanAddFolder(string name, ref string result)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                result = "名称不能为空";
                return false;
            }
            if (SongDictionary.ContainsKey(name))
            {
                result = "此名称已经存在";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 添加分类
        /// </summary>
        /// <param name="name"></param>
        public void AddFolder(string name = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                // The suffix is the folder count plus one. With 3 folders this gives "默认列表4",
                // or the next free number if that name is taken, e.g. after a folder was deleted.
                int number = SongDictionary.Count + 1;
                name = string.Format("{0}{1}", DEFAULT_LISTNAME, number);
                while (SongDictionary.ContainsKey(name))
                {
                    name = string.Format("{0}{1}", DEFAULT_LISTNAME, ++number);
                }
            }
            SongDictionary.Add(name, new List<SongInfo>());
            OnPropertyChanged("SongDictionary");
            SaveToXml();
        }
        /// <summary>
        /// 删除分类
        /// </summary>
        /// <param name="name"></param>
        public void DeleteFolder(string name = null)
        {
            // A null name means the selected folder.
            name = name ?? SelectFolder.Name;
            if (name == null || !SongDictionary.ContainsKey(name))
            {
                return;
            }
            SongDictionary.Remove(name);
            OnPropertyChanged("SongDictionary");
            if (SongDictionary.Count > 0)
            {
                // The selection moves to the first remaining folder.
                SelectFolder = SongDictionary[0];
            }
            SaveToXml();
        }
        #endregion
        #region 修改分类
        /// <summary>
        /// 移动歌曲到指定分类
        /// </summary>
        /// <param name="newName"></param>
        /// <param name="song"></param>
        public void MoveToFolder(string newName, SongInfo song)
        {
            if (song == null || newName == song.FolderName)
            {
                return;
            }
            // An existing entry is found by GUID and removed from its old folder. Otherwise, as for
            // a play list song whose folder was deleted, a copy is stored so the caller's object is
            // left unchanged.
            if (SongDictionary.IsExist(song))
            {
                song = SongDictionary.GetByGuid(song.GUID);
                FolderModel folder = SongDictionary.GetByName(song.FolderName);
                folder.List.Remove(song);
                folder.FireCount();
            }
            else
            {
                song = song.Copy();
                song.songType = SongType.PlayList;
            }
            // The target folder is created on demand.
            if (!SongDictionary.ContainsKey(newName))
            {
                SongDictionary.Add(newName, new List<SongInfo>());
            }
            song.FolderName = newName;
            FolderModel newFolder = SongDictionary.GetByName(song.FolderName);
            newFolder.List.Add(song);
            newFolder.FireCount();
            FlushCurrentList();
            SaveToXml();
        }
        #endregion
        #endregion
        #endregion
    }
}
