/*
 * Connects a shared singleton view model to three left tab buttons, a remote song list, a
 * collapsible right column and dragging of songs. On Loaded it builds the tab list, subscribes its
 * handlers and calls viewModel.Load. A tab click parses the button's Tag into an OnlineType and
 * asks the view model for that category's types. A song plays on double tap, from the play button,
 * or when its row is dropped on the element named "playgrid". Resume restores the highlighted tab
 * from viewModel.SelectBigType and does nothing until Loaded has filled TabHeaders.
 */
using ZalteTec.Common.DragDrop;
using ZalteTec.Controls;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.ViewModels;
using System;
using System.Collections.Generic;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;

namespace ZalteTec.Views
{
    public sealed partial class RandomMusicView : UserControl
    {
        /// <summary>
        /// Every handler below dereferences it.
        /// </summary>
        RandomMusicViewModel viewModel = RandomMusicViewModel.GetInstance();
        /// <summary>
        /// Stays null until Loaded runs, which is why Resume checks it before use.
        /// </summary>
        List<LeftTabHeaderButton> TabHeaders;

        public RandomMusicView()
        {
            // Assigned before the XAML loads, so the view's elements inherit the view model as
            // their data context.
            this.DataContext = viewModel;
            // The XAML root hooks Loaded.
            this.InitializeComponent();
        }

        private void RandomMusicView_Loaded(object sender, RoutedEventArgs e)
        {
            // Built before the click handlers are attached, because TabItem_Click iterates this
            // list.
            TabHeaders = new List<LeftTabHeaderButton>() { btnDianTai, btnPaihang, btnZhuanTi };
            RegisterEvent();
            viewModel.Load();
        }        

        private void RegisterEvent()
        {
            btnDianTai.Click += TabItem_Click;
            btnPaihang.Click += TabItem_Click;
            btnZhuanTi.Click += TabItem_Click;
            viewModel.MusicListSourceChanged += viewModel_MusicListSourceChanged;
        }

        void viewModel_MusicListSourceChanged(object sender, EventArgs e)
        {
            // ScrollIntoView needs an item, so an empty list is skipped; otherwise the view jumps
            // back to the first song after each source change.
            if (RemotePlayList.Items.Count > 0)
            {
                RemotePlayList.ScrollIntoView(RemotePlayList.Items[0]);
            }
        }

        private void TabItem_Click(object sender, RoutedEventArgs e)
        {
            var tab = sender as LeftTabHeaderButton;
            if (tab == null)
            {
                return;
            }
            // Clearing every header before marking the sender leaves exactly one tab current.
            foreach (var item in TabHeaders)
            {
                item.IsCurrentTab = false;
            }
            tab.IsCurrentTab = true;

            OnlineType onlineType;
            // The Tag text must match an OnlineType member name, for example "PaiHang" gives
            // OnlineType.PaiHang. If parsing fails, onlineType keeps its default value and is
            // still sent on.
            Enum.TryParse<OnlineType>(tab.Tag.ToString(), out onlineType);
            viewModel.SelectBigType = onlineType;
            viewModel.GetRandomTypes(onlineType);
        }        

        private void RemotePlayList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // The "as" cast yields null when nothing is selected or the item is not a SongInfo.
            viewModel.SelectSong = RemotePlayList.SelectedItem as SongInfo;
            viewModel.Play();
        }

        private void PlayClick(object sender, RoutedEventArgs e)
        {
            viewModel.SelectSong = RemotePlayList.SelectedItem as SongInfo;
            viewModel.Play();
        }

        private void PauseClick(object sender, RoutedEventArgs e)
        {
            viewModel.Pause();
        }

