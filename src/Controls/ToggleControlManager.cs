/*
 * Keeps one static registry of toggle controls, shared by every instance, that collapses the other
 * members of a group when one expands. Also provides a helper that looks up application resources.
 */
using System.Collections.Generic;
using System.Linq;


namespace ZalteTec.Controls
{
    internal class ToggleControlManager
    {
        private static List<IToggleControl> buttonList = new List<IToggleControl>();
        public static void Add(IToggleControl control)
        {
            if (!buttonList.Contains(control))
            {
                buttonList.Add(control);
            }
        }
        public static void Remove(IToggleControl control)
        {
            if (buttonList.Contains(control))
            {
                buttonList.Remove(control);
            }
        }
        public static void CollapseAll(IToggleControl control)
        {
            // Groups match by plain string equality. Every other member of the caller's group is
            // collapsed, then all of that group's entries are dropped, the caller's included, so
            // the caller must re-add itself to stay registered.
            foreach (var button in buttonList.Where(x => x.GetGroupName() == control.GetGroupName()))
            {
                if (button != control)
                {
                    button.Collapse();
                }
            }
            buttonList.RemoveAll(x => x.GetGroupName() == control.GetGroupName());
        }
    }
    internal class TabCommon
    {
        /// <summary>
        /// Searches the application's own dictionary first, then each top-level merged dictionary
        /// in order, and returns the first hit or null. Dictionaries merged inside those are not
        /// searched.
        /// </summary>
        internal static object GetResource(string key)
        {
            if (Windows.UI.Xaml.Application.Current.Resources.ContainsKey(key))
            {
                return Windows.UI.Xaml.Application.Current.Resources[key];
            }
            foreach (var item in Windows.UI.Xaml.Application.Current.Resources.MergedDictionaries)
            {
                if (item.ContainsKey(key))
                {
                    return item[key];
                }
            }
            return null;
        }
    }
}
