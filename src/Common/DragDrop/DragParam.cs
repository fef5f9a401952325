/*
 * Bundles one drag's source element, preview templates and content, target-matching name, payload
 * and drop callback.
 */
using Windows.UI.Xaml;

namespace ZalteTec.Common.DragDrop
{
    public class DragParam
    {
        public FrameworkElement AssociatedObject;//触发拖拽的控件
        public DataTemplate AllowDropTemplate;
        public DataTemplate ProhibitDropTemplate;
        public object DataContext;
        public string DragName;
        public object DragData;
        public DropEventHandler Drop;
    }
}
