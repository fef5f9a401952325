/*
 * MainView is the app's main page. On Loaded it hooks up the control panel, tab control,
 * Messenger, view model and search pane events, hosts the shared music player, registers drop
 * targets, and restores the tab saved in the suspended session; after that it runs any pending
 * search or pending file. Each tab change updates mainViewModel.CurrentTabID and CurrentView,
 * loads data into the chosen view, swaps the app bar page and saves the tab ID to SessionState,
 * which Resume reads back. The IsInit flag splits SetKeyword and SetPlayFiles into two behaviours:
 * before Loaded they only store the text or file, and after Loaded they act at once.
 */
using ZalteTec.Models.Enum;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Player;
using ZalteTec.ViewModels;
using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Search;
using Windows.Storage;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.Foundation.Metadata;
using ZalteTec.Controls;
using ZalteTec.UserControls;
using ZalteTec.Controls.MessageBox;
using Windows.UI.Xaml.Media.Animation;
using ZalteTec.Common.DragDrop;
using Windows.UI.Core;
using Windows.ApplicationModel;

namespace ZalteTec.Views
{
    public sealed partial class MainView : Page, IDisposable
    {
        public MainView()
        {
            this.InitializeComponent();
            // The app bars and the snapped view take this DataContext as their view model.
            this.DataContext = mainViewModel;
            this.Loaded += MainView_Loaded;
        }

        /// <summary>
        /// The same MainViewModel instance from GetInstance is used for the DataContext, the drop
        /// handlers and every playback call.
        /// </summary>
        private MainViewModel mainViewModel = MainViewModel.GetInstance();

        private SearchPane searchPane;

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
            // UIHelper is initialised first because the drop handlers registered below read
            // brushes through UIHelper.GetResource.
            UIHelper.Init();

            RegisterEvent();
            initPlayer();
            RegisterDragDrop();
            TileHelper.ClearTile();

            // The app bar starts on GlobalAppBar; Resume may switch it through NavigateAppbar when
            // a saved tab is restored.
            appBarFrame.Navigate(typeof(AppBar.GlobalAppBar), this);

            // CurrentView follows the tab showing after Resume: the restored one, or the first.
            Resume();
            mainViewModel.CurrentTabID = tabControl.CurrentTabID;
            mainViewModel.CurrentView = tabControl.CurrentTabID;
            // SetPlayFiles checks IsInit, so it has to be set before the pending file's tab is
            // shown below.
            IsInit = true;

            // The search box can already hold text here if SetKeyword ran before Loaded, because
            // SetKeyword skips the search while IsInit is false.
            if (!string.IsNullOrWhiteSpace(tbSearch.Text))
            {
                btnSearch_Click(null, null);
            }
            // _playFile is set only by SetPlayFiles before Loaded. PickFiles has already received
            // the files, so this step only shows the local music tab.
            if (_playFile != null)
            {
                tabControl.SetCurrent(TabConstant.LocalMusic);
            }
        }

        private void Resume()
        {
            // The method returns unless SessionState records IsSuspended as true. Without that
            // flag the first tab stays current.
            if (SuspensionManager.SessionState["IsSuspended"] == null
                || !Convert.ToBoolean(SuspensionManager.SessionState["IsSuspended"]))
                return;

            if (SuspensionManager.SessionState.ContainsKey("TabID"))
            {
                string tabID = SuspensionManager.SessionState["TabID"].ToString();
                // Both the tab and CurrentView are set from the saved ID, and the app bar is
                // matched to it. MainView_Loaded then copies tabControl.CurrentTabID into the view
                // model.
                tabControl.SetCurrent(tabID);
                mainViewModel.CurrentView = tabID;
                NavigateAppbar(tabID);
            }

        }

        private PlayerBase Player;

        private void initPlayer()
        {
            Player = PlayerManager.GetMusicPlayer();

            // The container is cleared before the player is added, so it holds a single player
            // even if Loaded fires again.
            playerContainer.Children.Clear();

            Player.AddToParent(playerContainer);

            UpdateLayout();
            // The slider is bound to the player only after the player has been added to the tree
            // and layout has been updated.
            durationSlider.SetPlayer(Player);
        }

