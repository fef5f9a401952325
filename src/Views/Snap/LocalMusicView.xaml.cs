/*
 * Snapped view of the local music library, bound to the shared local music view model. LoadData
 * shows a progress bar while the view model loads, a double tap plays the tapped song, and the
 * combo box switches between a music grid and a file grid. Resume restores the combo box and grid
 * from the view model's ViewType.
 */
using System;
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
using ZalteTec.ViewModels;
using ZalteTec.Models;
using Windows.Storage.Pickers;
using Windows.Storage;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace ZalteTec.Views.Snap
{
    public sealed partial class LocalMusicView : UserControl
    {
        private LocalMusicViewModel viewModel=LocalMusicViewModel.GetInstance();

        public LocalMusicView()
        {
			this.DataContext=viewModel;

			this.InitializeComponent();            
        }

		public async void LoadData()
		{
			this.progressBar.Visibility = Windows.UI.Xaml.Visibility.Visible;
			// The progress bar stays visible until Load completes.
			await viewModel.Load();
			this.progressBar.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
		}

		private void localPlayList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
		{
			var element=sender as FrameworkElement;
			// SelectSong must be set before Play, and it comes from the tapped element's Tag.
			viewModel.SelectSong = element.Tag as SongInfo;
			viewModel.Play();
		}

		private void cbMusicType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Returns early if the combo box field is not yet assigned or nothing is selected.
			if (this.cbMusicType == null || this.cbMusicType.SelectedItem == null)
				return;
			var cb = this.cbMusicType.SelectedItem as ComboBoxItem;
			// ViewType is read from the selected item's Tag string.
			viewModel.ViewType = cb.Tag.ToString();
			if (viewModel.ViewType == "All"
				|| viewModel.ViewType == "Album"
				|| viewModel.ViewType == "Artist")
			{
				// Album and Artist are stored as All, so a Tag of "Artist" ends with ViewType
				// "All" and the music grid shown; Tags other than these four change ViewType but
				// neither grid.
				viewModel.ViewType = "All";
				this.FileGrid.Visibility = Visibility.Collapsed;
				this.musicGrid.Visibility = Visibility.Visible;
			}
			else if (viewModel.ViewType == "File")
			{

				viewModel.ViewType = "File";
				this.musicGrid.Visibility = Visibility.Collapsed;
				this.FileGrid.Visibility = Visibility.Visible;
			}
		}

		public void Resume()
		{
			if (viewModel.ViewType=="All"
				||viewModel.ViewType=="Album"
				|| viewModel.ViewType == "Artist")
			{
				viewModel.ViewType = "All";
				// Setting SelectedIndex can raise cbMusicType_SelectionChanged, which then sets
				// ViewType again from the chosen item's Tag.
				this.cbMusicType.SelectedIndex = 0;
				this.FileGrid.Visibility = Visibility.Collapsed;
				this.musicGrid.Visibility = Visibility.Visible;
			}
			else if (viewModel.ViewType=="File")
			{
				// ViewType values outside the checked ones leave the combo box and both grids as
				// they are.
				this.cbMusicType.SelectedIndex = 1;
				this.musicGrid.Visibility = Visibility.Collapsed;
				this.FileGrid.Visibility = Visibility.Visible;
			}
		}



		
    }
}
