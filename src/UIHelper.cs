/*
 * Gathers static UI helpers: a breadth-first search of the visual tree, element bounds in window
 * or relative coordinates, resource lookup across application dictionaries, and running actions on
 * a UI dispatcher. The first RunInDispatcher overload needs Init to run beforehand on a thread
 * with a current Window, which stores that window's dispatcher in a shared field; until then it
 * does nothing.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;

namespace ZalteTec
{
    public static class UIHelper
    {
        /// <summary>
        /// Set only by Init; while it is null, actions passed to the first RunInDispatcher overload
        /// are dropped.
        /// </summary>
        private static CoreDispatcher Dispatcher;

        public static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                // The tree is scanned level by level and each node's children last to first, so
                // the nearest match wins, and among siblings the last one. The root itself is
                // never tested.
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            // Returns null when no descendant matches, since T is constrained to a class.
            return default(T);
        }



         public static Rect GetElementRect(FrameworkElement element)
        {
            // A null target transforms to the window's root coordinates.
            GeneralTransform buttonTransform = element.TransformToVisual(null);
            Point point = buttonTransform.TransformPoint(new Point());
            return new Rect(point, new Size(element.ActualWidth, element.ActualHeight));
        }

         public static Rect BoundsRelativeTo(FrameworkElement element, UIElement relativeTo)
         {
             var t = element.TransformToVisual(relativeTo);
             // Uses the layout slot, the space the parent allotted, which can differ from the
             // rendered size.
             var result = t.TransformBounds(LayoutInformation.GetLayoutSlot(element));
             return result;
         }


        /// <summary>
        /// 线程同步使用
        /// </summary>
        public static void Init()
        {
            // Window.Current is null off a UI thread, which leaves the dispatcher unset.
            if (Window.Current == null)
            {
                return;
            }
            Dispatcher = Window.Current.Dispatcher;
        }

        public static void RunInDispatcher(object sender, Action action)
        {
            if (Dispatcher == null)
            {
                return;
            }
            // RunAsync is not awaited, so this returns before the action runs.
            Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
                                                               {
                                                                   if (action != null)
                                                                   {
                                                                       action();
                                                                   }
                                                               });
        }

        public static void RunInDispatcher(object sender, Action action, DependencyObject dependencyObj)
        {
            if (dependencyObj.Dispatcher == null)
            {
                return;
            }
            dependencyObj.Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
            {
                if (action != null)
                {
                    action();
                }
            });
        }

        public static object GetResource(string key)
        {
            // Top-level keys win. Merged dictionaries are then checked in order, but their own
            // merged dictionaries are not.
            if (Application.Current.Resources.ContainsKey(key))
            {
                return Application.Current.Resources[key];
            }

            foreach (var resDict in Application.Current.Resources.MergedDictionaries)
            {
                if (resDict.ContainsKey(key))
                {
                    return resDict[key];
                }
            }
            return null;
        }


        public static Point GetOpenWithPosition(FrameworkElement element)
        {
            GeneralTransform buttonTransform = element.TransformToVisual(null);
            Point point = buttonTransform.TransformPoint(new Point());
            // Gives the element's bottom centre: at (100, 50) with size 40 by 20, the point is
            // (120, 70).
            point.X += (element.ActualWidth) / 2;
            point.Y += element.ActualHeight;
            return point;
        }
    }
}
