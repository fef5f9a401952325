/*
 * A tab header button that fetches its style and two foreground brushes by resource key when it is
 * constructed. Once its template is applied, it fills the template's text element with HeaderText.
 * IsCurrentTab switches that text between the checked and unchecked brush, but only after the
 * template exists; before then the flag is just stored and read back in OnApplyTemplate.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace ZalteTec.Controls
{
    [TemplatePart(Name = "tbContent", Type = typeof(TextBlock))]
    public class LeftTabHeaderButton : Button
    {
        public string HeaderText { get; set; }

        private TextBlock tbContent;


        private bool _isCurrentTab;
        public bool IsCurrentTab
        {
            get { return _isCurrentTab; }
            set
            {
                _isCurrentTab = value;
                if (tbContent == null)
                    return;
                if (value)
                {
                    tbContent.Foreground = CheckBrush;
                }
                else
                {
                    tbContent.Foreground = UnCheckBrush;
                }
            }
        }

        private SolidColorBrush CheckBrush;
        private SolidColorBrush UnCheckBrush;

        public LeftTabHeaderButton()
        {
            this.Style = TabCommon.GetResource("LeftTabButtonStyle") as Style;
            CheckBrush = TabCommon.GetResource("CheckTabBtnForeground") as SolidColorBrush;
            UnCheckBrush = TabCommon.GetResource("UnCheckTabBtnForeground") as SolidColorBrush;
        }
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            tbContent = GetTemplateChild("tbContent") as TextBlock;
            tbContent.Text = HeaderText;
            // Only the current tab is recolored here; otherwise the template's own foreground
            // stays until IsCurrentTab is set.
            if (IsCurrentTab)
            {
                tbContent.Foreground = CheckBrush;
            }
        }
    }
}
