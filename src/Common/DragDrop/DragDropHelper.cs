/*
 * Keeps an app-wide static registry of drop targets keyed by drag name. Adding an entry hooks the
 * element's Unloaded event and raises ListChanged with the refreshed list for that name, so a
 * running drag picks up new targets. Unloading or RemoveDropHandler drops every entry for the
 * element and unhooks itself; removal raises no event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;

namespace ZalteTec.Common.DragDrop
{
    public class DragDropHelper : DependencyObject
    {
        public static event EventHandler<string> ListChanged;
        public static event Action<TargetElement> DropEvent;
        /// <summary>
        /// No check for duplicates: adding an element twice lists it twice, and GetTarget returns
        /// both entries.
        /// </summary>
        static List<TargetElement> DropHandlerList = new List<TargetElement>();

        public static void AddDropHandler(string name, FrameworkElement sender, DropEventHandler drop, DropEventHandler dropEnter = null, DropEventHandler dropLeave = null)
        {
            DropHandlerList.Add((new TargetElement { DragName = name, Target = sender, Drop = drop, DropEnter = dropEnter, DropLeave = dropLeave }));

            sender.Unloaded += sender_Unloaded;
            if (ListChanged != null)
                ListChanged(GetTarget(name), name);
        }

        public static void AddDropHandler(TargetElement target)
        {
            DropHandlerList.Add(target);
            target.Target.Unloaded += sender_Unloaded;
            if (ListChanged != null)
                ListChanged(GetTarget(target.DragName), target.DragName);
        }

        /// <summary>
        /// Builds a new list on each call, so callers can keep it while the registry changes.
        /// </summary>
        public static List<TargetElement> GetTarget(string name)
        {
            return DropHandlerList.Where(x => x.DragName == name).ToList();
        }

        /// <summary>
        /// Removes every entry for the element, as its unloading does.
        /// </summary>
        public static void RemoveDropHandler(FrameworkElement element)
        {
            sender_Unloaded(element, null);
        }

        static void sender_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            element.Unloaded -= (sender_Unloaded);
            var list = DropHandlerList.Where(x => x.Target == element).ToList();
            list.ForEach(x => DropHandlerList.Remove(x));
        }

    }
}
