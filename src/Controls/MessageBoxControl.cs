/*
 * Shows a message, or a supplied control, as an overlay and reports which button closed it. Each
 * larger constructor chains to a smaller one, so it applies the smaller one's settings first. A
 * button click calls CloseHandler with true for OK or false for Cancel, then removes the control
 * from its parent panel.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;

namespace ZalteTec.Controls
{
    public sealed partial class MessageBoxControl : UserControl, IDisposable
    {
        /// <summary>
        /// Called before the control is removed: true for OK, false for Cancel. When it is null,
        /// clicking a button only closes the box.
        /// </summary>
        public Action<bool?> CloseHandler;
        
        public MessageBoxControl()
        {
            this.InitializeComponent();
            // A z-index of 10000 draws the box above siblings in the parent panel that have a
            // lower z-index.
            this.SetValue(Canvas.ZIndexProperty, 10000);
        }

        public MessageBoxControl(String msg)
            : this()
        {
            this.tbMsg.Text = msg;
        }

        public MessageBoxControl(double rootWidth, double rootHeight, String msg)
            : this(msg)
        {
            this.LayoutRoot.Width = rootWidth;
            this.LayoutRoot.Height = rootHeight;
        }

        public MessageBoxControl(double rootWidth, double rootHeight, double width, double height, String msg)
            : this(rootWidth, rootHeight, msg)
        {
            this.msgBorder.Width = width;
            this.msgBorder.Height = height;

        }

        public MessageBoxControl(double rootWidth, double rootHeight, Control content)
            : this()
        {
            this.LayoutRoot.Width = rootWidth;
            this.LayoutRoot.Height = rootHeight;
            // Clearing first makes the passed control the only child of LayoutRoot. This
            // constructor never sets the message text.
            this.LayoutRoot.Children.Clear();
            this.LayoutRoot.Children.Add(content);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseHandler != null)
            {
                this.CloseHandler.Invoke(true);
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseHandler != null)
            {
                this.CloseHandler.Invoke(false);
            }

            this.Close();
        }

        private void Close()
        {
            // The control must have been added to a Panel. With any other parent, panel is null
            // and the next line throws.
            Panel panel = this.Parent as Panel;
            panel.Children.Remove(this);
            this.Dispose();
        }

        #region IDisposable
        public void Dispose()
        {
        
        }
        #endregion
    }
}
