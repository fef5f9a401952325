/*
 * Search page that drives the shared search view model: it runs searches from the button or the
 * Enter key, offers a per-song popup menu for downloading or adding to the play list, and sends
 * navigation messages through Messenger. Any view model property change refreshes the message and
 * progress bar visibility.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using ZalteTec.Common;
using Windows.UI.Popups;
using ZalteTec.Models;
using ZalteTec.ViewModels;

namespace ZalteTec.Views
{
    public sealed partial class SearchView : UserControl
    {
        /// <summary>
        /// Comes from GetInstance, so this view shares its search state with any other user of that
        /// instance.
        /// </summary>
        private SearchViewModel viewModel = SearchViewModel.GetInstance();

        public SearchView()
        {
			// Set before InitializeComponent so bindings find the view model when the XAML loads.
			this.DataContext = viewModel;
			
            this.InitializeComponent();
            // Runs on every property change, whichever property changed, and recomputes both
            // visibilities.
            viewModel.PropertyChanged += (o, e) =>
            {
                tbMsg.Visibility = viewModel.IsShowMsg ? Visibility.Visible : Visibility.Collapsed;
                progressBar.Visibility = viewModel.IsSearchCompleted ? Visibility.Collapsed : Visibility.Visible;
            };
        }

		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			// Blank or whitespace-only text starts no search and leaves the previous keyword in
			// place.
			if (string.IsNullOrWhiteSpace(tbSearch.Text))
				return;
			viewModel.Keyword = tbSearch.Text;
			viewModel.Search();
		}

		private void SearchTextBox_KeyUp(object sender, KeyRoutedEventArgs e)
		{
			if (e.Key == Windows.System.VirtualKey.Enter)
			{
				viewModel.Keyword = tbSearch.Text;
				// Passing nulls works because btnSearch_Click reads only tbSearch, not its
				// arguments.
				btnSearch_Click(null, null);
			}
		}

		private async void btnPopup_Click(object sender, RoutedEventArgs e)
		{
			var btn = sender as Button;
			// The song comes from the button's Tag, so each item's button must carry its SongInfo.
			var song = btn.Tag as SongInfo;

			var menu = new PopupMenu();
			menu.Commands.Add(new UICommand("下载", (o) =>
			{
				// The command callback may run off the UI thread, so the view model call is
				// dispatched to the button's dispatcher; the returned operation is not awaited.
				btn.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
				{
					viewModel.DownloadSong(song);
				});
			}));
			menu.Commands.Add(new UICommand("添加到我的列表", (o) =>
			{
				btn.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
				{
					viewModel.AddToPlayList(new List<SongInfo> { song }, false);
				});
			}));

			// Shows the menu next to the button's on-screen rectangle.
			await menu.ShowForSelectionAsync(UIHelper.GetElementRect(btn));
		}

		private void searchList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
		{
			
		}

		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			Messenger.Send(this, "BackToView", null);
		}

		private void ItemGridView2_ItemClick_1(object sender, ItemClickEventArgs e)
		{
			var info = e.ClickedItem as SongInfo;
			if (info == null) return;

			// Unlike the popup menu command, this passes true, then the page asks to switch to the
			// MyPlayList view.
			viewModel.AddToPlayList(new List<SongInfo> { info }, true);

			Messenger.Send(this, "GoToView", "MyPlayList");
		}

		private void ItemGridView2_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
		{
			// Reads SelectedItem rather than the event arguments; clearing the selection yields
			// null and does nothing.
			var info = this.ItemGridView2.SelectedItem as SongInfo;
			if (info == null) return;
			viewModel.AddToPlayList(new List<SongInfo>{info},true);

			Messenger.Send(this, "GoToView","MyPlayList");
		}
    }
}