        private void RegisterEvent()
        {
            ctrlPanel.PlayEvent -= PlayButton_Click;
            ctrlPanel.PlayEvent += PlayButton_Click;
            ctrlPanel.PlayNext -= NextButton_Click;
            ctrlPanel.PlayNext += NextButton_Click;
            ctrlPanel.PlayPrev -= LastButton_Click;
            ctrlPanel.PlayPrev += LastButton_Click;
            ctrlPanel.PauseEvent -= PauseButton_Click;
            ctrlPanel.PauseEvent += PauseButton_Click;
            ctrlPanel.VolumeChanged -= ctrlPanel_VolumeChanged;
            ctrlPanel.VolumeChanged += ctrlPanel_VolumeChanged;



            // Each handler is removed before it is added, so running this again (Loaded can fire
            // more than once) does not call it twice. The Messenger listeners have no removal, so
            // they stack up if this runs again.
            tabControl.TabChanged -= tabControl_TabChanged;
            tabControl.TabChanged += tabControl_TabChanged;
            Messenger.AddListener<object, object>(this, "SetMvFullScreen",
                 (sender, player) =>
                 {
                     tabControl.SetFullScreen();
                 });
            Messenger.AddListener<object, object>(this, "ExitMvFullScreen",
                 (sender, player) =>
                 {
                     tabControl.SetFullScreen();
                 });
            Messenger.AddListener<object, object>(this, "GoToView",
                 (sender, viewID) =>
                 {
                     tabControl.SetCurrent(viewID.ToString());
                 });
            Messenger.AddListener<object, object>(this, "BackToView",
                (sender, viewID) =>
                {
                    tabControl.Back();
                });
            mainViewModel.PlayStatusChanged -= mainViewModel_PlayStatusChanged;
            mainViewModel.PlayStatusChanged += mainViewModel_PlayStatusChanged;

            searchPane = SearchPane.GetForCurrentView();
            searchPane.QuerySubmitted -= searchPane_QuerySubmitted;
            searchPane.QuerySubmitted += searchPane_QuerySubmitted;
        }

        private void RegisterDragDrop()
        {
            // The play grid tints itself while a dragged song is over it and goes back to the
            // banner brush when the song leaves or is dropped.
            TargetElement playGridTarget = new TargetElement()
            {
                DragName = DragKeys.DragSong,
                Target = playGrid,
                TargetName = "playgrid",
                Drop = (s, args) =>
                {
                    playGrid.Background = UIHelper.GetResource("BannerTranspanretBackground") as SolidColorBrush;
                },
                DropEnter = (s, args) =>
                {
                    // This tint uses alpha 100 out of 255, so it is partly see-through over the
                    // grid.
                    playGrid.Background = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(100, 201, 244, 101));
                },
                DropLeave = (s, args) =>
                {
                    playGrid.Background = UIHelper.GetResource("BannerTranspanretBackground") as SolidColorBrush;
                },
                AllowDropTemplate = Resources["PlayGridAllowDropTemplate"] as Windows.UI.Xaml.DataTemplate
            };

            DragDropHelper.AddDropHandler(playGridTarget);

