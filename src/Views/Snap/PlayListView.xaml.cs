/*
 * A playlist panel bound to the shared PlayListViewModel instance. It loads data on Loaded and
 * again whenever MainView calls LoadData on a tab switch. Double-tapping a row plays the selected
 * song, and the folder combo box sets the view model's selected folder.
 */
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using ZalteTec.Common;
using ZalteTec.ViewModels;
using ZalteTec.Models;
using Windows.UI.Xaml.Input;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml.Media.Animation;

// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上有介绍

namespace ZalteTec.Views.Snap
{
    public sealed partial class PlayListView : UserControl
    {
        PlayListViewModel viewModel = PlayListViewModel.GetInstance();

        public PlayListView()
        {
            this.DataContext = viewModel;
            this.InitializeComponent();
            this.Loaded += PlayListView_Loaded;
        }

        void PlayListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded; MainView also calls LoadData when the MyPlayList tab is
            // chosen.
            LoadData();
        }

        public void LoadData()
        {
            viewModel.Load();
        }

        private void MyPlayList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // If nothing is selected or the item is not a SongInfo, SelectSong becomes null before
            // Play is called.
            viewModel.SelectSong = MyPlayList.SelectedItem as SongInfo;
            viewModel.Play();
        }

        private void cbMusicType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when the combo box is missing or its selection was cleared, so SelectFolder
            // is never set to null here.
            if (cbMusicType == null || cbMusicType.SelectedItem == null)
                return;

            viewModel.SelectFolder = cbMusicType.SelectedItem as FolderModel;
        }
    }
}
