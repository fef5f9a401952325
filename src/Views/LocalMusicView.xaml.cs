/*
 * Runs the local music page: four tab panels (all songs, artists, albums, files) that slide
 * vertically when switched, drill-down lists for artists and albums, and play, pause, menu, drag
 * and file-open actions that hand their work to the view model. The view model's ViewType string
 * is the state the code shares: tab clicks set it, while Resume and PlayClick read it to pick the
 * tab, or the list whose selected song is played. The tab lists are built only in the Loaded
 * handler, so tab clicks made earlier are ignored, and Resume then brings the tabs in line with
 * ViewType. File picking returns a three-way result that decides whether the file list or the
 * open-file panel is shown.
 */
using ZalteTec.Common;
using ZalteTec.Common.DragDrop;
using ZalteTec.Controls;
using ZalteTec.Models;
using ZalteTec.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
namespace ZalteTec.Views
{
    public sealed partial class LocalMusicView : UserControl
    {
        /// <summary>
        /// The view model comes from LocalMusicViewModel.GetInstance() rather than being created
        /// here, so ViewType and the song lists are whatever that instance already holds when this
        /// view is built.
        /// </summary>
        LocalMusicViewModel viewModel = LocalMusicViewModel.GetInstance();

        public LocalMusicView()
        {
            // The DataContext is set before InitializeComponent, so XAML bindings resolve against
            // the view model from the start.
            this.DataContext = viewModel;
            // The XAML root hooks Loaded.
            this.InitializeComponent();
        }

        #region TabControl和TabButton
        //当前选中的TabItem的index
        int CurrentIndex;
        //控制面板Count
        int PanelCount;
        /// <summary>
        /// 控制面板
        /// </summary>
        List<Panel> TabControls;
        /// <summary>
        /// TabItem按钮
        /// </summary>
        List<ZalteTec.Controls.LeftTabHeaderButton> TabHeaders;
        private void LocalMusicView_Loaded(object sender, RoutedEventArgs e)
        {
            // Panels and headers must stay in the same order: TabItem_Click takes a header's
            // position in TabHeaders and SetCurrentTab uses it as the index into TabControls.
            TabControls = new List<Panel>() { gridAll, gridArtist, gridAlbum, gridFile };
            TabHeaders = new List<ZalteTec.Controls.LeftTabHeaderButton>() { btnAll, btnArtist, btnAlbumn, btnFile };
            PanelCount = TabControls.Count;
            // Index 0 matches the all-songs panel, so a later switch to "All" returns early in
            // SetCurrentTab with no animation.
            CurrentIndex = 0;
            RegisterEvent();
            // Files picked before the view loaded have already set the view type; the tabs follow
            // it.
            Resume();
        }

        private void RegisterEvent()
        {
            btnAll.Click += TabItem_Click;
            btnArtist.Click += TabItem_Click;
            btnAlbumn.Click += TabItem_Click;
            btnFile.Click += TabItem_Click;
        }

