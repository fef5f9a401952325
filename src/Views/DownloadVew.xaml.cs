/*
 * A user control with two panels, cache and download, switched by tab buttons with a vertical
 * slide animation, plus a popup menu for each download task. The view model is set as DataContext
 * before InitializeComponent, so bindings find it when the XAML is built. On Loaded, the panel and
 * header lists are built in matching order, the click handlers are hooked up and the data is
 * loaded. SetCurrentTab picks a storyboard by direction, points its two animations at the outgoing
 * and incoming panels, and then records the new index. ToTop_story_Completed then collapses every
 * panel except the current one.
 */
using ZalteTec.Controls.MessageBox;
using ZalteTec.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace ZalteTec.Views
{
    public sealed partial class DownloadVew : UserControl
    {
        /// <summary>
        /// Index shared by TabControls and TabHeaders for the shown panel; it starts at 0, which is
        /// gridCahce.
        /// </summary>
        int CurrentIndex;
        int PanelCount;
        List<Panel> TabControls;
        List<Controls.LeftTabHeaderButton> TabHeaders;
        DownloadViewModel viewModel = new DownloadViewModel();

        public DownloadVew()
        {
            // Made with the view, which MainView places in the Download tab, so the DownloadSong
            // and CacheSong listeners exist from start.
            this.DataContext = viewModel;
            this.InitializeComponent();
            this.Loaded += DownloadVew_Loaded;
        }

        private void DownloadVew_Loaded(object sender, RoutedEventArgs e)
        {
            // Both lists must keep the same order, because header i selects panel i: btnCache maps
            // to gridCahce at 0 and btnDownload to gridDownload at 1.
            TabControls = new List<Panel>() { gridCahce, gridDownload };
            TabHeaders = new List<Controls.LeftTabHeaderButton>() { btnCache, btnDownload };
            PanelCount = TabControls.Count;
            CurrentIndex = 0;
            RegisterEvent();
            LoadData();
        }

        public void LoadData()
        {
            viewModel.Load();
        }

        private void RegisterEvent()
        {
            btnCache.Click += TabTtem_Click;
            btnDownload.Click += TabTtem_Click;
        }

        private void TabTtem_Click(object sender, RoutedEventArgs e)
        {
            Controls.LeftTabHeaderButton Cur = sender as Controls.LeftTabHeaderButton;
            if (Cur == null) return;

            foreach (Controls.LeftTabHeaderButton btn in TabHeaders)
            {
                btn.IsCurrentTab = false;
            }
            Cur.IsCurrentTab = true;

            // IndexOf gives -1 for a button not in TabHeaders, and SetCurrentTab ignores that.
            int index = TabHeaders.IndexOf(Cur);
            SetCurrentTab(index);

        }

        private void SetCurrentTab(int index)
        {
            // Clicking the current tab changes only the header highlight set above; no animation
            // runs.
            if (index == CurrentIndex || index < 0) return;

            Panel curControl, nextControll;
            Storyboard story = null;
            double height = LayoutRoot.ActualHeight;
            // Going to a lower index slides the current panel down and brings the next one in from
            // above. With a height of 600, CenterToButtom.To is 600 and TopToCenter.From is -600.
            if (index < CurrentIndex)
            {
                curControl = TabControls[CurrentIndex];
                nextControll = TabControls[index];
                story = ToButtom_story;
                // The storyboard is stopped before its animations get new values and targets.
                story.Stop();
                // If ActualHeight is NaN, the To and From values from the previous switch are
                // kept.
                if (!double.IsNaN(height))
                {
                    this.CenterToButtom.To = height;
                    this.TopToCenter.From = -1 * height;
                }
                // The incoming panel must be visible while it slides in; panels are collapsed only
                // after the animation completes.
                nextControll.Visibility = Visibility.Visible;
                Storyboard.SetTarget(this.CenterToButtom, curControl);
                Storyboard.SetTarget(this.TopToCenter, nextControll);
            }
            else
            {
                curControl = TabControls[CurrentIndex];
                nextControll = TabControls[index];
                // Going to a higher index mirrors the case above: the current panel moves to
                // -height and the next one rises from +height.
                story = ToTop_story;
                story.Stop();
                if (!double.IsNaN(height))
                {
                    this.CenterToTop.To = -1 * height;
                    this.ButtomToCenter.From = height;
                }
                nextControll.Visibility = Visibility.Visible;
                Storyboard.SetTarget(this.CenterToTop, curControl);
                Storyboard.SetTarget(this.ButtomToCenter, nextControll);
            }
            story.Begin();
            // The completion handler reads CurrentIndex, so the incoming panel is the one that
            // stays visible.
            CurrentIndex = index;
        }

        private void ToTop_story_Completed(object sender, object e)
        {
            for (int i = 0; i < PanelCount; i++)
            {
                if (i != CurrentIndex)
                {
                    TabControls[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton toggle = sender as ToggleButton;
            var tag = toggle.Tag;
            var style = toggle.IsChecked.Value;
        }

        private async void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag carries the task. A completed task gets only the delete command;
            // any other task also gets a pause/start entry.
            var task = btn.Tag as Models.DownloadTask;
            PopupMenu menu = new PopupMenu();
            if (task.Status != Models.Enum.DownloadStatus.Completed)
            {
                UICommand option = null;
                option = new UICommand("暂停", (o) =>
                {
                    Dispatcher.RunAsync(CoreDispatcherPriority.High, () => {
                        this.viewModel.PauseOrStart(task);
                    });
                });
                // Start shows the stop label, and Pause, Stop and Failed show the start label.
                // Other statuses keep the initial label, and every label calls PauseOrStart.
                switch (task.Status)
                {
                    case Models.Enum.DownloadStatus.Start:
                        option.Label = "停止";
                        break;
                    case Models.Enum.DownloadStatus.Pause:
                    case Models.Enum.DownloadStatus.Stop:
                    case Models.Enum.DownloadStatus.Failed:
                        option.Label = "开始";
                        break;
                }
                menu.Commands.Add(option);
            }
          

            menu.Commands.Add(new UICommand("删除", (o) =>
            {
                Dispatcher.RunAsync(CoreDispatcherPriority.High, () => {
                    // Delete happens only after the message box callback reports true.
                    MessageBox.Show($"你确定要取消下载 {task.title} 吗", new Action<bool?>(confirm => {
                        if (confirm.Value)
                        {
                            this.viewModel.Delete(task);
                        }
                    }));
                });
            }));

            // The menu is placed at the button's on-screen rectangle.
            await menu.ShowForSelectionAsync(UIHelper.GetElementRect(btn));
        }
    }
}
