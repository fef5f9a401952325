/*
 * Drives the MV page through one lazily created instance that shares a single MV player from
 * PlayerManager. Load fetches the MV types, and selecting the first type resets PageIndex to 0,
 * which fetches that page into MvList. Selecting an MV fetches its video info or reuses the cached
 * copy, then points the player at its url. Play issued before that info arrives is held in
 * NeedToPlay and carried out by the info reply. The selected MV's PlayStatus is the shared
 * playback state, written only through ChangePlayStatus.
 */
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Player;
using ZalteTec.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteTec.ViewModels
{
    /// <summary>
    /// MV 界面ViewModel
    /// </summary>
    public class MvViewModel: ViewModelBase
    {
        /// <summary>
        /// Created on the first GetInstance call and returned on every later one.
        /// </summary>
        private static MvViewModel Instance;
        private PlayerBase Player;
        #region 构造，加载
        private MvViewModel()
        {
            // When a StartMusic message arrives, the MV is paused; Play in turn sends StartMV.
            Messenger.AddListener(this, "StartMusic", (o, e) =>
            {
                Pause();
            });
            Player = PlayerManager.GetMvPlayer();
            // The handler is attached once, because the constructor runs once for the single
            // instance.
            Player.PlayEventChanged += Player_PlayEventChanged;
        }

        /// <summary>
        /// 获取ViewModel实例
        /// </summary>
        /// <returns></returns>
        public static MvViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new MvViewModel();
            }
            return Instance;
        }

        /// <summary>
        /// 页面加载是执行
        /// </summary>
        public void Load()
        {
            // Types are fetched only on the first Load; later calls return at once.
            if (IsLoaded)
            {
                return;
            }
            GetTypes();
            IsLoaded = true;
        }
        #endregion

        #region 视图界面属性
        /// <summary>
        /// 全部MV类型
        /// </summary>
        private List<MvType> _allTypes;

        public List<MvType> AllTypes
        {
            get { return _allTypes; }
            set
            {
                _allTypes = value;
                // The three filtered lists are computed from AllTypes on each read, so they are
                // announced as changed here too.
                OnPropertyChanged("AllTypes");
                OnPropertyChanged("AreaTypeList");
                OnPropertyChanged("GenreTypeList");
                OnPropertyChanged("YearTypeList");
            }
        }
        /// <summary>
        /// 已选中MV类型
        /// </summary>
        private MvType _selectType;

        public MvType SelectType
        {
            get { return _selectType; }
            set
            {
                _selectType = value;
                // This must follow the assignment above: the PageIndex setter fetches page 0 with
                // SelectType, so it needs the new type already stored.
                PageIndex = 0;
                OnPropertyChanged("SelectType");
            }
        }

        public List<MvType> AreaTypeList
        {
            get
            {
                if (AllTypes == null)
                {
                    return null;
                }
                // Returns a new list on each read, filtered from AllTypes.
                return AllTypes.Where(x => x.TypeAccording == MvTypeAccording.Area).ToList();
            }
        }
        public List<MvType> GenreTypeList
        {
            get
            {
                if (AllTypes == null)
                {
                    return null;
                }
                return AllTypes.Where(x => x.TypeAccording == MvTypeAccording.Genre).ToList();
            }
        }
        public List<MvType> YearTypeList
        {
            get
            {
                if (AllTypes == null)
                {
                    return null;
                }
                return AllTypes.Where(x => x.TypeAccording == MvTypeAccording.Year).ToList();
            }
        }
        /// <summary>
        /// 列表
        /// </summary>
        private List<MvModel> _mvList;

        public List<MvModel> MvList
        {
            get { return _mvList; }
            set
            {
                _mvList = value;
                OnPropertyChanged("MvList");
            }
        }
        /// <summary>
        /// 已选择MV
        /// </summary>
        private MvModel _selectMV;

        public MvModel SelectMV
        {
            get { return _selectMV; }
            set
            {
                _selectMV = value;
                // The info is fetched, or the cached info is applied, before SelectMV is
                // announced; a null selection does nothing here.
                GetSelectMV();
                OnPropertyChanged("SelectMV");
            }
        }
        /// <summary>
        /// 已加载页数
        /// </summary>
        private int _pageIndex;

        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                // Every assignment refetches, even with an unchanged value. With no type selected,
                // only the number is stored.
                _pageIndex = value;
                OnPropertyChanged("PageIndex");
                if (SelectType != null)
                {
                    GetMvByType(SelectType, value);
                }
            }
        }
        /// <summary>
        /// 每页显示记录数
        /// </summary>
        private int _pageSize = 20;

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }
        /// <summary>
        /// 总记录数
        /// </summary>
        private int _totalCount;

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                OnPropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// 播放状态改变事件
        /// </summary>
        public event EventHandler PlayStatusChanged;
        /// <summary>
        /// 获取到所有类型回调
        /// </summary>
        public event EventHandler GetTypesCompletedChanged;
        #endregion
        #region 数据
        /// <summary>
        /// Set by Play when the selected MV has no video info yet. The GetMvInfo callback plays and
        /// clears it once the info arrives; Pause clears it.
        /// </summary>
        private bool NeedToPlay;

        /// <summary>
        /// 获取所有类型
        /// </summary>
        public void GetTypes()
        {
            ProtocolMV getTypes = new ProtocolMV();
            // On failure nothing changes. On success, AllTypes is assigned first so the filtered
            // lists update. Selecting the first type then fetches its page 0. The completion event
            // gets the type list as its sender.
            getTypes.DataHanlder = (x =>
            {
                if (x.Success)
                {
                    AllTypes = MvType.LoadType(x.Data.ToString());
                    if (AllTypes.Count > 0)
                    {
                        SelectType = AllTypes[0];
                    }
                    if (GetTypesCompletedChanged != null)
                    {
                        GetTypesCompletedChanged(AllTypes, EventArgs.Empty);
                    }
                }
            });
            getTypes.GetMvTypes();
        }

        /// <summary>
        /// 根据类型获取MV列表
        /// </summary>
        public void GetMvByType(MvType type,int pageIndex = 0)
        {
            ProtocolMV getMvByType = new ProtocolMV();
            getMvByType.DataHanlder = (x =>
            {
                if (x.Success)
                {
                    int totalCount;
                    // MvList is replaced by this page's items rather than extended. A failed reply
                    // keeps the previous list and count.
                    MvList = MvModel.LoadMvList(x.Data.ToString(), out totalCount);
                    TotalCount = totalCount;
                }
            });
            getMvByType.GetByType(type, pageIndex, PageSize);
        }

        /// <summary>
        /// 获取MV视频信息
        /// </summary>
        /// <param name="model"></param>
        public void GetMvInfo(MvModel model)
        {
            // Cached info needs no request; the source is reset, so the MV restarts from position
            // 0.
            if (model.CurrentMvInfo != null)
            {
                ResetSource(model);
            }
            else
            {
                ProtocolMV getMv = new ProtocolMV();
                getMv.DataHanlder = (x =>
                {
                    if (x.Success)
                    {
                        VideoInfo info = new VideoInfo();
                        info.Load(x.Data.ToString());
                        // The info is stored on the model whether or not it is still selected, so
                        // selecting it later takes the cached branch.
                        model.CurrentMvInfo = info;
                        // A reply for an MV that is no longer selected only keeps its info; the
                        // player stays with the selected one.
                        if (model != SelectMV)
                        {
                            return;
                        }
                        ResetSource(model);
                        if (NeedToPlay)
                        {
                            Play();
                            NeedToPlay = false;
                        }
                    }
                    else
                    {
                        // Without info, the next GetMvInfo for this model sends a new request. A
                        // pending NeedToPlay stays set.
                        model.CurrentMvInfo = null;
                    }
                });
                getMv.GetMv(model);
            }
        }

        public void GetSelectMV()
        {
            if (SelectMV == null)
            {
                return;
            }
            GetMvInfo(SelectMV);
        }
        #endregion

        #region 播放器控制
        public bool IsShowList;
        public void Play()
        {
            // With no MV selected, or no info yet, the play is deferred. It happens only when a
            // later info reply arrives for the selected MV. If an MV with cached info is selected
            // instead, the flag is not consulted.
            if (SelectMV == null || SelectMV.CurrentMvInfo == null)
            {
                NeedToPlay = true;
            }
            else
            {
                // The status is set and StartMV sent before the player starts.
                ChangePlayStatus(PlayStatus.Playing);
                Messenger.Send(this, "StartMV");
                Player.Play();
            }
        }

        public void Pause()
        {
            // A play still waiting for the info is called off too.
            NeedToPlay = false;
            // With no info, the player has no source from this MV, so the player and the status
            // are left alone.
            if (SelectMV == null || SelectMV.CurrentMvInfo == null)
            {
                return;
            }
            Player.Pause();
            ChangePlayStatus(PlayStatus.Pause);
        }

        public void Stop()
        {
            // ChangePlayStatus writes to SelectMV, so the status is reset only when one exists;
            // the player stops either way.
            if (SelectMV != null)
            {
                ChangePlayStatus(PlayStatus.Normal);
            }
            Player.Stop();
        }

        public void PlayNext()
        {
            if (MvList == null || MvList.Count < 1)
            {
                return;
            }
            // With nothing selected, the first MV is selected, which fetches its info, but it is
            // not played.
            if (SelectMV == null)
            {
                SelectMV = MvList[0];
                return;
            }
            // The move happens only from a selected MV found in the list that is not last. In a
            // list of 5, index 4 gives 5, which is not below the count of 5, so nothing changes.
            int index = MvList.IndexOf(SelectMV);
            if (index > -1 && MvList.Count > index + 1)
            {
                // Read before the old MV is reset to Normal. It decides whether Play runs for the
                // new one, either at once or once its info arrives.
                bool needPlay = SelectMV.PlayStatus == PlayStatus.Playing;
                ChangePlayStatus(PlayStatus.Normal);
                SelectMV = MvList[index + 1];
                if (needPlay)
                {
                    Play();
                }
            }
        }

        public void PlayPrev()
        {
            if (MvList == null || MvList.Count < 1)
            {
                return;
            }
            if (SelectMV == null)
            {
                // With nothing selected, the last MV is selected but not played.
                SelectMV = MvList[MvList.Count - 1];
                return;
            }
            int index = MvList.IndexOf(SelectMV);
            // Index 0 (first) or -1 (not in the list) leaves the selection unchanged.
            if (index > 0)
            {
                bool needPlay = SelectMV.PlayStatus == PlayStatus.Playing;
                ChangePlayStatus(PlayStatus.Normal);

                SelectMV = MvList[index - 1];
                if (needPlay)
                {
                    Play();
                }
            }
        }

        public void SetVolume(double value)
        {
            Player.SetVolume(value);
        }

        private void ResetSource(MvModel model)
        {
            // Callers pass the selected MV, and only after its CurrentMvInfo is set.
            Player.SetSource(model.CurrentMvInfo.url);
            // Every new source starts from the beginning.
            Player.SetPosition(0);
        }

        private void ChangePlayStatus(PlayStatus status)
        {
            // Requires a selected MV. The event gets the new status as its sender and null
            // arguments.
            SelectMV.PlayStatus = status;
            if (PlayStatusChanged != null)
            {
                PlayStatusChanged(status, null);
            }
        }

        private void Player_PlayEventChanged(object sender, PlayerStateEventArgs e)
        {
            switch (e.PlayStatus)
            {
                case PlayEvent.Opened:
                case PlayEvent.BeginPlay:
                case PlayEvent.Buffering:
                case PlayEvent.Play:
                case PlayEvent.Pause:
                case PlayEvent.Stop:
                    // These player events cause no change here.
                    break;
                case PlayEvent.PlayEnd:
                    // Playback advances automatically when an MV ends. After the last item it stops,
                    // and that MV's status goes back to Normal.
                    MvModel ended = SelectMV;
                    // PlayNext plays the next MV only if the ended one is still marked Playing;
                    // otherwise it only selects it.
                    PlayNext();
                    if (ended != null && ended == SelectMV)
                    {
                        ChangePlayStatus(PlayStatus.Normal);
                    }
                    break;
            }
        }
        #endregion
    }
}
