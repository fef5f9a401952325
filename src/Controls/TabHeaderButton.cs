/*
 * A tab header button that looks up its style and two foreground brushes by key and colors its
 * text by IsCurrentTab. Clicks on its inner close button go to the CloseEvent delegate, which
 * TabControl sets to close the matching tab.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace ZalteTec.Controls
{
    [TemplatePart(Name = "tbHeader", Type = typeof(TextBlock))]
    [TemplatePart(Name = "btnClose", Type = typeof(Button))]
    public class TabHeaderButton : Button
    {
        TextBlock tbHeader;
        Button btnClose;

        /// <summary>
        /// A plain delegate field, not an event: assigning it replaces any earlier handler, and it
        /// is invoked with the close button as sender.
        /// </summary>
        public RoutedEventHandler CloseEvent;
        public string HeaderText { get; set; }

        /// <summary>
        /// Read only in OnApplyTemplate, so it must be set before the template is applied.
        /// </summary>
        public bool CanClose { get; set; }

        SolidColorBrush CheckBrush;
        SolidColorBrush UnCheckBrush;
        bool _isCurrentTab;
        public bool IsCurrentTab
        {
            get { return _isCurrentTab; }
            set
            {
                _isCurrentTab = value;
                // Before the template is applied only the flag is stored; OnApplyTemplate applies
                // the check brush later.
                if (tbHeader == null)
                    return;
                if (value)
                {
                    tbHeader.Foreground = CheckBrush;
                }
                else
                {
                    tbHeader.Foreground = UnCheckBrush;
                }
            }
        }

        public TabHeaderButton()
        {
            // Each lookup is cast with as, so a missing key or a resource of another type leaves
            // null.
            this.Style = TabCommon.GetResource("TabHeaderButton") as Style;
            CheckBrush = TabCommon.GetResource("CheckTabBtnForeground") as SolidColorBrush;
            UnCheckBrush = TabCommon.GetResource("UnCheckTabBtnForeground") as SolidColorBrush;
        }

        /// <summary>
        /// HeaderText is copied into the header once, here. The close button is hooked always, but
        /// only a closable header shows it on hover.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            tbHeader = GetTemplateChild("tbHeader") as TextBlock;
            btnClose = GetTemplateChild("btnClose") as Button;
            tbHeader.Text = HeaderText;
            // A header that is not current keeps the template's foreground until IsCurrentTab is
            // set.
            if (IsCurrentTab)
            {
                tbHeader.Foreground = CheckBrush;
            }
            btnClose.Click += btnClose_Click;
            if (CanClose)
            {
                this.PointerEntered += TabHeaderButton_PointerEntered;
                this.PointerExited += TabHeaderButton_PointerExited;
            }
        }

        private void TabHeaderButton_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            btnClose.Visibility = Visibility.Collapsed;
        }

        private void TabHeaderButton_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            btnClose.Visibility = Visibility.Visible;
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseEvent != null)
                CloseEvent(sender, e);
        }
    }
}
