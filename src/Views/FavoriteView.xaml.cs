/*
 * Code-behind for a favorites pane where a user signs in, browses favorite folders and their
 * songs, and plays, queues or drags songs. All state lives in the shared FavoriteViewModel
 * instance, which is also the DataContext. Handlers copy input into it and call its methods, and
 * it reports login results back through two callbacks installed on Loaded. Login runs through
 * LoginButton_Click, with an optional captcha step in CaptchaButton_Click, and OnLoginCompleted
 * then reveals the folder and song grids; Logout reverses those visibility changes. Pressing a
 * song row starts a drag that plays the song when dropped on the target named "playgrid", or shows
 * the row's play button when no drag happens.
 */
using System;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using ZalteTec.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using ZalteTec.Controls;
using ZalteTec.Controls.MessageBox;
using Windows.UI.Xaml.Media.Imaging;


using ZalteTec.Models;
using System.Collections.Generic;

using ZalteTec.Common.DragDrop;

namespace ZalteTec.Views
{
    public sealed partial class FavoriteView : UserControl
    {
        /// <summary>
        /// The shared FavoriteViewModel, also the view's DataContext.
        /// </summary>
        private FavoriteViewModel viewModel = FavoriteViewModel.GetInstance();

        public FavoriteView()
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already find the view model.
            this.DataContext = viewModel;
            this.InitializeComponent();
        }

        private void FavoriteView_Loaded(object sender, RoutedEventArgs e)
        {
            // The callbacks are assigned with = rather than +=, so a second Loaded replaces them
            // instead of stacking duplicate handlers.
            RegisterEvent();
        }

        private void RegisterEvent()
        {
            // Runs after Login or LoginWithCaptcha. The spinner is hidden in both outcomes; on
            // success the login panel gives way to the folder and song grids, otherwise the form
            // stays up with a failure message.
            viewModel.OnLoginCompleted = (o, e) =>
            {
                progressBar.Visibility = Visibility.Collapsed;
                if (viewModel.loginHelper.Logined)
                {
                    loginPanel.Visibility = Visibility.Collapsed;
                    this.FolderGrid.Visibility = Visibility.Visible;
                    this.FavoriteMusicListGrid.Visibility = Visibility.Visible;
                    tbLoginMsg.Text = string.Empty;
                }
                else
                {
                    tbLoginMsg.Text = "登录失败";
                }
            };

            // Swaps the credential form for the captcha form and clears any captcha text left from
            // an earlier attempt.
            viewModel.OnLoginNeedCaptcha = (o, args) =>
            {
                tbCaptcha.Text = string.Empty;

                gridLogin.Visibility = Visibility.Collapsed;
                gridCaptcha.Visibility = Visibility.Visible;
                progressBar.Visibility = Visibility.Collapsed;
            };
        }

