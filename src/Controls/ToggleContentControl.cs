/*
 * A templated control that shows OnContent or OffContent through two ContentPresenters and
 * switches between them by running the two storyboards found in its template. Show begins the on
 * view and starts a DispatcherTimer of ShowTime milliseconds; when GroupName is set, it also calls
 * ToggleControlManager.CollapseAll and Add. The timer, or a call to Collapse, later switches back
 * to the off view. Hovering over the on view pauses the timer, and leaving restarts it. The
 * IsOffContentShow flag gates all of these paths, and Unloaded disposes the control by removing it
 * from the manager and unhooking its handlers.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;

namespace ZalteTec.Controls
{
    /// <summary>
    /// 可切换显示对象的控件
    /// 在ControlToggleManager中相同GroupName的控件，只会存在一个显示对象，新显示的控件会让其他控件折叠或是隐藏
    /// 2秒钟后或是鼠标离开会自动隐藏控件
    /// </summary>
    [TemplatePart(Name = "OffContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "OnContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "ShowOnContentStory", Type = typeof(Storyboard))]
    [TemplatePart(Name = "ShowOffContentStory", Type = typeof(Storyboard))]
    public class ToggleContentControl : Control, IToggleControl, IDisposable
    {
        public static readonly DependencyProperty OnContentProperty =
         DependencyProperty.Register("OnContent", typeof(FrameworkElement), typeof(ToggleContentControl), new PropertyMetadata(null));

        public FrameworkElement OnContent
        {
            get { return (FrameworkElement)GetValue(OnContentProperty); }
            set { SetValue(OnContentProperty, value); }
        }

        public static readonly DependencyProperty OffContentProperty =
       DependencyProperty.Register("OffContent", typeof(FrameworkElement), typeof(ToggleContentControl)
       , new PropertyMetadata(null, OffContentChanged));

        public FrameworkElement OffContent
        {
            get { return (FrameworkElement)GetValue(OffContentProperty); }
            set { SetValue(OffContentProperty, value); }
        }

        /// <summary>
        /// Only OffContent has a change callback. Before the template is applied the presenter is
        /// null, and OnApplyTemplate copies the value in instead.
        /// </summary>
        private static void OffContentChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            var target = o as ToggleContentControl;
            if (target._offContentPresenter != null)
            {
                target._offContentPresenter.Content = args.NewValue;
            }
        }

        /// <summary>
        /// Milliseconds between timer ticks, read once in the Loaded handler. A value of 0 or less
        /// leaves the timer without a Tick handler, so the on view never collapses by itself.
        /// </summary>
        public static readonly DependencyProperty ShowTimeProperty =
       DependencyProperty.Register("ShowTime", typeof(int), typeof(ToggleContentControl), new PropertyMetadata(2000));

        public int ShowTime
        {
            get { return (int)GetValue(ShowTimeProperty); }
            set { SetValue(ShowTimeProperty, value); }
        }

        /// <summary>
        /// An empty GroupName keeps ShowBtn from calling ToggleControlManager.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
       DependencyProperty.Register("GroupName", typeof(string), typeof(ToggleContentControl), new PropertyMetadata(string.Empty));

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        private ContentPresenter _offContentPresenter;
        private ContentPresenter _onContentPresenter;

        private DispatcherTimer collapseTimer;

        private Storyboard ShowOnContentStory;    //显示
        private Storyboard ShowOffContentStory;   //隐藏
   
        private Action LoadedAcion;
        /// <summary>
        /// Cleared whenever a show or hover resets the countdown; the first Tick after that only
        /// sets it back to true.
        /// </summary>
        private bool isStart = false;

        /// <summary>
        /// True from the moment a collapse begins until a show begins, and also set by the
        /// storyboard Completed handlers. It starts false, so a new control counts as showing the
        /// on view.
        /// </summary>
        private bool IsOffContentShow = false;

        public ToggleContentControl()
        {
            this.DefaultStyleKey = typeof(ToggleContentControl);
            this.Loaded += ToggleContentControl_Loaded;
            this.Unloaded += ToggleContentControl_Unloaded;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.ShowOnContentStory = GetTemplateChild("ShowOnContentStory") as Storyboard;
            this.ShowOffContentStory = GetTemplateChild("ShowOffContentStory") as Storyboard;
            this._offContentPresenter = GetTemplateChild("OffContentPresenter") as ContentPresenter;
            this._onContentPresenter = GetTemplateChild("OnContentPresenter") as ContentPresenter;

            // If any of the four template parts is missing, no events are wired and a deferred
            // Show stored in LoadedAcion does not run.
            if (ShowOnContentStory == null || ShowOffContentStory == null || _offContentPresenter == null || _onContentPresenter == null)
            {
                return;
            }
           
            ShowOnContentStory.Completed += ShowOnContentStory_Completed;
            ShowOffContentStory.Completed += ShowOffContentStory_Completed;

            //鼠标进入，离开的事件添加
            _onContentPresenter.PointerEntered += _contentPresenter_PointerEntered;
            _onContentPresenter.PointerExited +=_contentPresenter_PointerExited;

            _onContentPresenter.Content = this.OnContent;
            _offContentPresenter.Content = this.OffContent;

            // Runs a Show that was requested before the storyboards existed.
            if (LoadedAcion != null)
            {
                LoadedAcion();
            }
        }

        void ToggleContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Show, Collapse and the pointer handlers all use this timer, so they depend on Loaded
            // having run first.
            collapseTimer = new DispatcherTimer();
            if (ShowTime > 0)
            {
                collapseTimer.Interval = TimeSpan.FromMilliseconds(ShowTime);
                collapseTimer.Tick += collapseTimer_Tick;
            }
        }

        void collapseTimer_Tick(object sender, object e)
        {
            //由于第一次加载或是显示控件时，要启动计时器，计时器启动时也会触发Tick事件，为了避免计时器启动就触发Tick事件，所以第一次允许通过
            if (!isStart)
            {
                isStart = true;
                return;
            }
            // With the default ShowTime of 2000, ticks come 2000 ms apart. After Start, the check
            // above swallows the first tick and the second tick collapses the control.
            if (ShowOffContentStory != null)
            {
                IsOffContentShow = true;
                ShowOffContentStory.Begin();
            }
            collapseTimer.Stop();
            ToggleControlManager.Remove(this);
        }

        void ShowOffContentStory_Completed(object sender, object e)
        {
            IsOffContentShow = true;
        }

        void ShowOnContentStory_Completed(object sender, object e)
        {
            IsOffContentShow = false;
        }

        /// <summary>
        /// Hovering over the on view pauses the countdown, and resetting isStart makes the next
        /// countdown skip its first tick again. Hover is ignored while the off view is showing or
        /// hiding.
        /// </summary>
        void _contentPresenter_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            if (IsOffContentShow)
            {
                return;
            }
            isStart = false;
            collapseTimer.Stop();
        }

        void _contentPresenter_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            if (IsOffContentShow)
            {
                return;
            }
            // Leaving the on view restarts the countdown from a full interval.
            collapseTimer.Start();
        }

        void ShowBtn()
        {
            isStart = false;
            // Show does nothing while the on view is already visible (IsOffContentShow false),
            // which also keeps the group manager from re-adding the control.
            if (!IsOffContentShow)
            {
                return;
            }
            if (ShowOnContentStory!=null)
            {
                IsOffContentShow = false;
                ShowOnContentStory.Begin();
            }
            collapseTimer.Start();
            if (!string.IsNullOrEmpty(GroupName))
            {
                // CollapseAll receives this control and runs before Add, after this control's own
                // storyboard has already begun.
                ToggleControlManager.CollapseAll(this);
                ToggleControlManager.Add(this);
            }
        }

        public void Show()
        {
            isStart = false;
            // ShowOnContentStory stays null until OnApplyTemplate finds it. An early Show is
            // therefore deferred by storing ShowBtn for OnApplyTemplate to run.
            if (ShowOnContentStory == null)
            {
                LoadedAcion = ShowBtn;
                return;
            }
            ShowBtn();
        }

        public void Collapse()
        {
            // Unlike the timer path, this does not call ToggleControlManager.Remove.
            collapseTimer.Stop();

            if (ShowOffContentStory != null)
            {
                IsOffContentShow = true;
                ShowOffContentStory.Begin();
            }
        }

        public string GetGroupName()
        {
            return GroupName;
        }

        void ToggleContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            ToggleControlManager.Remove(this);
            // Each removal is null-guarded because OnApplyTemplate may not have found every part.
            if (ShowOnContentStory != null)
            {
                ShowOnContentStory.Completed -= ShowOnContentStory_Completed;
            }
            if (ShowOffContentStory != null)
            {
                ShowOffContentStory.Completed -= ShowOffContentStory_Completed;
            }
            if (_onContentPresenter != null)
            {
                _onContentPresenter.PointerEntered -= _contentPresenter_PointerEntered;
                _onContentPresenter.PointerExited -= _contentPresenter_PointerExited;
            }
            this.Loaded -= ToggleContentControl_Loaded;
            this.Unloaded -= ToggleContentControl_Unloaded;
        }
    }
}