        public async Task LoadData()
        {

            progressBar.Visibility = Visibility.Visible;
            await viewModel.Load();
            progressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 点击TabItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabItem_Click(object sender, RoutedEventArgs e)
        {
            LeftTabHeaderButton item = sender as LeftTabHeaderButton;
            // TabHeaders is null until Loaded runs, so calls made before then (such as from
            // PickFiles) change nothing here, not even ViewType.
            if (item == null || (TabHeaders == null))
            {
                return;
            }

            foreach (LeftTabHeaderButton header in TabHeaders)
            {
                header.IsCurrentTab = false;
            }
            item.IsCurrentTab = true;

            int index = TabHeaders.IndexOf(item);
            //设置选中控制面板
            SetCurrentTab(index);
            // Each header maps to one ViewType string, and any header other than the three named
            // ones falls back to "All"; PlayClick and Resume depend on these exact strings.
            if (btnArtist == item)
            {
                viewModel.ViewType = "Artist";

            }
            else if (btnAlbumn == item)
            {
                viewModel.ViewType = "Album";
            }
            else if (btnFile == item)
            {
                viewModel.ViewType = "File";
            }
            else
            {
                viewModel.ViewType = "All";
            }


        }

        /// <summary>
        /// 设置选中的TabItem
        /// </summary>
        /// <param name="index"></param>
        private void SetCurrentTab(int index)
        {



            // A repeat click on the current tab does nothing, and a header missing from TabHeaders
            // gives IndexOf -1, which is also ignored.
            if ((index == CurrentIndex) || (index < 0)) { return; }

            Panel lastPanel;
            Panel currentPanel;
            //方向向下
            Storyboard story = null;
            // The slide distance is the full root height, so panels move completely out of view;
            // for example, at height 600 the outgoing panel goes to 600 or -600 and the incoming
            // one starts at the opposite value.
            double height = LayoutRoot.ActualHeight;





            //判断动画方向，是向下还是向上
            if (index < CurrentIndex)
            {
                lastPanel = TabControls[CurrentIndex];
                currentPanel = TabControls[index];

                story = ToButtom_story;
                // Any run still in progress is stopped before the targets and values change, so
                // the new run starts from its beginning.
                story.Stop();

                // If the height is NaN, the To and From values from the previous run are kept.
                if (!double.IsNaN(height))
                {
                    CenterToButtom.To = height;
                    TopToCenter.From = -1 * height;
                }

                // The incoming panel must be visible before the slide starts, while the outgoing
                // one stays visible until the completion handler collapses it.
                currentPanel.Visibility = Visibility.Visible;
                //动画
                Storyboard.SetTarget(CenterToButtom, lastPanel);
                Storyboard.SetTarget(TopToCenter, currentPanel);
            }
            else
            {
                lastPanel = TabControls[CurrentIndex];
                currentPanel = TabControls[index];
               
                story = ToTop_story;
                story.Stop();
                if (!double.IsNaN(height))
                {
                    CenterToTop.To = -1 * height;
                    ButtomToCenter.From = height;
                }
                currentPanel.Visibility = Visibility.Visible;
                //动画
                Storyboard.SetTarget(CenterToTop, lastPanel);
                Storyboard.SetTarget(ButtomToCenter, currentPanel);
            }
            story.Begin();
            // CurrentIndex is updated only after the animation starts, and the completion handler
            // reads this new value to decide which panel stays visible.
            CurrentIndex = index;
        }

        private void ToTop_story_Completed(object sender, object e)
        {
            // Every panel except the current one is collapsed, which hides the panel that just
            // slid out.
            for (int i = 0; i < PanelCount; i++)
            {
                if (i != CurrentIndex)
                {
                    TabControls[i].Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region 专辑和歌手列表

        /// <summary>
        ///点击专辑或者歌手封面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Folder_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            Grid grid = sender as Grid;
            // A press on a cover only drills in while the album or artist tab is active; in any
            // other view type it does nothing.
            if ("Album" == viewModel.ViewType)
            {
                // The grid's Tag holds the album name, and a non-string Tag becomes an empty
                // selection instead of null.
                viewModel.SelectAlbum = grid.Tag as string ?? String.Empty;
                viewModel.ViewType = "Album";
                ChangeContent(true, listAlbum, AlbumView); 
            }
            else if (viewModel.ViewType == "Artist")
            {
                viewModel.SelectArtist = grid.Tag as string ?? String.Empty;
                viewModel.ViewType = "Artist";
                ChangeContent(true, listArtist, ArtistView);

            }


        }

        /// <summary>
        /// Stops the transition, swaps which element is visible, and points the move and fade
        /// animations at the newly shown element, so each switch replays the same storyboard on a
        /// different target; isExpand does not affect what happens.
        /// </summary>
        private void ChangeContent(bool isExpand, UIElement ShowContent, UIElement CollapseContent)
        {
            ChangeContent_story.Stop();
            CollapseContent.Visibility = Visibility.Collapsed;
            ShowContent.Visibility = Visibility.Visible;
            Storyboard.SetTarget(MoveContent_Animatin, ShowContent);
            Storyboard.SetTarget(OpacityShowContent_Animatin, ShowContent);
            ChangeContent_story.Begin();
        }

        /// <summary>
        /// 点击返回按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArtistBackButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the same pair as Folder_PointerPressed in reverse order, restoring the cover
            // grid and hiding the song list.
            ChangeContent(false, ArtistView, listArtist);
        }

        private void AlbumBackButton_Click(object sender, RoutedEventArgs e)
        {
            ChangeContent(false, AlbumView, listAlbum);
        }
        #endregion


        #region Media

        private void localPlayList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // The arguments go unused, so a double tap plays whatever PlayClick finds selected in
            // the current view's list.
            PlayClick(null, null);
        }

        private void PlayClick(object sender, RoutedEventArgs e)
        {
            SongInfo selectSong = null;
            // Only the list for the current ViewType is read; an unknown ViewType leaves
            // selectSong null, and that null is still passed to the view model before Play is
            // called.
            switch (viewModel.ViewType)
            {
                case "All":
                    selectSong = allPlayList.SelectedItem as SongInfo;
                    break;
                case "Album":
                    selectSong = albumPlaylist.SelectedItem as SongInfo;
                    break;
                case "Artist":
                    selectSong = artistPlaylist.SelectedItem as SongInfo;
                    break;
                case "File":
                    selectSong = filePlaylist.SelectedItem as SongInfo;
                    break;
                default:
                    break;
            }
            viewModel.SelectSong = selectSong;
            viewModel.Play();
        }

        /// <summary>
        /// 暂停按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PauseClick(object sender, RoutedEventArgs e)
        {
            viewModel.Pause();
        }

        private async void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            Button popupBtn = sender as Button;
            SongInfo song = popupBtn.Tag as SongInfo;
            PopupMenu menu = new PopupMenu();
            // The menu callbacks post their work to the UI dispatcher at high priority; RunAsync
            // is not awaited, so the menu call returns before the work runs.
            menu.Commands.Add(new UICommand("添加到我的列表", (o) => {
                this.Dispatcher.RunAsync(CoreDispatcherPriority.High,
                () => 
                {
                    viewModel.AddToPlayList(new List<SongInfo>() { song});
                 });
            }));
            menu.Commands.Add(new UICommand("从列表中删除",(o) => {
                this.Dispatcher.RunAsync(CoreDispatcherPriority.High,
                () =>
                {
                    viewModel.Delete(song);
                    // After a delete, the file list is shown only while FileSongList still has
                    // songs; otherwise the open-file panel takes its place.
                    if (viewModel.FileSongList != null && viewModel.FileSongList.Count > 0)
                    {
                        openBtnPanel.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        filePlaylist.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    }
                    else
                    {
                        filePlaylist.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        openBtnPanel.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    }
                });

            }));
            // The menu is placed against the button's screen rectangle.
            await menu.ShowForSelectionAsync(UIHelper.GetElementRect(popupBtn));
        }