        private void FavoriteFolderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var folder = FavoriteFolderList.SelectedItem as FavoriteFolder;
            // SelectedItem is null when the selection is cleared, so no folder load is started
            // without a folder.
            if (folder == null) return;
            viewModel.SelectFolder = folder;
            viewModel.GetMusicInFolder();
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must contain non-whitespace text; otherwise a message is shown and the
            // view model is not touched.
            if (string.IsNullOrWhiteSpace(tbAcount.Text) ||
                 string.IsNullOrWhiteSpace(tbPassword.Password))
            {
                tbLoginMsg.Text = "用户名或密码不能为空";
                return;
            }
            viewModel.UserId = tbAcount.Text;
            viewModel.Password = tbPassword.Password;
            viewModel.Login();
            // The spinner shown here is hidden again by OnLoginCompleted or OnLoginNeedCaptcha.
            progressBar.Visibility = Visibility.Visible;
            tbLoginMsg.Text = "登录中...";
        }

        private void tbPassword_KeyUp(object sender, Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key != Windows.System.VirtualKey.Enter) return;
            // Enter in the password box reuses the button logic; the null sender and args are
            // never read by that handler.
            LoginButton_Click(null, null);
        }

        private void CancelLogin_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the captcha step to the credential form and hides the spinner.
            viewModel.loginHelper.CancelLogin();
            gridLogin.Visibility = Visibility.Visible;
            gridCaptcha.Visibility = Visibility.Collapsed;
            progressBar.Visibility = Visibility.Collapsed;
        }


        private void CaptchaButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty captcha is ignored silently, with no message, unlike the credential check.
            if (string.IsNullOrWhiteSpace(tbCaptcha.Text))
            {
                return;
            }
            viewModel.LoginWithCaptcha(tbCaptcha.Text);
            progressBar.Visibility = Visibility.Visible;
        }

        private void tbCaptcha_KeyUp(object sender, Windows.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key != Windows.System.VirtualKey.Enter) return;
            CaptchaButton_Click(null, null);
        }

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddFolder();
        }

        private void DelFolder_Click(object sender, RoutedEventArgs e)
        {
            var folder = FavoriteFolderList.SelectedItem as FavoriteFolder;
            if (folder == null) return;
            ZalteTec.Controls.MessageBox.MessageBox.Show(string.Format("你确定要删除 {0} 吗", folder.name), null);
        }

        async private void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The song comes from the Tag of the button that was clicked and is captured by the
            // menu command below.
            var song = btn.Tag as SongInfo;
            PopupMenu menu = new PopupMenu();
            menu.Commands.Add(new UICommand("添加到我的列表",
                delegate(IUICommand o)
                {
                    // The command marshals back onto the UI dispatcher before touching the view
                    // model; RunAsync is not awaited, so the callback returns at once.
                    this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        viewModel.AddToPlayList(new List<SongInfo> { song });
                    });
                }));
            // The menu is positioned over the rectangle of the clicked button.
            await menu.ShowForSelectionAsync(UIHelper.GetElementRect(btn));

        }
        private void ItemGrid_DoubleTapped(object sender, Windows.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
        {
            // A double-tap plays whatever row is currently selected in the list.
            PlayClick(null, null);
        }
        private void PlayClick(object sender, RoutedEventArgs e)
        {
            // If nothing is selected, SelectSong is set to null before Play is called.
            viewModel.SelectSong = FavoriteMusicList.SelectedItem as SongInfo;
            viewModel.Play();
        }
        private void PauseClick(object sender, RoutedEventArgs e)
        {
            viewModel.Pause();
        }

        public void Logout()
        {
            // Restores the pre-login layout: folder and song grids hidden, credential form shown,
            // captcha form hidden.
            viewModel.loginHelper.Logout();
            this.FolderGrid.Visibility = Visibility.Collapsed;
            this.FavoriteMusicListGrid.Visibility = Visibility.Collapsed;
            gridLogin.Visibility = Visibility.Visible;
            gridCaptcha.Visibility = Visibility.Collapsed;
            this.loginPanel.Visibility = Visibility.Visible;
        }

        async private void Grid_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // A new DragDropBehavior is created for each press.
            DragDropBehavior behavior = new DragDropBehavior();
            
            var allowDropTemplate = UIHelper.GetResource("AllowDropTemplate") as DataTemplate;
            var prohibitDropTemplate = UIHelper.GetResource("ProhibitDropTemplate") as DataTemplate;
            Grid grid = sender as Grid;
            SongInfo song = grid.Tag as SongInfo;
            // A drag needs both the allow-drop template and a song in the row's Tag; the
            // prohibit-drop template may be null.
            if (allowDropTemplate != null && song != null)
            {
                
                    DragParam dragParam = new DragParam()
                    {
                        AssociatedObject = grid,
                        AllowDropTemplate = allowDropTemplate,
                        DataContext = song,
                        DragData = song,
                        DragName = "DragSong",
                        ProhibitDropTemplate = prohibitDropTemplate,
                        Drop = (s, data) =>
                        {
                            var target = s as TargetElement;
                            // Drops on any target other than "playgrid" are ignored.
                            if (target.TargetName != "playgrid") return;
                            viewModel.SelectSong = data as SongInfo;
                            viewModel.Play();
                        }
                    };


                    bool dragged = false;
                    if (dragParam != null)
                        dragged = await behavior.DoDrag(dragParam, e);

                    // When DoDrag reports no drag, the press is treated as a tap, and the row's
                    // PlayBtn control, found by name, is shown.
                    if (dragged != true)
                    {
                        var pb = (grid.FindName("PlayBtn") as ZalteTec.Controls.ToggleTextControl);
                        if (pb != null)
                        {
                            pb.Show();
                            return;
                        }
                    }
                
            }
        }
    }
}
