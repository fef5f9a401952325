/*
 * Backs the song-search page: a keyword, set directly or through a SearchMusic message, goes to
 * the search service and the reply replaces SearchResults. IsSearchCompleted is false while a
 * request is out, and IsShowMsg turns true when the request failed or found nothing. Next and
 * previous messages for search songs step through SearchResults, and play, pause, download and
 * add-to-playlist requests go out as messages. One shared instance comes from GetInstance.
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
    public partial class SearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, built lazily by GetInstance.
        /// </summary>
        private static SearchViewModel Instance;
        #region 属性

        private string _keyword;
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                _keyword = value;
                OnPropertyChanged("Keyword");
            }
        }

        /// <summary>
        /// 查询结果
        /// </summary>
        private SearchMusicModels _searchResults = new SearchMusicModels();
        public SearchMusicModels SearchResults
        {
            get { return _searchResults; }
            set
            {
                _searchResults = value;
                OnPropertyChanged("SearchResults");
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
                // Every non-null selection is announced through SongSelected before the property
                // notification.
                _selectSong = value;
                SongSelected();
                OnPropertyChanged("SelectSong");
            }
        }
        /// <summary>
        /// 是否搜索完毕,只有搜索完毕,才能再次搜索
        /// </summary>
        private bool _isSearchCompleted = true;

        /// <summary>
        /// Cleared by Search before each request and set back when the reply arrives, whether it
        /// succeeded or not.
        /// </summary>
        public bool IsSearchCompleted
        {
            get { return _isSearchCompleted; }
            set 
            {
                _isSearchCompleted = value;
                OnPropertyChanged("IsSearchCompleted");
            }
        }

        private bool _isShowMsg;
        /// <summary>
        /// True after a failed search or an empty result; Search clears it before each request.
        /// </summary>
        public bool IsShowMsg
        {
            get { return _isShowMsg; }
            set { _isShowMsg = value; OnPropertyChanged("IsShowMsg"); }
        }

        #endregion

        #region 构造
        private SearchViewModel()
        {
            // Init registers the message listeners for this instance.
            Init();
        }

        public static SearchViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new SearchViewModel();
            }
            return Instance;
        }

        private void Init()
        {
            //处理播放下一首
            Messenger.AddListener(this, "PlayNextMsg", (o, msg) =>
            {
                // Steps only when the player reports a search song, and starts the new song only
                // if the player was playing.
                PlayNextMsg temp = msg as PlayNextMsg;
                if (temp.CurrentPlayType != SongType.Search) return;
                if (PlayNext() && temp.CurrentStatus == PlayStatus.Playing)
                    this.Play();
            });

            //处理播放上一首
            Messenger.AddListener(this, "PlayPrevMsg", (o, msg) =>
            {
                // The previous-song message also carries a PlayNextMsg payload; the same checks
                // apply.
                PlayNextMsg temp = msg as PlayNextMsg;
                if (temp.CurrentPlayType != SongType.Search) return;
                if (PlayPrev() && temp.CurrentStatus == PlayStatus.Playing)
                    this.Play();
            });

            // Another page can start a search: the payload becomes the keyword; a non-string
            // payload gives a null keyword, so Search returns without a request.
            Messenger.AddListener(this, "SearchMusic", (o, text) =>
                {
                    Keyword = text as String;
                    Search();
                });
        }

        #endregion

        private void SongSelected()
        {
            if (SelectSong == null) return;
            Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(SelectSong, null));
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public void Search()
        {
            // A null or empty keyword sends no request and leaves both flags unchanged.
            if (string.IsNullOrEmpty(Keyword)) return;
            IsShowMsg = false;
            IsSearchCompleted = false;
            ProtocolSearchSong protocoal = new ProtocolSearchSong();
            protocoal.DataHanlder = (x) =>
            {
                // Completion is flagged first so a failed request also ends the busy state.
                IsSearchCompleted = true;
                if (!x.Success)
                {
                    IsShowMsg = true;
                    return;
                }
                SearchMusicModels temp = new SearchMusicModels();
                temp.Load(x.Data.ToString());
                // Results are replaced as a whole while SelectSong is kept, so a song from earlier
                // results gives IndexOf -1 in PlayNext and PlayPrev.
                SearchResults = temp;
                IsShowMsg = SearchResults == null || SearchResults.Count() < 1;
            };
            protocoal.Search(Keyword);
        }

        /// <summary>
        /// 播放下一最音乐
        /// </summary>
        private bool PlayNext()
        {
            if (SearchResults == null || SearchResults.Count < 1) return false;
            if (SelectSong == null)
            {
                // With no selection, next starts at the first result.
                SelectSong = SearchResults[0];
                return true;
            }
            int index = SearchResults.IndexOf(SelectSong);
            // Not found, or already at the end (index 4 of 5), returns false; no further results
            // are fetched.
            if (index > -1 && SearchResults.Count > index + 1)
            {
                SelectSong = SearchResults[index + 1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 播放上一首音乐
        /// </summary>
        private bool PlayPrev()
        {
            if (SearchResults == null || SearchResults.Count < 1) return false;
            if (SelectSong == null)
            {
                // With no selection, previous starts at the last result.
                SelectSong = SearchResults[SearchResults.Count - 1];
                return true;
            }
            int index = SearchResults.IndexOf(SelectSong);
            // At index 0 or when not found (-1), there is no previous result.
            if (index > 0)
            {
                SelectSong = SearchResults[index - 1];
                return true;
            }

            return false;
        }


        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            // Sends the selection together with the whole result list.
            Messenger.Send(this, "PlaySongMsg", new SelectSongMsg(SelectSong, SearchResults));
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            Messenger.Send(this, "PauseSong", null);
        }

        /// <summary>
        /// 下载歌曲
        /// </summary>
        /// <param name="song"></param>
        public void DownloadSong(SongInfo song)
        {
            Messenger.Send(this, "DownloadSong", song);
        }

        /// <summary>
        /// 添加到播放列表
        /// </summary>
        /// <param name="songs"></param>
        public void AddToPlayList(List<SongInfo> songs, Boolean isPlay = false)
        {
            // A null or empty list sends nothing; isPlay travels in the message for the receiver.
            if (songs == null || songs.Count < 1) return;
            AddToPlaylistMsg msg = new AddToPlaylistMsg()
            {
                IsPlay = isPlay,
                songs = songs
            };
            Messenger.Send(this, "AddToPlayList", msg);
        }
    }
}
