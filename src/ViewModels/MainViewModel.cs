/*
 * Runs music playback as one shared view model. It listens for named messages (select, play,
 * pause, MV start, login, play file) and turns them into calls on the player from PlayerManager,
 * while keeping the selected song, its lyrics and the current play list as bindable properties.
 * Every status change goes through ChangePlayStatus, which writes the status onto the selected
 * song and raises PlayStatusChanged. Player events and the system media buttons lead back into the
 * same Play/Pause/Stop/Prev/Next methods. Moving to another track is only requested here, by
 * sending PlayNextMsg or PlayPrevMsg.
 */
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Models.Message;
using ZalteTec.Player;
using ZalteTec.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Popups;

namespace ZalteTec.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        #region 单例实例
        static MainViewModel Instance;
        /// <summary>
        /// Creates the instance on the first call and returns it afterwards. Because the
        /// constructor is private, every caller shares one instance, and its message listeners and
        /// player handlers are registered once.
        /// </summary>
        public static MainViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new MainViewModel();
            }
            return Instance;
        }
        #endregion

        #region 属性
        PlayerBase Player;
        public event EventHandler PlayStatusChanged;
        List<string> MusicExtension = new List<string>() { ".mp3", ".wmv", ".wma" };

        SongInfo _selectSong;
        public SongInfo SelectSong
        {
            get { return _selectSong; }
            set
            {
                _selectSong = value;
                OnPropertyChanged("SelectSong");
            }
        }

        List<LyricLine> musicLyricSource = null;
        /// <summary>
        /// Whenever the list is replaced, the setter also sends a LyricsChanged message carrying
        /// the new list, including when the new value is null.
        /// </summary>
        public List<LyricLine> MusicLyricSource
        {
            get
            {
                return musicLyricSource;
            }
            set
            {
                musicLyricSource = value;
                OnPropertyChanged("MusicLyricSource");
                Messenger.Send(this, "LyricsChanged", value);
            }
        }

        /// <summary>
        /// Compared by name in PlayDefaultList to choose which kind of list starts playing when
        /// nothing is selected yet.
        /// </summary>
        public string CurrentView = "";
        public string CurrentTabID { get; set; }
        /// <summary>
        /// Set to the selected song's type once a new source starts playing. Prev reads it: with
        /// Online there is no previous track, so Prev stops instead.
        /// </summary>
        public SongType CurrentPlayType = SongType.Online;
        List<SongInfo> _currentPlayList = null;
        public List<SongInfo> CurrentPlayList
        {
            get
            {
                return _currentPlayList;
            }
            set
            {
                _currentPlayList = value;
                OnPropertyChanged("CurrentPlayList");
            }
        }

        bool _isLogined = false;
        public bool IsLogined
        {
            get
            {
                return _isLogined;
            }
            set
            {
                _isLogined = value;
                OnPropertyChanged("IsLogined");
            }
        }
        #endregion

        #region 构造函数
        private MainViewModel()
        {
            // When the session reports ForbiddenUse, a dialog is shown and the application exits.
            GetSession();

            #region 添加消息接收事件
            // Only selects the song, stops the player and loads its lyrics. Playback starts only
            // on a later PlaySongMsg.
            Messenger.AddListener(this, "SelectSongMsg", (o, e) =>
            {
                SelectSongMsg selectMsg = e as SelectSongMsg;
                if (selectMsg == null)
                {
                    return;
                }
                // The old song must be reset before SelectSong is reassigned. ChangePlayStatus
                // writes to whatever SelectSong holds at that moment, so doing this later would
                // mark the new song instead.
                if (SelectSong != null)
                {
                    ChangePlayStatus(PlayStatus.Normal);
                }
                SelectSong = selectMsg.selectSong;

                Stop();
                LoadLyricAsync();
            });

            Messenger.AddListener(this, "PlaySongMsg", async (o, e) =>
            {
                var msg = e as SelectSongMsg;
                // The list is compared by reference and replaced only when the message carries a
                // different, non-null list. A null payload still plays the selected song with the
                // list unchanged.
                if (msg != null && msg.CurrentList != null && msg.CurrentList != CurrentPlayList)
                {
                    CurrentPlayList = msg.CurrentList;
                }
                await PlaySelectSongAsync();
            });

            //暂停歌曲播放
            Messenger.AddListener(this, "PauseSong", async (o, e) =>
             {
                 Pause();
             });

            //开始MV视频播放
            Messenger.AddListener(this, "StartMV", (o, e) =>
              {
                  Pause();
              });

            //是否登陆成功
            Messenger.AddListener(this, "LoginMsg", (o, e) =>
                {
                    // Convert.ToBoolean turns a null payload into false.
                    IsLogined = Convert.ToBoolean(e);
                });

            //播放本地文件
            Messenger.AddListener(this, "PlayFile", async (o, e) =>
              {
                  await PlayFile(e as PlayFileMsg);
              });
            #endregion

            #region 添加媒体播放器事件
            Player = PlayerManager.GetMusicPlayer();
            // Removing each handler before adding it keeps a handler from being attached twice to
            // the shared player.
            Player.PlayEventChanged -= Player_PlayEventChanged;
            Player.PlayEventChanged += Player_PlayEventChanged;

            Player.PlayError -= Player_PlayError;
            Player.PlayError += Player_PlayError;
            #endregion

            InitMediaControl();
        }
        #endregion

        #region 方法

        /// <summary>
        /// 获取Key
        /// </summary>
        void GetSession()
        {
            var protocol = new ProtocolSession();
            protocol.ForbiddenUse += async (o, e) =>
              {
                  var msg = await new MessageDialog("该版本不可用").ShowAsync();
                  Windows.UI.Xaml.Application.Current.Exit();
              };
            protocol.GetSession();
        }

        /// <summary>
        /// 获取歌曲图片
        /// </summary>
        void GetSongPic(SongInfo song)
        {
            var client = new ProtocolQueryPicture();
            client.Query(song);
        }

        /// <summary>
        /// 从网络中获取歌词
        /// </summary>
        void GetWebLyric(SongInfo song)
        {
            var client = new ProtocolLyric();
            // The callback can arrive after the user has picked another song. The reference check
            // drops lyrics for any song that is no longer selected.
            client.DataHanlder = async x =>
            {
                //判断歌词是否对应当前播放的歌曲
                if (song == SelectSong)
                {
                    string lyricContent;
                    MusicLyricSource = client.ParseLyric(x.Data.ToString(), out lyricContent);
                    //保存歌词到本地
                    if (MusicLyricSource != null && MusicLyricSource.Count > 0)
                    {
                        // Only local songs get their downloaded lyrics saved, using the song's
                        // local path.
                        if (song.songType == SongType.Local)
                        {
                            await ProtocolLyric.SaveLyric(lyricContent, song.LocalPath);
                        }
                    }
                }
            };

            client.GetLyric(song.songType == SongType.Local, song.title, song);
        }

        /// <summary>
        /// 搜索歌曲
        /// </summary>
        public void Search(string keyword)
        {
            Messenger.Send(this, "SearchMusic", keyword);
        }

        /// <summary>
        /// 异步获取歌词
        /// </summary>
        async void LoadLyricAsync()
        {
            //获取当前文件，查找该文件是否存在于本地歌词列表中
            if (SelectSong != null)
            {
                if (!string.IsNullOrEmpty(SelectSong.LocalPath))
                {
                    // Swaps the text after the last dot for .lrc. For example, Music\a.b.mp3
                    // becomes Music\a.b.lrc.
                    string lyricFilePath = SelectSong.LocalPath.Substring(0,SelectSong.LocalPath.LastIndexOf("."))+ ".lrc";
                    bool isExist = await FileHelper.IsExistFile(lyricFilePath);
                    //文件存在，读取文件
                    if (isExist)
                    {
                        MusicLyricSource = await new LrcParser().ParseLyric(lyricFilePath);
                        return;
                    }
                }

                // Reached when the song has no local path or no .lrc file sits next to it.
                GetWebLyric(SelectSong);
            }
        }

        /// <summary>
        /// 请加载本地文件
        /// </summary>
        /// <param name="song"></param>
        /// <returns>返回加载是否成功</returns>
        async Task<bool> PlayLocalSongAsync(SongInfo song)
        {
            if (song == null)
            {
                return false;
            }
            // The load result also updates song.IsExist, so the list can show whether the file was
            // found.
            bool result = await Player.SetLocalPath(song.LocalPath);
            if (!result)
            {
                song.IsExist = false;
                return false;
            }
            song.IsExist = true;
            return true;
        }

        /// <summary>
        /// 加载网络歌曲
        /// </summary>
        void PlayWebSong(SongInfo song)
        {
            if (song == null)
            {
                return;
            }

            // Rewinds to 0 before switching source, then asks for the cover picture and sends a
            // CacheSong message for the song.
            Player.SetPosition(0);
            Player.SetSource(song.href3);
            GetSongPic(song);

            Messenger.Send(this, "CacheSong", song);
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        async Task<bool> PlaySelectSongAsync()
        {
            if (SelectSong == null)
            {
                return false;
            }
            //点击继续
            if (SelectSong.PlayStatus == PlayStatus.Pause)
            {
                Messenger.Send(this, "StartMusic");
                Player.Play();
                ChangePlayStatus(PlayStatus.Playing);
                return true;
            }

            if (SelectSong.IsLocal)
            {
                // When the local file cannot be loaded, the player is stopped and the song goes
                // back to Normal, so nothing appears to be playing.
                if (!(await PlayLocalSongAsync(SelectSong)))
                {
                    Stop();
                    return false;
                }
            }
            else
            {
                PlayWebSong(SelectSong);
            }

            Messenger.Send(this, "StartMusic");
            Player.Play();
            CurrentPlayType = SelectSong.songType;
            ChangePlayStatus(PlayStatus.Playing);
            return true;
        }

        /// <summary>
        /// 异常播放
        /// </summary>
        public async Task PlayAsync()
        {
            if (SelectSong == null)
            {
                // With nothing selected, this sends a request for a song from the list that
                // matches the current view. If SelectSong is still null afterwards,
                // PlaySelectSongAsync returns false.
                PlayDefaultList();
            }

            await PlaySelectSongAsync();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            if (SelectSong == null)
            {
                return;
            }
            Player.Pause();
            ChangePlayStatus(PlayStatus.Pause);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // The player is stopped even with no song selected. Only the status change needs a
            // song, because ChangePlayStatus uses SelectSong directly.
            Player.Stop();
            if (SelectSong == null)
            {
                return;
            }
            ChangePlayStatus(PlayStatus.Normal);
        }

        /// <summary>
        /// 播放上一首
        /// </summary>
        public void Prev()
        {
            if (SelectSong == null || CurrentPlayType == SongType.Online)
            {
                Stop();
                return;
            }
            PlayStatus currentStatus = SelectSong.PlayStatus;
            // The current status travels with the request so the receiver knows whether the track
            // was playing or paused when the move was asked for.
            Messenger.Send(this, "PlayPrevMsg", new PlayNextMsg { CurrentPlayType = CurrentPlayType, CurrentStatus = currentStatus });
        }

        /// <summary>
        /// 播放下一首
        /// </summary>
        public void Next()
        {
            // Unlike Prev, Next also sends a request for Online songs. Stop is used only when no
            // song is selected.
            if (SelectSong == null)
            {
                Stop();
                return;
            }
            PlayStatus currentStatus = SelectSong.PlayStatus;
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = CurrentPlayType, CurrentStatus = currentStatus });
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        public void SetVolume(double value)
        {
            Player.SetVolume(value);
        }

        /// <summary>
        /// 改变播放状态
        /// </summary>
        /// <param name="status">暂停 或者播放 或者 停止</param>
        void ChangePlayStatus(PlayStatus status)
        {
            SelectSong.PlayStatus = status;
            if (PlayStatusChanged != null)
            {
                PlayStatusChanged(status, null);
            }
        }

        /// <summary>
        /// 如果还没有播放过，则获取默认的播放显示
        /// </summary>
        void PlayDefaultList()
        {
            PlayNextMsg msg = new PlayNextMsg();
            // Maps a view name to a list type. An unrecognised or empty view falls back to Online;
            // for example, "MyFavorite" gives Favorite.
            switch (CurrentView)
            {
                case "LocalMusic":
                    msg.CurrentPlayType = SongType.Local;
                    break;
                case "RandomMusic":
                    msg.CurrentPlayType = SongType.Online;
                    break;
                case "MyFavorite":
                    msg.CurrentPlayType = SongType.Favorite;
                    break;
                case "MyPlayList":
                    msg.CurrentPlayType = SongType.PlayList;
                    break;
                default:
                    msg.CurrentPlayType = SongType.Online;
                    break;
            }
            Messenger.Send(this, "PlayNextMsg", msg);
        }

        #region 媒体播放相关
        void Player_PlayEventChanged(object sender, PlayerStateEventArgs e)
        {
            switch (e.PlayStatus)
            {
                // When a source opens, the song title and singer go to the system media control
                // and to the tile.
                case PlayEvent.Opened:
                    if (SelectSong == null)
                    {
                        return;
                    }
                    Windows.Media.MediaControl.TrackName = SelectSong.title;
                    Windows.Media.MediaControl.ArtistName = SelectSong.singer;
                    TileHelper.ShowSongTile(SelectSong.imgUrl, new string[] { "正在播放", SelectSong.singer, SelectSong.title });
                    break;
                // The tile is cleared when a track ends, and Next asks for the following song, so
                // playback advances on its own.
                case PlayEvent.PlayEnd:
                    TileHelper.ClearTile();
                    Next();
                    break;
                case PlayEvent.Stop:
                    Windows.Media.MediaControl.TrackName = string.Empty;
                    Windows.Media.MediaControl.ArtistName = string.Empty;
                    TileHelper.ClearTile();
                    break;
                default:
                    break;
            }
        }

        void Player_PlayError(object errorMsg, string errorUri)
        {
            if (SelectSong == null)
            {
                return;
            }
            // An error is acted on only when its URI matches the selected song's source: the local
            // path for local songs, href3 otherwise. Errors from an earlier source are ignored.
            string currentStr = SelectSong.IsLocal ? SelectSong.LocalPath : SelectSong.href3;
            if (currentStr == errorUri)
            {
                SelectSong.IsExist = false;
                Stop();
            }
        }
        #endregion

        #region 媒体控制相关
        void InitMediaControl()
        {
            // Each system media button handler is removed before it is added, so calling this
            // again does not attach it twice.
            Windows.Media.MediaControl.PlayPressed -= MediaControl_PlayPressed;
            Windows.Media.MediaControl.PlayPressed += MediaControl_PlayPressed;

            Windows.Media.MediaControl.PausePressed -= MediaControl_PausePressed;
            Windows.Media.MediaControl.PausePressed += MediaControl_PausePressed;

            Windows.Media.MediaControl.PlayPauseTogglePressed -= MediaControl_PlayPauseTogglePressed;
            Windows.Media.MediaControl.PlayPauseTogglePressed += MediaControl_PlayPauseTogglePressed;

            Windows.Media.MediaControl.StopPressed -= MediaControl_StopPressed;
            Windows.Media.MediaControl.StopPressed += MediaControl_StopPressed;

            Windows.Media.MediaControl.PreviousTrackPressed -= MediaControl_PreviousTrackPressed;
            Windows.Media.MediaControl.PreviousTrackPressed += MediaControl_PreviousTrackPressed;

            Windows.Media.MediaControl.NextTrackPressed -= MediaControl_NextTrackPressed;
            Windows.Media.MediaControl.NextTrackPressed += MediaControl_NextTrackPressed;
        }

        /// <summary>
        /// Each media button is forwarded through UIHelper.RunInDispatcher to the same methods the
        /// in-app controls use.
        /// </summary>
        void MediaControl_PreviousTrackPressed(object sender, object e)
        {
            UIHelper.RunInDispatcher(this, Prev);
        }

        void MediaControl_NextTrackPressed(object sender, object e)
        {
            UIHelper.RunInDispatcher(this, Next);
        }

        void MediaControl_StopPressed(object sender, object e)
        {
            UIHelper.RunInDispatcher(this, Stop);
        }

        async void MediaControl_PlayPauseTogglePressed(object sender, object e)
        {
            if (SelectSong == null)
            {
                return;
            }
            UIHelper.RunInDispatcher(this, () =>
             {
                 // Only Playing pauses. Paused and Normal both go to PlayAsync, which resumes a
                 // paused song and loads a Normal one from the start.
                 if (SelectSong.PlayStatus == PlayStatus.Playing)
                 {
                     Pause();
                 }
                 else
                 {
                     PlayAsync();
                 }
             });
        }

        void MediaControl_PlayPressed(object sender, object e)
        {
            UIHelper.RunInDispatcher(this, () =>
            {
                PlayAsync();
            });
        }

        void MediaControl_PausePressed(object sender, object e)
        {
            UIHelper.RunInDispatcher(this, Pause);
        }
        #endregion

        #region 我的音乐界面相关
        /// <summary>
        /// The selection is sent before the play message, so PlaySelectSongAsync finds the new song
        /// selected. The null list in the select message and the null payload of the play message
        /// leave CurrentPlayList unchanged.
        /// </summary>
        public void SetPlaySong(SongInfo song)
        {
            if (song == null)
            {
                return;
            }

            Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(song, null));
            Messenger.Send(this, "PlaySongMsg", null);
        }
        
        /// <summary>
        /// 增加到默认播放列表
        /// </summary>
        /// <param name="songs">增加的播放列表</param>
        /// <param name="isPlay">是否立即播放</param>
        public void AddToPlayList(List<SongInfo> songs,bool isPlay=false)
        {
            // A null or empty list sends nothing.
            if (songs == null || songs.Count < 1)
            {
                return;
            }
            AddToPlaylistMsg msg = new AddToPlaylistMsg()
            {
                IsPlay=isPlay,
                songs=songs
            };

            Messenger.Send(this, "AddToPlayList",msg);
        }

        /// <summary>
        /// 下载歌曲到本地
        /// </summary>
        /// <param name="song">要下载的歌曲</param>
        public void DownloadSong(SongInfo song)
        {
            Messenger.Send(this, "DownloadSong", song);
        }

        /// <summary>
        /// 播放本地文件
        /// </summary>
        /// <param name="msg">包含文件的歌曲信息</param>
        async Task PlayFile(PlayFileMsg msg)
        {
            try
            {
                // The previous song is set back to Normal first, so its list entry no longer shows
                // as playing or paused.
                if (SelectSong != null)
                {
                    ChangePlayStatus(PlayStatus.Normal);
                }
                SelectSong = msg.Song;
                // Loads the picked StorageFile directly, without going through the song's
                // LocalPath. A file that fails to load falls through to the catch block.
                await Player.SetSource(msg.File as Windows.Storage.StorageFile);
                
                Messenger.Send(this, "StartMusic");
                Player.Play();
                // The type and Playing status are set only after Play is called, so a failure
                // before that point leaves them untouched.
                CurrentPlayType = SelectSong.songType;
                ChangePlayStatus(PlayStatus.Playing);
                SelectSong.IsExist = true;
            }
            catch (Exception)
            {
                // Any failure stops the player and marks the song as missing.
                Stop();
                SelectSong.IsExist = false;
            }
        }
        #endregion

        #endregion
    }
}