        private void ItemGridView_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Acts only while the right column is collapsed to zero width. Checking the toggle
            // opens it through OpenClose_Checked, and the pressed tile's RandMusicType becomes
            // current. A press while the column is already open does nothing.
            if (rightGridCol.Width.Value == 0)
            {
                BtnOpenClose.IsChecked = true;
                Grid g = sender as Grid;
                viewModel.CurrentMusicType = g.Tag as RandMusicType;
            }
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.GetRandomMusic(true, false);
        }


        private async void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            SongInfo song = btn.Tag as SongInfo;
            PopupMenu menu = new PopupMenu();

            // The command callback captures the song from the button's Tag and queues the add on
            // the UI dispatcher at high priority without awaiting it.
            menu.Commands.Add(new UICommand("添加到我的列表", o =>
            {
                Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.High,
          new Windows.UI.Core.DispatchedHandler(() =>
          {
              viewModel.AddToPlayList(new List<SongInfo> { song });
          }));
            }));
            // The menu is placed against the button's on-screen rectangle.
            await menu.ShowForSelectionAsync(UIHelper.GetElementRect(btn));
        }

        private void OpenClose_Checked(object sender, RoutedEventArgs e)
        {
            // The visual state only changes the toggle's look; the column widths are set in
            // OpenCloseList.
            VisualStateManager.GoToState(BtnOpenClose, "Open", true);
            OpenCloseList();
        }
        private void OpenClose_Unchecked(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(BtnOpenClose, "Close", true);
            OpenCloseList();
        }

        private void OpenCloseList()
        {
            if (BtnOpenClose.IsChecked == true)
            {
                // Star sizing splits the width 45/55, so on a 1000-pixel-wide grid the right
                // column gets 450 pixels. ItemGridView_PointerPressed treats a right width of 0 as
                // closed.
                rightGridCol.Width = new GridLength(0.45, GridUnitType.Star);
                leftGridCol.Width = new GridLength(0.55, GridUnitType.Star);
            }
            else
            {
                rightGridCol.Width = new GridLength(0, GridUnitType.Star);
                leftGridCol.Width = new GridLength(1, GridUnitType.Star);
            }
            // The type list is refreshed after every resize, whether the column opens or closes.
            viewModel.FlushRandMusicTypes();
        }

        private async void Grid_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            var behavior = new DragDropBehavior();
            Grid border = sender as Grid;
            SongInfo song = border.Tag as SongInfo;
            var param = GetDragParam(border, song);
            // A null result means no template resource or no SongInfo in the Tag, and then no drag
            // starts.
            if (param != null)
            {
                // DoDrag yields false when the press did not become a drag; the row's play button
                // is then shown again.
                bool dragged = await behavior.DoDrag(param, e);
                // When DoDrag yields false, the row's play button is shown again.
                if (!dragged)
                {
                    //还原按钮状态
                    ToggleTextControl play = border.FindName("PlayBtn") as ToggleTextControl;
                    if (play != null)
                    {
                        play.Show();
                    }
                }
            }
        }
        /// <summary>
        /// 刷新当前页面状态
        /// </summary>
        public void Resume()
        {
            if (TabHeaders == null)
            {
                return;
            }
            foreach (var item in TabHeaders)
            {
                item.IsCurrentTab = false;
            }
            // An OnlineType other than these three leaves no tab highlighted.
            switch (viewModel.SelectBigType)
            {
                case OnlineType.DianTai:
                    btnDianTai.IsCurrentTab = true;
                    break;
                case OnlineType.PaiHang:
                    btnPaihang.IsCurrentTab = true;
                    break;
                case OnlineType.ZhuanTi:
                    btnZhuanTi.IsCurrentTab = true;
                    break;
                default:
                    break;
            }
            viewModel.FlushRandMusicTypes();
        }

        #region 
        /// <summary>
        /// 根据操作UI的拖动指示符
        /// </summary>
        private DragParam GetDragParam(FrameworkElement element, SongInfo song)
        {
            var DragDataTemplate = UIHelper.GetResource("AllowDropTemplate") as DataTemplate;
            // Only the allow template and the song are required; the prohibit template may be
            // null.
            if (DragDataTemplate == null || song == null)
            {
                return null;
            }
            var DragProhibitTemplate = UIHelper.GetResource("ProhibitDropTemplate") as DataTemplate;

            var result = new DragParam()
            {
                AssociatedObject = element,
                AllowDropTemplate = DragDataTemplate,
                DataContext = song,
                DragData = song,
                DragName = "DragSong",
                ProhibitDropTemplate = DragProhibitTemplate,
                Drop = (s, data) =>
                {
                    //限制只能拖到页面下方播放按钮上
                    var t = s as TargetElement;
                    // Drops on any other target are ignored; only the element named "playgrid"
                    // selects and plays the dropped song.
                    if (t.TargetName != "playgrid")
                    {
                        return;
                    }
                    viewModel.SelectSong = data as SongInfo;
                    viewModel.Play();
                }
            };
            return result;
        }

        #endregion


        private void Grid_Tapped_1(object sender, TappedRoutedEventArgs e)
        {

        }

    }
}