        private async void DargLing_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            DragDropBehavior dargDrop = new DragDropBehavior();
            DataTemplate allowDropTemplate= UIHelper.GetResource("AllowDropTemplate") as DataTemplate;
            DataTemplate prohibitDropTemplate = UIHelper.GetResource("ProhibitDropTemplate") as DataTemplate;
            Grid gd = sender as Grid;
            SongInfo song = gd.Tag as SongInfo;
            // A drag starts only when the allow-drop template resource exists and the grid's Tag
            // holds a SongInfo; otherwise the press does nothing.
            if (allowDropTemplate != null && song != null)
            {
                DragParam param = new DragParam()
                {
                    AssociatedObject = gd,
                    AllowDropTemplate = allowDropTemplate,
                    DataContext = song,
                    DragData = song,
                    DragName = "DragSong",
                    ProhibitDropTemplate = prohibitDropTemplate,
                    Drop = SongDropped
                    
                };
                bool draged = false;
                if (param != null)
                {
                    draged = await dargDrop.DoDrag(param, e);
                }
                // When DoDrag reports no drag, the press counts as a plain tap and the item's
                // PlayBtn toggle is shown.
                if (!draged)
                {
                    ToggleTextControl playBtnToggle = gd.FindName("PlayBtn") as ToggleTextControl;
                    if (playBtnToggle != null)
                    {
                        playBtnToggle.Show();
                    } 
                }
            }
            
        }

        void SongDropped(object s, object data)
        {
            TargetElement te = s as TargetElement;
            // Drops on any target other than the element named "playgrid" are ignored; a drop
            // there makes the dragged song the selection and plays it.
            if (te.TargetName != "playgrid")
            {
                return;
            }
            viewModel.SelectSong = data as SongInfo;
            viewModel.Play();
        }
        #endregion Media

       

        public async void RefreshButton_Click(Button sender)
        {
            // The button stays disabled and the progress bar visible until the refresh finishes,
            // so a second refresh cannot start while one is running.
            sender.IsEnabled = false;
            progressBar.Visibility = Visibility.Visible;
            await viewModel.RefreshAsync();
            progressBar.Visibility = Visibility.Collapsed;
            sender.IsEnabled = true;
        }

        public async Task PlayFile(StorageFile file=null) {
            await viewModel.PlayAFile(file);
        }
        public async Task PickFiles(IReadOnlyList<IStorageItem> files=null) {
            bool? OpenSuccess =await viewModel.PickFiles(files);
            // A null result changes no visibility; true switches to the file tab and shows the
            // list, and false brings back the open-file panel.
            if (OpenSuccess == null)
                return;
            if (OpenSuccess.Value)
            {
                // A successful open switches to the file tab and shows the list in place of the
                // open-file panel. Before Loaded the tab click does nothing, so the view type is
                // set here too, for next and previous to go through the picked files.
                viewModel.ViewType = "File";
                TabItem_Click(btnFile, null);
                openBtnPanel.Visibility = Visibility.Collapsed;
                filePlaylist.Visibility = Visibility.Visible;
            }
            else if(OpenSuccess != null && OpenSuccess.Value==false)
            {
                filePlaylist.Visibility = Visibility.Collapsed;
                openBtnPanel.Visibility = Windows.UI.Xaml.Visibility.Visible;
            }
        }
        private async void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            await PickFiles();
        }
        public void Resume()
        {
            // Clicks the header that matches the stored ViewType, which animates to that tab and
            // writes the same ViewType back; an unrecognised value leaves the tabs as they are.
            switch (viewModel.ViewType)
            {
                case "All":
                    TabItem_Click(btnAll, null);
                    break;
                case "Album":
                    TabItem_Click(btnAlbumn, null);
                    break;
                case "Artist":
                    TabItem_Click(btnArtist, null);
                    break;
                case "File":
                    TabItem_Click(btnFile, null);
                    break;
            }
        }


    }
}
