/*
 * A templated control that swaps between its content (the button) and a line of text by playing
 * two storyboards from its template. It returns to the text after a delay and collapses the other
 * controls in its group when it shows its button. Show calls ShowBtn, which plays the button
 * animation, starts a DispatcherTimer and registers the control in ToggleControlManager; the
 * timer's Tick then plays the text animation and unregisters it. Hovering the content pauses the
 * timer and leaving restarts it. Template parts are resolved in OnApplyTemplate, the timer is
 * created in Loaded, and Unloaded tears everything down through Dispose.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Input;

namespace ZalteTec.Controls
{
    [TemplatePart(Name = "ShowBtnStory", Type = typeof(Storyboard))]
    [TemplatePart(Name = "PART_TEXT", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ShowTextStory", Type = typeof(Storyboard))]
    [TemplatePart(Name = "contentPresenter", Type = typeof(ContentPresenter))]
    public sealed class ToggleTextControl : ContentControl, IToggleControl, IDisposable
    {
        #region 依赖属性

        /// <summary>
        /// 显示文字
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ToggleTextControl), new PropertyMetadata(null, TextChanged));
        /// <summary>
        /// Before the template is applied, _textControl is null and the value is copied later in
        /// OnApplyTemplate. A null value shows as an empty string.
        /// </summary>
        private static void TextChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            var b = o as ToggleTextControl;
            if (b._textControl != null)
            {
                b._textControl.Text = args.NewValue == null ? string.Empty : args.NewValue.ToString();
            }
        }

        /// <summary>
        /// 显示文字的样式
        /// </summary>
        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }
        public static readonly DependencyProperty TextStyleProperty =
    DependencyProperty.Register("TextStyle", typeof(Style), typeof(ToggleTextControl), new PropertyMetadata(null));

        /// <summary>
        /// 显示文本时间
        /// </summary>
        public int ShowTime
        {
            get { return (int)GetValue(ShowTimeProperty); }
            set { SetValue(ShowTimeProperty, value); }
        }
        /// <summary>
        /// Delay in milliseconds per timer tick, 2000 by default. Zero or less leaves the timer
        /// without a Tick handler, so the text never comes back on its own.
        /// </summary>
        public static readonly DependencyProperty ShowTimeProperty =
    DependencyProperty.Register("ShowTime", typeof(int), typeof(ToggleTextControl), new PropertyMetadata(2000));
        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }
        public static readonly DependencyProperty GroupNameProperty =
    DependencyProperty.Register("GroupName", typeof(string), typeof(ToggleTextControl), new PropertyMetadata(string.Empty));

        #endregion
        private TextBlock _textControl;
        private ContentPresenter _contentPresenter;


        private DispatcherTimer collapseTimer;
        private Storyboard ShowBtnStory;//显示按钮的动画
        private Storyboard ShowTextStory;//显示文字的动画
        /// <summary>
        /// Holds a ShowBtn request made before the template was applied, and is replayed at the end
        /// of OnApplyTemplate.
        /// </summary>
        Action LoadedAcion;

        public ToggleTextControl()
        {
            this.DefaultStyleKey = typeof(ToggleTextControl);
            this.Loaded += ToggleTextControl_Loaded;
            this.Unloaded += ToggleTextControl_Unloaded;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ShowBtnStory = GetTemplateChild("ShowBtnStory") as Storyboard;
            ShowTextStory = GetTemplateChild("ShowTextStory") as Storyboard;
            _textControl = GetTemplateChild("PART_TEXT") as TextBlock;
            _contentPresenter = GetTemplateChild("contentPresenter") as ContentPresenter;

            // If any of the four parts is missing, no handlers are attached, the text and style
            // are not set, and a pending LoadedAcion never runs.
            if (ShowBtnStory == null || ShowTextStory == null || _textControl == null || _contentPresenter == null)
            {
                return;
            }
            _textControl.Text = Text ?? string.Empty;
            // TextStyle is read only here, so later changes to TextStyle are not copied to the
            // TextBlock.
            _textControl.Style = TextStyle;


            ShowBtnStory.Completed += ShowBtnStory_Completed;
            ShowTextStory.Completed += ShowTextStory_Completed;

            _contentPresenter.PointerEntered += _contentPresenter_PointerEntered;
            _contentPresenter.PointerExited += _contentPresenter_PointerExited;

            if (LoadedAcion != null)
            {
                LoadedAcion();
            }
        }



        private bool isStart;
        private void ToggleTextControl_Loaded(object sender, RoutedEventArgs e)
        {
            collapseTimer = new DispatcherTimer();
            if (ShowTime > 0)
            {
                collapseTimer.Interval = TimeSpan.FromMilliseconds(ShowTime);
                collapseTimer.Tick += collapseTimer_Tick;
            }


        }

        /// <summary>
        /// The first tick after a restart only sets isStart, so the text returns on the second
        /// tick. With ShowTime 2000, the button stays for about 4000 ms after the timer starts.
        /// </summary>
        void collapseTimer_Tick(object sender, object e)
        {
            if (!this.isStart)
            {
                this.isStart = true;
                return;
            }
            if (ShowTextStory != null)
            {
                IsTextShow = true;
                ShowTextStory.Begin();
            }
            collapseTimer.Stop();
            ToggleControlManager.Remove(this);
        }


        /// <summary>
        /// True while the text is shown or being animated in. It is set before each storyboard
        /// starts and again when it completes, so the pointer handlers and ShowBtn see the new
        /// state at once.
        /// </summary>
        private bool IsTextShow = false;

        void ShowTextStory_Completed(object sender, object e)
        {
            IsTextShow = true;
        }
        void ShowBtnStory_Completed(object sender, object e)
        {
            IsTextShow = false;
        }

        /// <summary>
        /// While the button is shown, hovering stops the timer and clears isStart, so leaving
        /// restarts the full two-tick wait.
        /// </summary>
        void _contentPresenter_PointerEntered(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (IsTextShow) return;
            isStart = false;
            collapseTimer.Stop();
        }
        void _contentPresenter_PointerExited(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (IsTextShow) return;
            collapseTimer.Start();
        }

        private void ShowBtn()
        {
            // Acts only while the text is showing; otherwise nothing changes beyond clearing
            // isStart.
            isStart = false;
            if (!IsTextShow)
            {
                return;
            }
            if (ShowBtnStory != null)
            {
                IsTextShow = false;
                ShowBtnStory.Begin();
            }
            collapseTimer.Start();

            // Controls with an empty GroupName are never registered. Others collapse their group's
            // peers and then re-add themselves, since CollapseAll removes the caller too.
            if (!string.IsNullOrEmpty(GroupName))
            {
                ToggleControlManager.CollapseAll(this);
                ToggleControlManager.Add(this);
            }
        }



        #region  public method
        /// <summary>
        /// 显示按钮
        /// </summary>
        public void Show()
        {
            isStart = false;
            if (ShowBtnStory == null)
            {
                LoadedAcion = ShowBtn;
            }
            else
            {
                this.ShowBtn();
            }
       
        }

        public void Collapse()
        {
            collapseTimer.Stop();
            if (ShowTextStory != null)
            {
                IsTextShow = true;
                ShowTextStory.Begin();
            }
        }
        public string GetGroupName()
        {
            return this.GroupName;
        }
        #endregion

        private void ToggleTextControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Also detaches the Loaded and Unloaded handlers, so the control does not rebuild its
        /// timer if it is loaded again.
        /// </summary>
        public void Dispose()
        {
            ToggleControlManager.Remove(this);
            if (ShowBtnStory != null)
            {
                ShowBtnStory.Completed -= ShowBtnStory_Completed;
            }
            if (ShowTextStory != null)
            {
                ShowTextStory.Completed -= ShowTextStory_Completed;
            }
            if (_contentPresenter != null)
            {
                _contentPresenter.PointerEntered -= _contentPresenter_PointerEntered;
                _contentPresenter.PointerExited -= _contentPresenter_PointerExited;
            }
            this.Loaded -= ToggleTextControl_Loaded;
            this.Unloaded -= ToggleTextControl_Unloaded;
        }
    }
}
