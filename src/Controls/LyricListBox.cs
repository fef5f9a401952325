/*
 * A ListBox that keeps its template's "ScrollViewer" part after OnApplyTemplate, so callers can
 * scroll it directly; CanScroll stays false until then or if that part is absent.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ZalteTec.Controls
{
    public class LyricListBox:ListBox
    {
        public bool CanScroll
        {
            get
            {
                return scrollView != null;
            }
        }
        public ScrollViewer scrollView;
        public LyricListBox()
        {
        }
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            scrollView = GetTemplateChild("ScrollViewer") as ScrollViewer;
        }
    }
}
