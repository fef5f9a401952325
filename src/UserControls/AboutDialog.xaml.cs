/*
 * A pop-up about box whose links hand off to the system launcher. The feedback link opens a mail
 * address with an app picker placed below the clicked link, and the forum link opens in the
 * default handler. OK reports true through a host-supplied callback.
 */
using System;
using Windows.System;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using ZalteTec.Common;

namespace ZalteTec.UserControls
{
    /// <summary>
    /// 对错误的反馈界面
    /// </summary>
    public sealed partial class AboutDialog : UserControl
    {
        public AboutDialog()
        {
            this.InitializeComponent();

        }
        private async void HyperlinkButton_Click_1(object sender, RoutedEventArgs e)
        {
            var position = UIHelper.GetOpenWithPosition(sender as FrameworkElement);

            var option = new LauncherOptions { DisplayApplicationPicker = true };
            // The picker is anchored at the point computed from the clicked element, and
            // Placement.Below opens it under that point.
            option.UI.InvocationPoint = position;
            option.UI.PreferredPlacement = Placement.Below;

            await Launcher.LaunchUriAsync(new Uri("mailto:feedback@player.example?subject=ZalteTec for win8 意见反馈"),option);
        }

        private async void BBSHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            await Launcher.LaunchUriAsync(new Uri("http://forum.example/board_87"));
        }

        public Action<bool?> CloseHander;
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (CloseHander != null)
            {
                CloseHander(true);
            }
        }
    }
}
