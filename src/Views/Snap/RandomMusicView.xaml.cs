/*
 * An online music browser with two states: a tile grid of music types and a right-hand song list.
 * The handlers switch the visibility of the two grids and mirror the state in
 * viewModel.IsShowList. The combo box chooses an OnlineType, which is parsed from the item's Tag,
 * stored on the view model and used to fetch types. Resume, called from MainView.InitLayout,
 * restores the grids and the combo selection from the view model without refetching.
 * Double-tapping a song plays it, and pressing the list starts a drag.
 */
using ZalteTec.Common.DragDrop;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.ViewModels;
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上有介绍

namespace ZalteTec.Views.Snap
{
    public sealed partial class RandomMusicView : UserControl
    {
        RandomMusicViewModel viewModel = RandomMusicViewModel.GetInstance();

        public RandomMusicView()
        {
            this.DataContext = viewModel;
            this.InitializeComponent();

            this.Loaded += RandomMusicView_Loaded;
        }

        void RandomMusicView_Loaded(object sender, RoutedEventArgs e)
        {
            // The shared view model loads again on every Loaded.
            viewModel.Load();
        }

        private void RemotePlayList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // A missing or non-SongInfo selection leaves SelectSong null before Play.
            viewModel.SelectSong = RemotePlayList.SelectedItem as SongInfo;
            viewModel.Play();
        }

        #region Grid_PointerPressed

        /// <summary>
        /// Dragging takes the view model's selected song, not the item under the pointer.
        /// </summary>
        async private void Grid_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // AllowDropTemplate is looked up by key on each press; the as-cast gives null if the
            // resource is not a DataTemplate.
            DragParam param = new DragParam
           {
               AssociatedObject = sender as FrameworkElement,
               AllowDropTemplate = UIHelper.GetResource("AllowDropTemplate") as DataTemplate,
               DataContext = viewModel.SelectSong,
               DragData = viewModel.SelectSong,
               DragName = DragKeys.DragSong
           };

            // A new DragDropBehavior is created for each press and awaited inside this async void
            // handler.
            await new DragDropBehavior().DoDrag(param, e);
        }

        #endregion

        #region 在线歌单ItemGrid相关的事件

        //当双击事件的时候
        private void ItemGridView_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Shows the song list without changing CurrentMusicType, unlike the item click handler
            // below.
            tileGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            rightGrid.Visibility = Windows.UI.Xaml.Visibility.Visible;
            viewModel.IsShowList = true;
        }

        private void ItemGridView_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            tileGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            rightGrid.Visibility = Windows.UI.Xaml.Visibility.Visible;
            viewModel.IsShowList = true;

            // The as-cast sets CurrentMusicType to null if the clicked item is not a
            // RandMusicType.
            viewModel.CurrentMusicType = e.ClickedItem as RandMusicType;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            rightGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            tileGrid.Visibility = Windows.UI.Xaml.Visibility.Visible;
            // IsShowList is kept in step with the grids so Resume can rebuild this state later.
            viewModel.IsShowList = false;
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.GetRandomMusic(true, false);
        }

        #endregion

        /// <summary>
        /// 当combox更改选择的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when the combo box is not yet available or has no selection.
            if (cbMusicType == null || cbMusicType.SelectedItem == null)
                return;

            ComboBoxItem selectedItem = cbMusicType.SelectedItem as ComboBoxItem;

            //也就是说，下面的tag保存着OnlineType
            OnlineType tag;
            // The Tag holds the OnlineType name as text. On a failed parse, tag keeps the enum's
            // zero value, and that value is still stored and fetched.
            Enum.TryParse(selectedItem.Tag.ToString(), out tag);
            viewModel.SelectBigType = tag;

            //刷新视图
            viewModel.GetRandomTypes(tag);
        }


        /// <summary>
        /// Reuses the click handlers with null arguments to flip the grids only when their
        /// visibility disagrees with IsShowList.
        /// </summary>
        public void Resume()
        {
            //状态还原
            if (viewModel.IsShowList && rightGrid.Visibility == Windows.UI.Xaml.Visibility.Collapsed)
                ItemGridView_DoubleTapped(null, null);
            else if (!viewModel.IsShowList && rightGrid.Visibility == Windows.UI.Xaml.Visibility.Visible)
                BackButton_Click(null, null);


            //恢复下拉列表
            cbMusicType.SelectionChanged -= ComboBox_SelectionChanged;
            // SelectionChanged is detached just above, so setting SelectedIndex here does not
            // parse the tag or call GetRandomTypes. DianTai maps to index 0, PaiHang to 1 and
            // ZhuanTi to 2; any other value leaves the selection unchanged.
            switch (viewModel.SelectBigType)
            {
                case OnlineType.DianTai:
                    cbMusicType.SelectedIndex = 0;
                    break;
                case OnlineType.PaiHang:
                    cbMusicType.SelectedIndex = 1;
                    break;
                case OnlineType.ZhuanTi:
                    cbMusicType.SelectedIndex = 2;
                    break;
                default:
                    break;
            }
            // Reattached after the restore, so later choices by the user fetch types again.
            cbMusicType.SelectionChanged += ComboBox_SelectionChanged;

            //小磁贴视图
            viewModel.FlushRandMusicTypes();
        }
    }
}
