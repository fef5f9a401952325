/*
 * Drives the online random-music page: it loads the categories of an online section, caches each
 * section's category list, and fetches songs for the selected category on demand. Two categories
 * are tracked apart: CurrentMusicType is the one on screen and CurrentPlayMusicType the one whose
 * songs are playing, and Play moves playback to the screen category only when the chosen song is
 * in its list. Next, previous and play messages from the Messenger are answered here, and play,
 * pause, download and add-to-playlist requests go out as messages. Stepping past the last song
 * fetches a fresh batch and plays on. One shared instance comes from GetInstance.
 */
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Models.Message;
using ZalteTec.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteTec.ViewModels
{
    public class RandomMusicViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, built lazily by GetInstance; the constructor is private, so its message
        /// listeners are registered by that one instance.
        /// </summary>
        private static RandomMusicViewModel Instance;

        /// <summary>
        /// 缓存获取的音乐类型
        /// </summary>
        private Dictionary<OnlineType, RandMusicTypeModels> OnlineMusicTypeCache = new Dictionary<OnlineType, RandMusicTypeModels>();
        #region 属性

        /// <summary>
        /// 一级菜单
        /// </summary>
        public List<KeyValuePair<OnlineType, String>> BigTypes { get; private set; }
        /// <summary>
        /// Setting SelectBigType only raises change notification; loading that section's categories
        /// takes a separate GetRandomTypes call.
        /// </summary>
        private OnlineType _selectBigType;
      
        /// <summary>
        /// 选择一级菜单
        /// </summary>
        public OnlineType SelectBigType
        {
            get { return _selectBigType; }
            set
            {
                _selectBigType = value;
                OnPropertyChanged("SelectBigType");
            }
        }

        /// <summary>
        /// 随机音乐类型列表
        /// </summary>
        private RandMusicTypeModels _randMusicTypes = new RandMusicTypeModels();
        /// <summary>
        /// Every assignment raises both the binding notification and RandomTypesChanged with null
        /// sender and args, even when the same list is assigned again; FlushRandMusicTypes relies
        /// on this.
        /// </summary>
        public RandMusicTypeModels RandMusicTypes
        {
            get { return _randMusicTypes; }
            set
            {
                _randMusicTypes = value;
                OnPropertyChanged("RandMusicTypes");
                if (this.RandomTypesChanged != null)
                {
                    this.RandomTypesChanged(null, null);
                }
            }
        }

        private RandMusicType _currentMusicType;
        /// <summary>
        /// 当前的随机音乐类型
        /// </summary>
        public RandMusicType CurrentMusicType
        {
            get
            {
                return _currentMusicType;
            }
            set
            {
                // Null is ignored, so the previous category stays current and no fetch starts.
                if (value == null)
                    return;
                _currentMusicType = value;
                // The fetch starts before the notification; when the category already holds songs,
                // GetRandomMusic only renotifies CurrentMusicList, so going back to a category
                // reuses its list.
                GetRandomMusic();
                OnPropertyChanged("CurrentMusicType");
            }
        }

        /// <summary>
        /// Category whose songs are playing, which can differ from the one on screen while the user
        /// browses; PlayNext and PlayPrev adopt CurrentMusicType while this is still null, and Play
        /// switches it.
        /// </summary>
        private RandMusicType CurrentPlayMusicType;

        /// <summary>
        /// 当前的音乐列表
        /// </summary>
        public RandMusicModels CurrentMusicList
        {
            // Read-only view of the screen category's songs; with no setter, bindings see changes
            // only through the explicit CurrentMusicList notifications in GetRandomMusic.
            get
            {
                if (CurrentMusicType == null)
                    return null;
                return CurrentMusicType.randMusicModels;
            }
        }

        /// <summary>
        /// 当前选中歌曲
        /// </summary>
        private SongInfo _selectSong;
        public SongInfo SelectSong
        {
            get { return _selectSong; }
            set
            {
                _selectSong = value;
                // SongSelected runs before the notification and announces every non-null
                // selection, including those made by PlayNext and PlayPrev.
                SongSelected();
                OnPropertyChanged("SelectSong");
            }
        }

        private bool _isShowList;
        public bool IsShowList
        {
            get { return _isShowList; }
            set { _isShowList = value; OnPropertyChanged("IsShowList"); }
        }

        #endregion

        #region 事件

        public event EventHandler MusicListSourceChanged;

        public event EventHandler RandomTypesChanged;

        #endregion

        #region 命令


        public System.Windows.Input.ICommand DownloadCmd { get; set; }

        #endregion

        #region 构造

        private RandomMusicViewModel()
        {
            // Ignored unless the player reports an online song; the new song starts only when
            // PlayNext moved to one and the player was playing, so a paused player just moves the
            // selection.
            Messenger.AddListener(this, "PlayNextMsg", (o, msg) =>
                {
                    PlayNextMsg temp = msg as PlayNextMsg;
                    if (temp.CurrentPlayType != SongType.Online) return;
                    if (this.PlayNext() && temp.CurrentStatus == PlayStatus.Playing)
                        this.Play();
                });

            // The previous-song message carries a PlayNextMsg payload too; the same online and
            // playing checks decide whether the new selection is started.
            Messenger.AddListener(this, "PlayPrevMsg", (o, msg) =>
                {
                    PlayNextMsg temp = msg as PlayNextMsg;
                    if (temp.CurrentPlayType != SongType.Online)
                        return;
                    if (this.PlayPrev() && temp.CurrentStatus == PlayStatus.Playing)
                        this.Play();
                });

            // When a non-online song starts elsewhere, the playing category loses its playing
            // flag; online songs are left for Play to mark.
            Messenger.AddListener(this, "PlaySongMsg", (o, e) =>
                {
                    SelectSongMsg selectSongInfo = e as SelectSongMsg;
                    if (selectSongInfo == null || selectSongInfo.selectSong == null) return;
                    if (selectSongInfo.selectSong.songType != SongType.Online)
                    {
                        if (CurrentPlayMusicType != null)
                        {
                            CurrentPlayMusicType.IsPlaying = false;
                        }
                    }
                });
            // The command parameter is the song, forwarded as a DownloadSong message.
            DownloadCmd = new DelegateCommand<SongInfo>((song) =>
            {
                DownloadSong(song);
            });
        }

        public static RandomMusicViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new RandomMusicViewModel();
            }
            return Instance;
        }

        #endregion

        #region 逻辑

        /// <summary>
        /// Runs once: the first call requests the DianTai section's categories and sets IsLoaded
        /// right after sending, not when data arrives; later calls do nothing.
        /// </summary>
        public void Load()
        {
            if (IsLoaded) return;
            GetRandomTypes(OnlineType.DianTai);
            IsLoaded = true;
        }

        /// <summary>
        /// Announces the selection with a null list; starting playback is a separate Play call.
        /// </summary>
        private void SongSelected()
        {
            if (SelectSong == null) return;
            Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(SelectSong, null));
        }

        /// <summary>
        /// 获取随机音乐类型
        /// </summary>
        public void GetRandomTypes(OnlineType type)
        {
            // A cached section is republished at once with its first category selected, so no
            // request is made.
            if (GetTypesFromCache(type)) return;
            ProtocolRandomMusicTypes protocol = new ProtocolRandomMusicTypes();
            // Runs when the reply arrives: parses it into a new list, publishes it, selects the
            // first category (which starts that category's song fetch), then caches the list.
            protocol.DataHanlder = (x) =>
            {
                RandMusicTypeModels temp = new RandMusicTypeModels();
                temp.LoadType(x.Data.ToString());
                RandMusicTypes = temp;
                if (RandMusicTypes.Count > 0)
                {
                    CurrentMusicType = RandMusicTypes.First();//默认第一个
                }
                // Remove before Add keeps Dictionary.Add from throwing when the same section is
                // already cached.
                if (OnlineMusicTypeCache.ContainsKey(type))
                {
                    OnlineMusicTypeCache.Remove(type);
                }
                OnlineMusicTypeCache.Add(type, RandMusicTypes);
            };
            protocol.GetTypes(type);
        }

        /// <summary>
        /// 获取随机音乐
        /// </summary>
        /// <param name="isRefresh"></param>
        public void GetRandomMusic(Boolean isRefresh = false, Boolean isAutoPlay = false)
        {
            // No category selected, so nothing to fetch.
            if (CurrentMusicType == null) return;
            //如果已经请求过,则不在重复请求
            if (!isRefresh && CurrentMusicType.randMusicModels != null && CurrentMusicType.randMusicModels.Count > 0)
            {
                OnPropertyChanged("CurrentMusicList");
                return;
            }
            ProtocolRandomMusic protocol = new ProtocolRandomMusic();
            // An end-of-list refill is for the playing category, whatever is on screen.
            RandMusicType type = isAutoPlay ? CurrentPlayMusicType : CurrentMusicType;
            protocol.DataHanlder = (x) =>
            {
                // The songs go to the category that asked for them. If the user has switched
                // category meanwhile, the list on screen is left alone, and so is playback unless
                // this is an end-of-list refill.
                RandMusicTypeModels.LoadMusic(type, x.Data.ToString());
                if (type == CurrentMusicType)
                {
                    OnPropertyChanged("CurrentMusicList");
                    if (this.MusicListSourceChanged != null)
                    {
                        this.MusicListSourceChanged(null, null);
                    }
                }
                else if (!isAutoPlay)
                {
                    return;
                }

                // Playback goes on with the new batch when the screen category is marked playing
                // or this is a refill: clearing SelectSong makes PlayNext take index 0 of the
                // playing category's list.
                if (CurrentMusicType.IsPlaying || isAutoPlay)
                {
                    SelectSong = null;
                    PlayNext();
                    this.Play();
                }

            };
            // Requests songs for the chosen category, which on a refill is the playing one rather
            // than the one on screen.
            protocol.GetSongs(type);
        }

        /// <summary>
        /// Returns true only for a cached section, after republishing it and reselecting its first
        /// category; false sends the caller to the network.
        /// </summary>
        private Boolean GetTypesFromCache(OnlineType type)
        {
            if (OnlineMusicTypeCache.ContainsKey(type))
            {
                RandMusicTypes = OnlineMusicTypeCache[type];
                if (RandMusicTypes.Count > 0)
                {
                    CurrentMusicType = RandMusicTypes.First();//默认第一个
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 播放下一最音乐
        /// </summary>
        private Boolean PlayNext()
        {
            // With nothing played yet, the screen category becomes the playing one.
            if (CurrentPlayMusicType == null)
            {
                CurrentPlayMusicType = CurrentMusicType;
            }
            if (CurrentPlayMusicType == null || CurrentPlayMusicType.randMusicModels == null || CurrentPlayMusicType.randMusicModels.Count < 1) return false;
            // With no selection, next starts at the first song.
            if (SelectSong == null)
            {
                SelectSong = CurrentPlayMusicType.randMusicModels[0];
                return true;
            }
            // IndexOf gives -1 when the selected song is not in the playing list, such as a song
            // picked from another category; then no branch moves and false is returned.
            int index = CurrentPlayMusicType.randMusicModels.IndexOf(SelectSong);
            if (index > -1 && CurrentPlayMusicType.randMusicModels.Count > index + 1)
            {
                SelectSong = CurrentPlayMusicType.randMusicModels[index + 1];
                return true;
            }
            // At the last song (index 9 of 10) the selection is cleared and a fresh batch is
            // requested as a refill; returning false keeps the caller from playing, since the
            // reply handler selects and plays the first new song.
            if (index == CurrentPlayMusicType.randMusicModels.Count - 1)
            {
                SelectSong = null;
                GetRandomMusic(true, true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 播放上一首音乐
        /// </summary>
        private Boolean PlayPrev()
        {
            if (CurrentPlayMusicType == null)
            {
                CurrentPlayMusicType = CurrentMusicType;
            }
            if (CurrentPlayMusicType == null || CurrentPlayMusicType.randMusicModels == null || CurrentPlayMusicType.randMusicModels.Count < 1) return false;
            if (SelectSong == null)
            {
                // With no selection, previous starts at the last song.
                SelectSong = CurrentPlayMusicType.randMusicModels[CurrentPlayMusicType.randMusicModels.Count - 1];
                return true;
            }
            int index = CurrentPlayMusicType.randMusicModels.IndexOf(SelectSong);
            // At index 0, or when the song is not found (-1), there is no previous song and,
            // unlike next, no refill is requested.
            if (index > 0)
            {
                SelectSong = CurrentPlayMusicType.randMusicModels[index - 1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            // Nothing selected, nothing to play.
            if (SelectSong == null) return;

            //置空之前正在播放的类目的播放标记
            // Only a song of the list on screen moves playback to that category; next, previous
            // and refills play on in the playing one.
            if (this.CurrentMusicType != this.CurrentPlayMusicType && this.CurrentMusicList != null && this.CurrentMusicList.Contains(SelectSong))
            {
                if (this.CurrentPlayMusicType != null)
                    this.CurrentPlayMusicType.IsPlaying = false;
                this.CurrentPlayMusicType = this.CurrentMusicType;

            }
            // Marks the playing category and sends the song together with that category's whole
            // list.
            CurrentPlayMusicType.IsPlaying = true;
            Messenger.Send(this, "PlaySongMsg", new SelectSongMsg(SelectSong, CurrentPlayMusicType.randMusicModels));
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            // Pause is sent without a payload.
            Messenger.Send(this, "PauseSong", null);
        }

        /// <summary>
        /// 下载歌曲
        /// </summary>
        /// <param name="song"></param>
        private void DownloadSong(SongInfo song)
        {
            Messenger.Send(this, "DownloadSong", song);
        }

        /// <summary>
        /// 添加到播放列表
        /// </summary>
        /// <param name="songs"></param>
        public void AddToPlayList(List<SongInfo> songs)
        {
            // A null or empty list sends nothing.
            if (songs == null || songs.Count < 1) return;
            AddToPlaylistMsg msg = new AddToPlaylistMsg()
            {
                songs = songs
            };
            Messenger.Send(this, "AddToPlayList", msg);
        }

        #endregion

        /// <summary>
        /// 刷新左边
        /// </summary>
        public void FlushRandMusicTypes()
        {
            // Setting null and then the same list back makes bindings rebuild the category list,
            // raising RandomTypesChanged twice; the current category is renotified afterwards so
            // the view selects it again.
            var shadow = this.RandMusicTypes;
            this.RandMusicTypes = null;
            this.RandMusicTypes = shadow;
            OnPropertyChanged("CurrentMusicType");
        }
    }
}