            // Of the three callbacks, the first puts the song title in the box and searches. The
            // second saves the current text in _oldSearchText before showing a label with the
            // title. The third restores the saved text. A callback that gets something other than
            // a SongInfo does nothing.
            DragDropHelper.AddDropHandler(DragKeys.DragSong, tbSearch, (s, args) =>
            {
                SongInfo song = args as SongInfo;
                if (song == null)
                {
                    return;
                }
                tbSearch.Text = song.title;
                btnSearch_Click(null, null);
            }, (s, args) =>
            {
                SongInfo song = args as SongInfo;
                if (song == null)
                {
                    return;
                }
                _oldSearchText = tbSearch.Text;
                tbSearch.Text = string.Format("搜索：{0}", song.title);
            }, (s, args) =>
            {
                tbSearch.Text = _oldSearchText;
            });
            // The playlist header button takes dropped songs only if the tab control has such a
            // button. Its second callback switches to the playlist tab, and its third does
            // nothing.
            TabHeaderButton button = tabControl.GetHeaderButton(TabConstant.MyPlayList);
            if (button != null)
            {
                DragDropHelper.AddDropHandler(DragKeys.DragSong, button,
                    (s, args) =>
                    {
                        SongInfo song = args as SongInfo;
                        if (song == null)
                        {
                            return;
                        }
                        // The dropped song is wrapped in a one-item list because AddToPlayList
                        // takes a list of songs.
                        mainViewModel.AddToPlayList(new List<SongInfo>() { song }, false);
                    },
                    (s, args) =>
                    {
                        tabControl.SetCurrent(TabConstant.MyPlayList);
                    }
                , (s, args) =>
                {

                });
            }
            TabHeaderButton downloadbutton = tabControl.GetHeaderButton(TabConstant.Download);
            if (downloadbutton != null)
            {

                TargetElement downloadTarget = new TargetElement();
                downloadTarget.DragName = DragKeys.DragSong;
                downloadTarget.Target = downloadbutton;
                downloadTarget.Drop = (s, args) =>
                {
                    SongInfo song = args as SongInfo;
                    // Only songs of type Online are downloaded. Local songs and non-song data are
                    // ignored.
                    if (song == null || song.songType != SongType.Online)
                    {
                        return;
                    }
                    mainViewModel.DownloadSong(song);
                };

                downloadTarget.DropEnter = null;
                downloadTarget.DropLeave = null;
                // CanDrop applies the same test as Drop, so the download button refuses anything
                // that Drop would ignore.
                downloadTarget.CanDrop = (data) =>
                {
                    SongInfo song = data as SongInfo;

                    if (song == null || song.songType != SongType.Online)
                    {
                        return false;
                    }

                    return true;
                };

                DragDropHelper.AddDropHandler(downloadTarget);
            }

        }


        private void mainViewModel_PlayStatusChanged(object sender, EventArgs e)
        {
            PlayStatus playStatus;
            // If sender's text does not parse as a PlayStatus, playStatus keeps the enum's zero
            // value and the switch acts on that value.
            Enum.TryParse<PlayStatus>(sender.ToString(), out playStatus);
            switch (playStatus)
            {
                case PlayStatus.Normal:
                    // Normal also resets the slider's position, while Pause only switches the
                    // panel's button.
                    durationSlider.Reset();
                    ctrlPanel.SetPlay(false);
                    break;

                case PlayStatus.Pause:
                    ctrlPanel.SetPlay(false);
                    break;

                case PlayStatus.Playing:
                    ctrlPanel.SetPlay(true);
                    break;
            }
        }

        /// <summary>
        /// sender carries the new tab's ID; a null sender leaves every state unchanged.
        /// </summary>
        private void tabControl_TabChanged(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            string tabID = sender.ToString();
            mainViewModel.CurrentTabID = tabControl.CurrentTabID;
            switch (tabID)
            {
                case TabConstant.RandomMusic:
                    mainViewModel.CurrentView = TabConstant.RandomMusic;
                    break;
                case TabConstant.MyPlayList:
                    // The playlist, local music and MV views reload their data each time their tab
                    // is chosen.
                    playlistView.LoadData();
                    mainViewModel.CurrentView = TabConstant.MyPlayList;
                    break;
                case TabConstant.LocalMusic:
                    localMusicView.LoadData();
                    mainViewModel.CurrentView = TabConstant.LocalMusic;
                    break;
                case TabConstant.MyFavorite:
                    mainViewModel.CurrentView = TabConstant.MyFavorite;
                    break;
                case TabConstant.PlayView:
                    mainViewModel.CurrentView = TabConstant.PlayView;
                    // Entering the play view starts its playback, and leaving it for any other tab
                    // pauses it below.
                    playView.Play();
                    break;
                case TabConstant.Download:
                    mainViewModel.CurrentView = TabConstant.Download;
                    break;
                case TabConstant.MV:
                    mainViewModel.CurrentView = TabConstant.MV;
                    mvView.LoadData();
                    break;
                case TabConstant.Search:
                    mainViewModel.CurrentView = TabConstant.Search;
                    break;
            }
            if (tabID != TabConstant.PlayView)
            {
                playView.Pause();
            }
            NavigateAppbar(tabID);
            // The tab ID is saved on every change, so after suspension Resume can reopen the last
            // tab.
            SuspensionManager.SessionState["TabID"] = tabID;
        }

        /// <summary>
        /// Any exception from PlayAsync is caught here and goes no further, so it does not escape
        /// this async void handler.
        /// </summary>
        private async void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await mainViewModel.PlayAsync();
            }
            catch (Exception ex)
            {
                string er = ex.Message;
            }
        }

        private void myplayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {

            string error = e.ErrorMessage;
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.Pause();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.Next();
        }

        private void LastButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.Prev();
        }

        private void ctrlPanel_VolumeChanged(object sender, EventArgs e)
        {
            // The panel passes its volume as sender on a 0 to 100 scale. The player takes 0 to 1,
            // so for example 75 becomes 0.75.
            double volume = Convert.ToDouble(sender);
            mainViewModel.SetVolume(volume / 100);
        }

        private void PlayViewButton_Click(object sender, RoutedEventArgs e)
        {
            // The button works as a toggle: it opens the play view while that view is hidden and
            // goes back to the previous tab while it is showing.
            if (gridPlayview.Visibility == Visibility.Collapsed)
            {
                tabControl.SetCurrent(TabConstant.PlayView);
            }
            else
            {
                tabControl.Back();
            }
        }

        private void imgAlbum_bar_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Tapping the album image does the same thing as the play view button; its null
            // arguments are never read.
            PlayViewButton_Click(null, null);
        }

        private async void MenuButton_Click(object sender, RoutedEventArgs e)
        {

            // The menu has a single command; it is shown at the button's rectangle and waits until
            // it closes.
            PopupMenu menu = new PopupMenu();

            menu.Commands.Add(new UICommand("登录",
                    new UICommandInvokedHandler((o) =>
            {

                Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
                {
                });

            })
            ));

            await menu.ShowForSelectionAsync(UIHelper.GetElementRect(sender as Button));
        }

        private void SearchTextBox_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                btnSearch_Click(null, null);
            }
        }

        private string _oldSearchText;
        /// <summary>
        /// Blank or whitespace text starts no search. Otherwise the search tab is shown first and
        /// then the view model searches the text.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tbSearch.Text))
            {
                return;
            }
            tabControl.SetCurrent(TabConstant.Search);
            mainViewModel.Search(tbSearch.Text);
        }

        private void searchPane_QuerySubmitted(SearchPane sender, SearchPaneQuerySubmittedEventArgs args)
        {
            // A query from the system search pane follows SetKeyword, so it runs at once only
            // after the page has loaded.
            SetKeyword(args.QueryText);
        }

        private void Logo_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // The dialog closes its message box whatever result it reports.
            AboutDialog control = new AboutDialog();
            var box = MessageBox.Show(control, null);
            control.CloseHander = new Action<bool?>(result =>
            {
                MessageBox.Close(box);
            });
        }
        #region Full screen
        /// <summary>
        /// 全屏
        /// </summary>
        private void SetFullScreen(TabContent tabContent)
        {
            // Spanning every row from row 0 with ZIndex 10 lets the tab content cover the whole
            // layout grid above the other rows.
            tabContent.SetValue(Grid.RowSpanProperty, LayoutRoot.RowDefinitions.Count);
            tabContent.SetValue(Canvas.ZIndexProperty, 10);
            tabContent.SetValue(Grid.RowProperty, 0);
            UpdateLayout();
        }
        /// <summary>
        /// 退出全屏
        /// </summary>
        private void ExitFullScreen(TabContent tabContent)
        {
            // This puts the content back at row 1 spanning 2 rows with ZIndex 3, the values
            // SetFullScreen overrides.
            tabContent.SetValue(Grid.RowSpanProperty, 2);
            tabContent.SetValue(Canvas.ZIndexProperty, 3);
            tabContent.SetValue(Grid.RowProperty, 1);
            UpdateLayout();
        }
        #endregion



        private void NavigateAppbar(string tabID)
        {
            // Only the playlist and local music tabs have their own app bar; every other tab uses
            // GlobalAppBar. Navigate runs only when the page type changes, so switching between
            // tabs that share an app bar does not load the page again.
            switch (tabID)
            {
                case TabConstant.MyPlayList:
                    if (appBarFrame.SourcePageType != typeof(AppBar.PlaylistAppBar))
                    {
                        appBarFrame.Navigate(typeof(AppBar.PlaylistAppBar), this);
                    }
                    break;
                case TabConstant.LocalMusic:
                    if (appBarFrame.SourcePageType != typeof(AppBar.LocalmusicAppBar))
                    {
                        appBarFrame.Navigate(typeof(AppBar.LocalmusicAppBar), this);
                    }
                    break;
                default:
                    if (appBarFrame.SourcePageType != typeof(AppBar.GlobalAppBar))
                    {
                        appBarFrame.Navigate(typeof(AppBar.GlobalAppBar), this);
                    }
                    break;
            }
        }

        public void LogInOut()
        {
            // The favorites tab is always shown. Logout runs only if the view model says a user is
            // logged in.
            tabControl.SetCurrent(TabConstant.MyFavorite);

            if (mainViewModel.IsLogined)
            {
                favoriteView.Logout();
                mainViewModel.IsLogined = false;
            }
        }

        public bool SetKeyword(string keyword)
        {
            // A blank keyword changes nothing and returns false. Otherwise the text goes into the
            // box and the method returns true, whether or not the search has run yet.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                return false;
            }
            tbSearch.Text = keyword;
            // Before Loaded the search waits for MainView_Loaded; afterwards it runs at once.
            if (IsInit)
            {
                btnSearch_Click(null, null);
            }
            return true;
        }

        public void InitLayout()
        {
            // The tab is restored only when the view model holds a tab ID, and the random music
            // view resumes only in that case.
            if (!string.IsNullOrEmpty(mainViewModel.CurrentTabID))
            {
                tabControl.SetCurrent(mainViewModel.CurrentTabID);
                randomMusic.Resume();
            }
            // durationSlider.Resume reports whether playback is running, and the play button's
            // state is set to match.
            bool isPlay = durationSlider.Resume();
            ctrlPanel.SetPlay(isPlay);
            localMusicView.Resume();
        }

        public void Stop()
        {
            // Stopping only resets the slider's position; it makes no call on the player or the
            // view model.
            durationSlider.Reset();
        }

        /// <summary>
        /// IsInit is false until MainView_Loaded sets it, and nothing shown here sets it back to
        /// false.
        /// </summary>
        private bool IsInit;
        /// <summary>
        /// 在xaml未初始化之前保存要播放的文件，并在init时显示本地音乐页
        /// </summary>
        public StorageFile _playFile;
        /// <summary>
        /// files must not be empty, because files[0] is read before the page is ready. PickFiles
        /// lists the files and plays the first. Before Loaded, the first file is only kept (null if
        /// it is not a StorageFile) so MainView_Loaded shows the local tab; after Loaded the local
        /// tab is shown at once.
        /// </summary>
        public void SetPlayFiles(IReadOnlyList<IStorageItem> files)
        {
            // The files go to the local music view first in both cases; only the tab handling
            // depends on IsInit.
            localMusicView.PickFiles(files);
            if (!IsInit)
            {
                _playFile = files[0] as StorageFile;
                return;
            }
            else
            {
                // After Loaded nothing is left pending, so _playFile is cleared and the tab is
                // shown at once.
                _playFile = null;
                tabControl.SetCurrent(TabConstant.LocalMusic);
            }

        }
        public void Dispose()
        {
            // Of this page's resources, only the duration slider is disposed here.
            durationSlider.Dispose();
        }
    }
}
