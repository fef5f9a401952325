/*
 * Shows the playlist and its folders, and passes user actions to the shared PlayListViewModel
 * instance that it also binds as its data context. Songs are played by double-tap, by the play
 * button, or by dragging a song onto the drop target named "playgrid"; each of these sets the view
 * model's SelectSong and then calls Play. Folders are added through an input panel and deleted
 * after a confirmation. Songs move into a folder when dropped on that folder's grid, which
 * registers itself as a drop target when it loads.
 */
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI;
using Windows.UI.Xaml.Media;
using ZalteTec.Controls;
using Windows.UI.Xaml.Media.Animation;
using ZalteTec.Controls.MessageBox;
using ZalteTec.ViewModels;
using Windows.UI.Popups;
using Windows.Storage;
using ZalteTec.Models;
using ZalteTec.Common;
using ZalteTec.Common.DragDrop;
using System;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml;


namespace ZalteTec.Views
{
    public sealed partial class PlayListView : UserControl
    {
        /// <summary>
        /// Every handler below assumes it is set before use.
        /// </summary>
        PlayListViewModel viewModel = PlayListViewModel.GetInstance();

        public PlayListView()
        {
            this.DataContext = viewModel;
            this.InitializeComponent();
            // Load runs on every Loaded event, not just once, so the view model reloads whenever
            // the control raises Loaded again.
            this.Loaded += PlayListView_Loaded;
        }

        public void LoadData()
        {
            viewModel.Load();
        }

        private void PlayListView_Loaded(object sender, RoutedEventArgs e)
        {
            LoadData();
        }

        private void MyPlayList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Reuses the play button handler; the null arguments are harmless because PlayClick
            // reads neither sender nor args.
            PlayClick(null, null);
        }

        private void PlayClick(object sender, RoutedEventArgs e)
        {
            // The "as" cast yields null when nothing is selected or the item is not a SongInfo,
            // and that null is passed on to the view model.
            viewModel.SelectSong = MyPlayList.SelectedItem as SongInfo;
            viewModel.Play();
        }

        private void PauseClick(object sender, RoutedEventArgs e)
        {
            viewModel.Pause();
        }

        private async void btnPopup_Click(object sender, RoutedEventArgs e)
        {
			
            var songInfoBtn = sender as Button;
            // The song comes from the pressed button's Tag, not from the list selection, so the
            // menu acts on that button's row even when another row is selected.
            var song = songInfoBtn.Tag as SongInfo;
            var popup = new PopupMenu();
            popup.Commands.Add(new UICommand("删除", o =>
            {
                // The deletion is queued on this control's dispatcher at high priority instead of
                // running directly inside the command callback.
                Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.High, () =>
                {
                    viewModel.DeleteFromPlayList(song);
                });
            }));            
            // The menu is placed against the button's rectangle; the await completes once the menu
            // is dismissed.
            await popup.ShowForSelectionAsync(UIHelper.GetElementRect(songInfoBtn));
        }

        public void AddFolder_Click()
        {
            var inputPanel = new InputPanel
            {
                Title = "请输入列表名",
                InputText = "新建列表"
            };            
            var box=MessageBox.Show(inputPanel, null);
            // The close handler is attached after Show returns, because it needs the box handle to
            // close the dialog.
            inputPanel.CloseHander = (result) =>
            {
                if (result.Value)
                {
                    string message = string.Empty;
                    // When the name is rejected, CanAddFolder fills message through ref. Returning
                    // early keeps the box open with that message shown, so the user can correct
                    // the name. Both a cancel and a successful add fall through to Close.
                    if (!viewModel.CanAddFolder(inputPanel.InputText, ref message))
                    {
                        inputPanel.Message = message;
                        return;
                    }
                    viewModel.AddFolder(inputPanel.InputText);
                }
                MessageBox.Close(box);
            };
        }

        public void DelFolder_Click()
        {
            MessageBox.Show("将会删除选中列表下所有歌曲,确定删除?", (confirm) =>
            {
                // Only a confirmed answer deletes.
                if (confirm.Value)
                {
                    viewModel.DeleteFolder(null);

                }
            });
        }

       private void SongDropped(object s, object data)
        {
            var sender = s as TargetElement;//drop 锁定的dropElement
            // Any target accepting "DragSong" may call this; only "playgrid" plays, and folder
            // grids supply their own Drop.
            if(sender.TargetName!="playgrid")
            return;
            viewModel.SelectSong = data as SongInfo;
            viewModel.Play();
        }

        private async void Grid_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            var dragWrapper = new DragDropBehavior();
            var allowDragTemplate = UIHelper.GetResource("AllowDropTemplate") as DataTemplate;
            var prohibitDragTemplate = UIHelper.GetResource("ProhibitDropTemplate") as DataTemplate;
            var element = sender as Grid;
            var song = element.Tag as SongInfo;
            // No drag starts unless the allow template resolves and the pressed grid's Tag holds a
            // SongInfo.
            if (allowDragTemplate == null||song==null)
            {
                return;
            }
            var param = new DragParam
            {
                AssociatedObject = element,
                AllowDropTemplate = allowDragTemplate,
                DataContext = song,
                DragData = song,
                DragName = "DragSong",
                ProhibitDropTemplate = prohibitDragTemplate,
                Drop = SongDropped
            };
            bool dragd = false;
            if (param != null)
            {
                dragd = await dragWrapper.DoDrag(param, e);
            }
            // When DoDrag returns false, the press counts as a plain press and the row's PlayBtn
            // is shown instead.
            if (!dragd)
            {
                var playbtn = element.FindName("PlayBtn") as ToggleTextControl;
                if (playbtn != null)
                {
                    playbtn.Show();
                }
            }
        }
    

        private void FolderGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // This template comes from this control's own Resources, while the song drag templates
            // come from UIHelper.GetResource.
            var allowDragTemplate = Resources["AllowDropFolderTemplate"] as DataTemplate;
            var element = sender as Grid;
            var folder = element.Tag as FolderModel;
            var target = new TargetElement
            {
                DragName = "DragSong",
                Target = element,
                Drop = (s, data) =>
                    {
                        var song = data as SongInfo;
                        // data is the DragData set in Grid_PointerPressed, and the folder is
                        // identified by its Name.
                        viewModel.MoveToFolder(folder.Name, song);

                    },
                DropEnter = null,
                DropLeave = null,
                AllowDropTemplate = allowDragTemplate
            };
            DragDropHelper.AddDropHandler(target);
        }
      
    }
}
