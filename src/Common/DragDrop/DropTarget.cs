/*
 * Lets XAML mark an element as a drop target through the attached CanDrop property. Its change
 * callback registers the element with DragDropHelper under the fixed drag name "DragSong", using
 * the attached DropEvent value as the drop callback. An unload removes the registration, so the
 * callback also hooks Loaded to register the element again when it returns.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ZalteTec.Common.DragDrop
{
    public class DropElement : DependencyObject
    {
        public static readonly DependencyProperty AllowDropTemplateProperty =
        DependencyProperty.RegisterAttached("AllowDropTemplate", typeof(object),
            typeof(DropElement), new PropertyMetadata(null));
        public static readonly DependencyProperty ProhibitDropTemplateProperty =
        DependencyProperty.RegisterAttached("ProhibitDropTemplate", typeof(object),
            typeof(DropElement), new PropertyMetadata(null));

        /// <summary>
        /// Read when CanDrop turns true and on each re-registration after a load. A value that is
        /// not a DropEventHandler registers the element with no drop callback, and changing it does
        /// not update an existing registration.
        /// </summary>
        public static readonly DependencyProperty DropEventProperty =
        DependencyProperty.Register("DropEvent", typeof(object), typeof(DropElement),
            new PropertyMetadata(null, DropEventPropertyChanged));

        /// <summary>
        /// Setting this to true registers the element, and again each time it loads after an
        /// unload removed it; setting it back to false unregisters it.
        /// </summary>
        public static readonly DependencyProperty CanDropProperty =
        DependencyProperty.RegisterAttached("CanDrop", typeof(bool), typeof(DropElement),
            new PropertyMetadata(false, CanDropPropertyChanged));

        public object AllowDropTemplate
        {
            get
            {
                return GetValue(AllowDropTemplateProperty);
            }
            set
            {
                SetValue(AllowDropTemplateProperty, value);
            }
        }
        /// <summary>
        /// The static Get and Set pairs serve the attached form on any element; the instance
        /// properties reach the same values on a DropElement itself.
        /// </summary>
        public static object GetAllowDropTemplate(DependencyObject obj)
        {
            return obj.GetValue(AllowDropTemplateProperty);
        }
        public static void SetAllowDropTemplate(DependencyObject obj, object value)
        {
            obj.SetValue(AllowDropTemplateProperty, value);
        }

        public object ProhibitDropTemplate
        {
            get
            {
                return GetValue(ProhibitDropTemplateProperty);
            }
            set
            {
                SetValue(ProhibitDropTemplateProperty, value);
            }
        }
        public static object GetProhibitDropTemplate(DependencyObject obj)
        {
            return obj.GetValue(ProhibitDropTemplateProperty);
        }
        public static void SetProhibitDropTemplate(DependencyObject obj, object value)
        {
            obj.SetValue(ProhibitDropTemplateProperty, value);
        }
        public EventHandler DropEvent
        {
            get
            {
                return (EventHandler)GetValue(DropEventProperty);
            }
            set
            {
                SetValue(DropEventProperty, value);
            }
        }

        public static object GetDropEvent(DependencyObject obj)
        {
            return obj.GetValue(DropEventProperty);
        }

        public static void SetDropEvent(DependencyObject obj, object value)
        {
            obj.SetValue(DropEventProperty, value);
        }

        static void DropEventPropertyChanged(DependencyObject d,
    DependencyPropertyChangedEventArgs e)
        {
        }

        public bool CanDrop
        {
            get
            {
                if (CanDropProperty == null)
                    return false;
                return (bool)GetValue(CanDropProperty);
            }
            set
            {
                if (CanDropProperty == null)
                    return;
                SetValue(CanDropProperty, value);
            }
        }
        public static bool GetCanDrop(DependencyObject obj)
        {
            return Convert.ToBoolean(obj.GetValue(CanDropProperty));
        }

        public static void SetCanDrop(DependencyObject obj, object value)
        {
            obj.SetValue(CanDropProperty, value);
        }

        /// <summary>
        /// Also called from the Loaded handler with null args; only d is used. Example: true
        /// registers the element and hooks Loaded; false removes every entry for the element,
        /// whatever its drag name.
        /// </summary>
        static void CanDropPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var src = d as FrameworkElement;
            // Detaching first keeps at most one Loaded hook, however often this runs.
            src.Loaded -= CanDropElement_Loaded;
            if (!GetCanDrop(src))
            {
                DragDropHelper.RemoveDropHandler(src);
                return;
            }
            src.Loaded += CanDropElement_Loaded;
            var handler = src.GetValue(DropEventProperty) as DropEventHandler;
            // No enter or leave callbacks are given, and only drags whose DragName is "DragSong"
            // see these targets.
            DragDropHelper.AddDropHandler("DragSong", src, handler, null, null);
        }

        /// <summary>
        /// Unloading removes the element's entry, so a load registers it again unless it is still
        /// listed.
        /// </summary>
        static void CanDropElement_Loaded(object sender, RoutedEventArgs e)
        {
            var src = sender as FrameworkElement;
            // The registry check avoids a duplicate entry on a load that was not preceded by an
            // unload, such as the first load after CanDrop was set in XAML.
            if (!DragDropHelper.GetTarget("DragSong").Exists(x => x.Target == src))
                CanDropPropertyChanged(src, null);
        }
    }
}

namespace ZalteTec.Common.DragDrop
{
    /// <summary>
    /// One registry entry holds the hit-tested element, the drag name it answers to, its callbacks,
    /// a predicate and a template. Entries from AddDropHandler's long overload leave CanDrop and
    /// AllowDropTemplate null, so they accept every drag and show the drag's allow template.
    /// </summary>
    public class TargetElement
    {
        public string DragName { get; set; }
        public FrameworkElement Target { get; set; }
        public string TargetName { get; set; }
        public DropEventHandler Drop { get; set; }
        public DropEventHandler DropEnter { get; set; }
        public DropEventHandler DropLeave { get; set; }
        /// <summary>
        /// Receives the drag's DragData and affects only the preview template: DropEnter, DropLeave
        /// and the drop on release still run when it returns false.
        /// </summary>
        public Predicate<object> CanDrop { get; set; }
        public DataTemplate AllowDropTemplate { get; set; }
    }
}
