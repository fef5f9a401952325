/*
 * Runs a press-and-hold drag of one element over drop targets in the root panel. DoDrag waits a
 * short delay while watching for release, exit or cancel; if none came and the root panel and
 * targets exist, it places a ContentPresenter preview on the panel and captures the pointer on it.
 * From then on the preview gets the moves and the release. Each move shifts it, hit-tests the
 * targets that DragDropHelper registered under the same drag name, swaps templates and raises
 * enter and leave callbacks. Release removes the preview, calls the drop callbacks for the target
 * under the pointer, then Dispose clears all state.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Input;
using Windows.Foundation;
using System.Threading.Tasks;

namespace ZalteTec.Common.DragDrop
{
    public class DragDropBehavior
    {
        /// <summary>
        /// 200 milliseconds; a release, exit or cancel inside this window makes DoDrag return
        /// false.
        /// </summary>
        const int DELAY_TIME = 200;

        /// <summary>
        /// True from the moment the preview is created until release; moves and releases outside
        /// that span are ignored.
        /// </summary>
        bool _isDragging = false;
        Point _offset;
        /// <summary>
        /// The floating preview, recreated each time a drag starts; the pointer-exit, release and
        /// cancel handlers and Dispose set it to null.
        /// </summary>
        ContentPresenter DragObject = new ContentPresenter();
        /// <summary>
        /// One transform whose X and Y are rewritten on each move, so the preview moves without
        /// rebuilding anything.
        /// </summary>
        TranslateTransform _dragTranslate = new TranslateTransform();
        FrameworkElement AssociatedObject;
        /// <summary>
        /// Targets for the current drag name; DragDropHelper_ListChanged replaces the list when
        /// targets are added during a drag.
        /// </summary>
        List<TargetElement> DropTargetList;
        /// <summary>
        /// Target under the pointer at the previous move, compared with the new hit to detect
        /// leaving.
        /// </summary>
        TargetElement CurrentTarget;
        DragParam _dragParam;
        /// <summary>
        /// Static, so every instance shares one root panel; the preview is added to it and every
        /// pointer position is measured against it.
        /// </summary>
        static Panel mainCanvs;

        bool CanDrag
        {
            get
            {
                return mainCanvs != null && DropTargetList != null && DropTargetList.Count > 0;
            }
        }

        /// <summary>
        /// Caches the root panel only when the window content is a UserControl whose Content is a
        /// Panel, such as a Grid. Otherwise it returns false and leaves the cache empty, so a later
        /// call can try again.
        /// </summary>
        public static bool UpdateRootVisual()
        {
            if (mainCanvs != null) return true;
            if (Window.Current == null || Window.Current.Content == null)
                return false;
            var mainPage = Window.Current.Content as UserControl;
            if (mainPage == null)
                return false;
            mainCanvs = mainPage.Content as Panel;
            if (mainCanvs == null)
                return false;
            return true;
        }

        /// <summary>
        /// Returns true when a drag began and false when the press should be handled as a click.
        /// The args are kept and used later to place the preview and to capture that pointer; the
        /// three handlers attached here are detached again before the check.
        /// </summary>
        public async Task<bool> DoDrag(DragParam dargParam, PointerRoutedEventArgs e)
        {
            _dragParam = dargParam;

            AssociatedObject = dargParam.AssociatedObject;
            AssociatedObject.PointerCanceled += AssociatedObject_PointerCanceled;
            AssociatedObject.PointerReleased += AssociatedObject_PointerReleased;
            AssociatedObject.PointerExited += AssociatedObject_PointerExited;

            // Read before the delay; targets added during the delay are not seen, because
            // ListChanged is only subscribed once the drag is confirmed.
            DropTargetList = DragDropHelper.GetTarget(_dragParam.DragName);

            await Task.Delay(DELAY_TIME);//用作判定拖拽或点击

            AssociatedObject.PointerCanceled -= AssociatedObject_PointerCanceled;
            AssociatedObject.PointerReleased -= AssociatedObject_PointerReleased;
            AssociatedObject.PointerExited -= AssociatedObject_PointerExited;
            // Without the root panel or a target no drag starts, and the press counts as a tap.
            if (!IsCancel && CanDrag)
            {
                // Keeps the list current while dragging; Dispose unsubscribes it.
                DragDropHelper.ListChanged += DragDropHelper_ListChanged;
                AssociatedObject_PointerPressed(AssociatedObject, e);
                return true;
            }
            return false;
        }

        void DragDropHelper_ListChanged(object sender, string e)
        {
            // Changes for other drag names are ignored; sender is the whole filtered list from
            // DragDropHelper.GetTarget, not just the new entry.
            if (_dragParam.DragName != e)
                return;
            DropTargetList = sender as List<TargetElement>;
        }

        public void OnDetaching()
        {
            AssociatedObject.PointerPressed -= AssociatedObject_PointerPressed;
        }

        /// <summary>
        /// Detaches every preview handler, removes the preview from the root panel and clears all
        /// references. After this, DropTargetList is null, so CanDrag is false for any late event.
        /// </summary>
        public void Dispose()
        {
            DragDropHelper.ListChanged -= DragDropHelper_ListChanged;
            if (DragObject != null)
            {
                DragObject.PointerMoved -= DragObject_PointerMoved;
                DragObject.PointerReleased -= DragObject_PointerReleased;
                DragObject.PointerCanceled -= DragObject_PointerCanceled;
                DragObject.PointerCaptureLost -= DragObject_PointerCaptureLost;
                mainCanvs.Children.Remove(DragObject);
                DragObject = null;
            }
            _dragParam = null;
            _dragTranslate = null;
            AssociatedObject = null;
            DropTargetList = null;
        }

        /// <summary>
        /// Set by any of the three handlers below during DoDrag's delay and read once the delay
        /// ends.
        /// </summary>
        bool IsCancel;
        void AssociatedObject_PointerExited(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            IsCancel = true;
            DragObject = null;
        }

        void AssociatedObject_PointerReleased(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            IsCancel = true;
            DragObject = null;
        }

        void AssociatedObject_PointerCanceled(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            IsCancel = true;
            DragObject = null;
        }

        void AssociatedObject_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (!CanDrag)
                return;

            _isDragging = true;

            DragObject = new ContentPresenter();
            DragObject.Content = _dragParam.DataContext;
            // Starts with the prohibit template; a move over an accepting target swaps in an allow
            // template.
            DragObject.ContentTemplate = _dragParam.ProhibitDropTemplate;

            Point p = e.GetCurrentPoint(mainCanvs).Position;
            // _offset stays (0, 0) in this class, so the preview's top-left corner follows the
            // pointer exactly.
            _dragTranslate.X = p.X - _offset.X;
            _dragTranslate.Y = p.Y - _offset.Y;
            DragObject.RenderTransform = _dragTranslate;

            DragObject.PointerMoved += DragObject_PointerMoved;
            DragObject.PointerReleased += DragObject_PointerReleased;
            DragObject.PointerCanceled += DragObject_PointerCanceled;
            DragObject.PointerCaptureLost += DragObject_PointerCaptureLost;

            mainCanvs.Children.Add(DragObject);
            // With the capture, the preview receives moves and the release even while the pointer
            // is over other elements.
            DragObject.CapturePointer(e.Pointer);
        }

        void DragObject_PointerCaptureLost(object sender, PointerRoutedEventArgs e)
        {
            Dispose();
        }

        void DragObject_PointerCanceled(object sender, PointerRoutedEventArgs e)
        {
            Dispose();
        }

        void DragObject_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (!_isDragging)
                return;

            Point p = e.GetCurrentPoint(mainCanvs).Position;
            _dragTranslate.X = p.X - _offset.X;
            _dragTranslate.Y = p.Y - _offset.Y;

            // Example: a single move from target A to target B fires A's DropLeave, then B's
            // DropEnter, and checks B's CanDrop again. Moving within A does nothing more, because
            // IsInTarget stays true.
            TargetElement te = GetDropTargetAt(e.GetCurrentPoint(mainCanvs).Position);
            if (CurrentTarget != null && te != CurrentTarget)
            {
                DragObject.ContentTemplate = _dragParam.ProhibitDropTemplate;
                if (CurrentTarget.DropLeave != null)
                    CurrentTarget.DropLeave(CurrentTarget.Target, _dragParam.DragData);
                IsInTarget = false;
            }

            CurrentTarget = te;
            if (CurrentTarget != null && !IsInTarget)
            {
                // A target without a CanDrop predicate accepts every drag, and the target's own
                // allow template takes precedence over the drag's.
                if (CurrentTarget.CanDrop == null || (CurrentTarget.CanDrop != null && CurrentTarget.CanDrop(_dragParam.DragData)))
                {
                    DragObject.ContentTemplate = CurrentTarget.AllowDropTemplate ?? _dragParam.AllowDropTemplate;
                }
                else
                {
                    DragObject.ContentTemplate = _dragParam.ProhibitDropTemplate;
                }
                if (CurrentTarget.DropEnter != null)
                    CurrentTarget.DropEnter(CurrentTarget.Target, _dragParam.DragData);
                IsInTarget = true;
            }
        }
        /// <summary>
        /// True from a target's DropEnter until its DropLeave, so enter fires once per visit.
        /// </summary>
        bool IsInTarget;

        void DragObject_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            // Stops a second release, or a release after Dispose, from reaching the drop logic.
            if (!CanDrag || !_isDragging) { return; }
            _isDragging = false;

            DragObject.PointerMoved -= DragObject_PointerMoved;
            DragObject.PointerReleased -= DragObject_PointerReleased;
            DragObject.PointerCaptureLost -= DragObject_PointerCaptureLost;

            DragObject.ReleasePointerCaptures();

            _dragTranslate = new TranslateTransform();
            _offset = new Point(0, 0);

            mainCanvs.Children.Remove(DragObject);
            DragObject = null;
            mainCanvs.UpdateLayout();

            // The drag's Drop runs before the target's Drop, and each gets the target and the drag
            // data; a release outside every target calls neither.
            TargetElement te = GetDropTargetAt(e.GetCurrentPoint(mainCanvs).Position);
            if (te != null)
            {
                if (_dragParam.Drop != null)
                    _dragParam.Drop(te, _dragParam.DragData);
                if (te.Drop != null)
                    te.Drop(te, _dragParam.DragData);
                CurrentTarget = null;
            }
            Dispose();
        }

        /// <summary>
        /// The hit test returns every element at the point, not only the topmost. Overlapping
        /// targets therefore resolve to whichever was registered first.
        /// </summary>
        TargetElement GetDropTargetAt(Point intersectionPoint)
        {
            var elements = VisualTreeHelper.FindElementsInHostCoordinates(intersectionPoint, mainCanvs);
            return DropTargetList.FirstOrDefault(x => elements.Contains(x.Target));
        }
    }
}
