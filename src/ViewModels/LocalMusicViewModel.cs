/*
 * Keeps one shared list of songs found in the device's music library, cached as XML in the app's
 * local folder, and derives distinct artist and album names plus per-artist and per-album song
 * lists from it. A second list holds songs from files the user picked, with their StorageFile
 * handles kept in _fileList so they can be played directly. ViewType chooses which of these four
 * lists Play and next/previous navigation work on. Playback actions go out as Messenger messages,
 * and Init subscribes to next/previous messages that move the selection. Callers get the object
 * from GetInstance and await Load before reading the lists.
 */
using ZalteTec.Common;
using ZalteTec.Common.Converter;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Models.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace ZalteTec.ViewModels
{
    /// <summary>
    /// The constructor is private, so the only instance is the one GetInstance creates, and the
    /// listeners in Init are registered by that single construction.
    /// </summary>
    public class LocalMusicViewModel : ViewModelBase
    {
        private static LocalMusicViewModel Instance = null;
        /// <summary>
        /// The same extension list filters both the library scan and the file pickers, so scanning
        /// and picking accept the same formats.
        /// </summary>
        private List<string> MusicExtension;
        /// <summary>
        /// File name in the app's local folder that holds the serialized AllPlayList between runs.
        /// </summary>
        private static readonly string LOCAL_FILE = "LocalMusic.xml";

        private LocalMusicViewModel()
        {
            MusicExtension = new List<string>();
            MusicExtension.Add(".mp3");
            MusicExtension.Add(".wmv");
            MusicExtension.Add(".wma");

            _allPlaylist = new List<SongInfo>();
            // Starting in the "All" view makes GetCurrentList return AllPlayList until another
            // view is chosen.
            _viewType = "All";

            Init();
        }

        public List<SongInfo> AllPlayList
        {
            get { return _allPlaylist; }
            // ArtistView and AlbumView are computed from this list on each read, so OnListChanged
            // raises notifications for them as well as for AllPlayList.
            set
            {
                _allPlaylist = value;
                OnListChanged();
            }
        }

        public SongInfo SelectSong
        {
            get { return _selectSong; }
            set
            {
                // SongSelected sends SelectSongMsg before the property notification; PlayNext,
                // PlayPrev and PickFiles all move the selection through this setter, so each of
                // them also sends that message.
                _selectSong = value;
                SongSelected();
                OnPropertyChanged("SelectSong");
            }
        }

        public List<string> ArtistView
        {
            get
            {
                if (AllPlayList == null)
                {
                    return null;
                }
                // Distinct keeps the first-seen order, so singers A, B, A yield the list [A, B].
                return AllPlayList.Select((x) => x.singer).Distinct().ToList<string>();
            }
        }

        public string SelectArtist
        {
            get { return _selectArtist; }
            set
            {
                // A null value is stored and notified but leaves the previous ListByArtist in
                // place; Delete reassigns the current value to rerun the filter.
                _selectArtist = value;
                OnPropertyChanged("SelectArtist");
                if (AllPlayList == null || value == null)
                {
                    return;
                }
                // The match is exact string equality, so scanned songs with no singer match the
                // placeholder assigned in ScanMusicLibAsync.
                ListByArtist = AllPlayList.Where((x) => x.singer == SelectArtist).ToList();
            }
        }

        public List<string> AlbumView
        {
            get
            {
                if (AllPlayList == null)
                {
                    return null;
                }
                return AllPlayList.Select((x) => x.album).Distinct().ToList<string>();
            }
        }

        public string SelectAlbum
        {
            get { return _selectAlbum; }
            set
            {
                // Same pattern as SelectArtist: null keeps the old ListByAlbum, any other value
                // rebuilds it by exact album match.
                _selectAlbum = value;
                OnPropertyChanged("SelectAlbum");
                if (AllPlayList == null || value == null)
                {
                    return;
                }
                ListByAlbum = AllPlayList.Where((x) => x.album == SelectAlbum).ToList();
            }
        }

        /// <summary>
        /// GetCurrentList reads "All", "Album", "Artist" and "File"; any other value falls back to
        /// AllPlayList.
        /// </summary>
        public string ViewType
        {
            get { return _viewType; }
            set
            {
                _viewType = value;
                OnPropertyChanged("ViewType");
            }
        }

        public List<SongInfo> ListByAlbum
        {
            get
            {
                return _listByAlbum;
            }
            private set
            {
                _listByAlbum = value;
                OnPropertyChanged("ListByAlbum");
            }
        }

        public List<SongInfo> ListByArtist
        {
            get
            {
                return _listByArtist;
            }
            private set
            {
                _listByArtist = value;
                OnPropertyChanged("ListByArtist");
            }
        }

        public List<SongInfo> FileSongList
        {
            get
            {
                return _fileSongList;
            }
            private set
            {
                _fileSongList = value;
                OnPropertyChanged("FileSongList");
            }
        }

        private List<SongInfo> _allPlaylist;
        private SongInfo _selectSong;
        private string _selectArtist;
        private string _selectAlbum;
        private string _viewType;
        private List<SongInfo> _listByAlbum;
        private List<SongInfo> _listByArtist;
        /// <summary>
        /// Handles for picked files, matched to SongInfo entries by path in Play and Delete; null
        /// until PickFiles first runs.
        /// </summary>
        private List<StorageFile> _fileList;
        private List<SongInfo> _fileSongList;

        public static LocalMusicViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new LocalMusicViewModel();
            }
            return Instance;
        }

        private void Init()
        {
            // Messages for other song types are ignored; after moving the selection the song is
            // played only if the player was playing, so a paused player stays paused on the new
            // song.
            Messenger.AddListener(this, "PlayNextMsg", (o, msg) =>
            {
                PlayNextMsg updateMsg = msg as PlayNextMsg;
                if (updateMsg.CurrentPlayType != SongType.Local && updateMsg.CurrentPlayType != SongType.PickFile)
                {
                    return;
                }
                // PlayNext returns false at the end of the list or when the selection is not in
                // it, so nothing changes and nothing is played.
                if (this.PlayNext() && updateMsg.CurrentStatus == PlayStatus.Playing)
                {
                    this.Play();
                }
            });
            Messenger.AddListener(this, "PlayPrevMsg", (o, msg) =>
            {
                PlayNextMsg updateMsg = msg as PlayNextMsg;
                if (updateMsg.CurrentPlayType != SongType.Local && updateMsg.CurrentPlayType != SongType.PickFile)
                {
                    return;
                }
                if ( this.PlayPrev() && updateMsg.CurrentStatus == PlayStatus.Playing)
                {
                    this.Play();
                }
            });
        }

        public async Task Load()
        {
            // IsLoaded is set only after LoadXmlAsync completes, so calls made while a load is
            // still running also load.
            if (IsLoaded)
            {
                return;
            }

            await LoadXmlAsync();
            IsLoaded = true;
        }

        public bool IsShowList;

        private void SongSelected()
        {
            if (SelectSong == null)
            {
                return;
            }
            Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(SelectSong, null));
        }

        public async Task RefreshAsync()
        {
            // The scan replaces AllPlayList before the save, so the cache is overwritten with the
            // new result.
            await ScanMusicLibAsync();
            await SaveToXmlAsync();
        }

        private async Task ScanMusicLibAsync()
        {
            StorageFolder folder = KnownFolders.MusicLibrary;
            // Only files with the listed extensions are returned, ordered by search rank, and
            // AllPlayList keeps that order.
            QueryOptions options = new QueryOptions(CommonFileQuery.OrderBySearchRank, MusicExtension);
            StorageFileQueryResult tempFileList = folder.CreateFileQueryWithOptions(options);
            var files = await tempFileList.GetFilesAsync();

            List<SongInfo> temp = new List<SongInfo>();
            if (files != null)
            {
                foreach (StorageFile file in files)
                {
                    // Files are converted one at a time; a blank album or singer gets a fixed
                    // placeholder, so such songs share one entry in AlbumView and ArtistView.
                    var x = await SongConverter.FromFile(file, false);
                    if (string.IsNullOrWhiteSpace(x.album))
                    {
                        x.album = "未知";
                    }
                    if (string.IsNullOrWhiteSpace(x.singer))
                    {
                        x.singer = "未知";
                    }
                    temp.Add(x);
                }
            }
            // Assigning through the property raises notifications for AllPlayList, ArtistView and
            // AlbumView together.
            AllPlayList = temp;

        }

        private bool PlayNext()
        {
            var tempList = GetCurrentList();
            if (tempList == null || tempList.Count < 1)
            {
                return false;
            }

            // With no selection, "next" starts at the first song. Example: in a three-song list,
            // index 1 moves to 2 and returns true; index 2 returns false.
            if (SelectSong == null)
            {
                SelectSong = tempList[0];
                return true;
            }
            var index = tempList.IndexOf(SelectSong);
            if (index > -1 && tempList.Count > index + 1)
            {
                SelectSong = tempList[index + 1];
                return true;
            }
            return false;
        }

        private bool PlayPrev()
        {
            var tempList = GetCurrentList();
            if (tempList == null || tempList.Count < 1)
            {
                return false;
            }
            // Mirror of PlayNext: with no selection it starts at the last song; index 0, or a song
            // missing from the list (index -1), returns false.
            if (SelectSong == null)
            {
                SelectSong = tempList[tempList.Count - 1];
                return true;
            }
            var index = tempList.IndexOf(SelectSong);
            if (index > 0)
            {
                SelectSong = tempList[index - 1];
                return true;
            }
            return false;
        }

        public void Play()
        {
            if (SelectSong == null)
            {
                return;
            }

            // Picked files are played through their StorageFile handle; other songs are sent
            // together with the current list.
            if (SelectSong.songType == SongType.PickFile)
            {
                // FirstOrDefault gives null when no handle has that path, and the null is sent in
                // the message.
                var file = _fileList.FirstOrDefault((x) => x.Path == SelectSong.LocalPath);
                Messenger.Send(this, "PlayFile", new PlayFileMsg(SelectSong, file));
            }
            else
            {
                Messenger.Send(this, "PlaySongMsg", new SelectSongMsg(SelectSong, GetCurrentList()));
            }
        }

        public void Pause()
        {
            Messenger.Send(this, "PauseSong", null);
        }

        public void AddToPlayList(List<SongInfo> songs)
        {
            // A null or empty list sends no message.
            if (songs == null || songs.Count < 1)
            {
                return;
            }
            AddToPlaylistMsg msg = new AddToPlaylistMsg()
            {
                songs = songs,
            };
            Messenger.Send(this, "AddToPlayList", msg);
        }

        public void Delete(SongInfo song)
        {
            if (song.songType != SongType.PickFile)
            {
                // The list is changed in place, so it is reassigned through null to raise
                // OnListChanged again with the same instance.
                AllPlayList.Remove(song);
                var temp = AllPlayList;
                AllPlayList = null;
                AllPlayList = temp;
                OnListChanged();
                // Reassigning the current album and artist reruns their setters, rebuilding
                // ListByAlbum and ListByArtist without the removed song.
                SelectAlbum = SelectAlbum;
                SelectArtist = SelectArtist;
                // Not awaited, so Delete returns before the cache write finishes.
                SaveToXmlAsync();

            }
            else
            {
                // Picked-file songs are removed from FileSongList and their handle from _fileList;
                // the XML cache is not touched.
                FileSongList.Remove(song);
                var fileItem = _fileList.FirstOrDefault((x) => x.Path == song.LocalPath);
                if (fileItem != null && _fileList.Contains(fileItem))
                {
                    _fileList.Remove(fileItem);
                }
                var tempFSList = FileSongList;
                FileSongList = null;
                FileSongList = tempFSList;                
            }


        }

        public List<SongInfo> GetCurrentList()
        {
            // ListByAlbum and ListByArtist stay null until an album or artist is chosen, and
            // PlayNext and PlayPrev treat a null list as empty.
            switch (ViewType)
            {
                case "All":
                    return AllPlayList;
                case "Album":
                    return ListByAlbum;
                case "Artist":
                    return ListByArtist;
                case "File":
                    return FileSongList;
                default:
                    return AllPlayList;
            }
        }

        private void OnListChanged()
        {
            OnPropertyChanged("AllPlayList");
            OnPropertyChanged("ArtistView");
            OnPropertyChanged("AlbumView");
        }

        private async Task LoadXmlAsync()
        {
            StorageFolder folder = ApplicationData.Current.LocalFolder;
            // A null result from XmlHelper, such as on a first run with no cache, leads to a full
            // scan and save.
            AllPlayList = await XmlHelper.LoadXmlAsync<List<SongInfo>>(folder, LOCAL_FILE);
            if (AllPlayList == null)
            {
                await RefreshAsync();
            }
        }

        private async Task SaveToXmlAsync()
        {
            await XmlHelper.WriteXmlAsync(AllPlayList, LOCAL_FILE);
        }

        public async Task PlayAFile(StorageFile file = null)
        {
            // Without an argument the user is asked to pick a file; the song is marked PickFile
            // and played, but is not added to FileSongList or _fileList.
            if (file == null)
            {
                file = await FileHelper.SelectAFile(MusicExtension);
            }
            if (file != null)
            {
                var song = await SongConverter.FromFile(file, false);
                song.songType = SongType.PickFile;
                Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(song, null));
                Messenger.Send(this, "PlayFile", new PlayFileMsg(song, file));
            }
        }

        public async Task<bool?> PickFiles(IReadOnlyList<IStorageItem> files = null)
        {
            if (files == null)
            {
                files = await FileHelper.SelectFiles(MusicExtension);
            }
            // Returns null when nothing was chosen, otherwise whether any song could be built.
            if (files == null || files.Count < 1)
            {
                return null;
            }

            // The first picked item's path is kept so that song, rather than the first song of the
            // merged list, gets selected and played.
            var playPath = files[0].Path;
            var tempFileList = _fileList != null ? _fileList : new List<StorageFile>();

            files.ForEach((x) =>
        {
            // Merging is by path, so picking a file again adds no duplicate. Example: existing a,
            // b plus picked b, c gives a, b, c.
            if (!tempFileList.Any((y) => y.Path == x.Path))
            {
                tempFileList.Add((x as StorageFile));
            }
        });

            _fileList = tempFileList;

            List<SongInfo> temp = new List<SongInfo>();
            // Every file in the merged list is converted again, not only the new ones, and
            // FileSongList is rebuilt from scratch.
            foreach (var file in tempFileList)
            {
                var x = await SongConverter.FromFile(file, false);
                if (x != null)
                {
                    if (string.IsNullOrWhiteSpace(x.album))
                    {
                        x.album = "未知";
                    }
                    if (string.IsNullOrWhiteSpace(x.singer))
                    {
                        x.singer = "未知";
                    }
                    temp.Add(x);
                    // Setting the type after Add still marks the stored entry, since the list
                    // holds the same object.
                    x.songType = SongType.PickFile;
                }
            }
            FileSongList = temp;

            if (FileSongList.Count > 0)
            {
                // Setting SelectSong sends SelectSongMsg, then Play sends PlayFile; if no song has
                // that path, SelectSong becomes null and Play returns without sending.
                SelectSong = FileSongList.FirstOrDefault((x) => x.LocalPath == playPath);
                Play();
            }
            return FileSongList.Count > 0;
        }

    }


}
