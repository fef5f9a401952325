/*
 * A reusable input dialog body whose text properties read and write the named text elements in the
 * markup directly. Its OK and Cancel buttons do not close anything themselves; they report the
 * user's choice through one host-supplied callback.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ZalteTec.Controls
{
    /// <summary>
    /// 通用输入框
    /// </summary>
    public sealed partial class InputPanel : UserControl
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get { return this.tbTitle.Text; } set { this.tbTitle.Text = value; } }
        /// <summary>
        /// 输入框说明
        /// </summary>
        public string Description { get { return this.tbDescription.Text; } set { this.tbDescription.Text = value; } }

        /// <summary>
        /// 输入框文本
        /// </summary>
        public string InputText { get { return this.tbInput.Text; } set { this.tbInput.Text = value; } }
        /// <summary>
        /// 提示
        /// </summary>
        public string Message { set { this.tbLoginMsg.Text = value; } }
        public InputPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The host sets this before showing the panel. It receives true for OK and false for
        /// Cancel, and a click does nothing while it is null.
        /// </summary>
        public Action<bool?> CloseHander;
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (CloseHander != null)
            {
                CloseHander(true);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CloseHander != null)
            {
                CloseHander(false);
            }
        }
    }
}
