/*
 * Shows dialogs and timed tips as overlays inside one panel that the app registers once through
 * Register. Each Show builds a control sized from the panel's current actual width and height,
 * stretches it over all rows and columns when the panel is a Grid, and adds it as the panel's last
 * child. Until Register has run, every call does nothing and Show returns null.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ZalteTec.Controls.MessageBox
{
    public class MessageBox
    {
        private static Panel ParentPanel;
        private static double RootWidth
        {
            get
            {
                return ParentPanel.ActualWidth;
            }
        }
        private static double RootHeight
        {
            get
            {
                return ParentPanel.ActualHeight;
            }
        }
        public static void Register(Panel parentPanel)
        {
            ParentPanel = parentPanel;
        }

        public static MessageBoxControl Show(string msg, Action<bool?> callback = null)
        {
            if (ParentPanel == null)
                return null;
            var box = new MessageBoxControl(RootWidth, RootHeight, msg);
            init(box);
            box.CloseHandler = callback;
            return box;
        }
        public static MessageBoxControl Show(Control content, Action<bool?> callback = null)
        {
            if (ParentPanel == null)
                return null;
            var box = new MessageBoxControl(RootWidth, RootHeight, content);
            init(box);
            box.CloseHandler = callback;
            return box;
        }
        public static void ShowTips(string text, int millionSecond=2000)
        {
            if (ParentPanel == null)
                return;
            var tips = new PopupTips(ParentPanel, millionSecond) { Text = text };
            init(tips);
        }
        /// <summary>
        /// Only removes the control from the registered panel; the callback attached by Show is not
        /// invoked here.
        /// </summary>
        public static void Close(Control content)
        {
            if (ParentPanel == null)
                return;
            ParentPanel.Children.Remove(content);
        }

        /// <summary>
        /// Spanning every row and column keeps the overlay from sitting in the grid's first cell
        /// alone; with no row or column definitions the span keeps its default of one.
        /// </summary>
        private static void init(Control box)
        {
            if (ParentPanel is Grid)
            {
                var grid = ParentPanel as Grid;
                int rows = grid.RowDefinitions.Count;
                int columns = grid.ColumnDefinitions.Count;
                if (rows > 0)
                    Grid.SetRowSpan(box, rows);
                if (columns > 0)
                    Grid.SetColumnSpan(box, columns);

            }
            // Added as the last child, so by default it draws above the panel's existing children.
            ParentPanel.Children.Add(box);
        }
    }
}
