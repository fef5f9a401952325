/*
 * Defines a Grid used as one tab page. It carries a display name and an ID as bindable dependency
 * properties, plus plain flags that say whether the page shows its header, header button and
 * footer and whether it may be removed when closed. Each instance starts with a four-part
 * transform group as its RenderTransform, ready to be animated.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Input;

namespace ZalteTec.Controls
{
    public class TabContent : Grid
    {
        /// <summary>
        /// Both string properties default to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty ShowNameProperty =
    DependencyProperty.Register("ShowName", typeof(string), typeof(TabContent), new PropertyMetadata(string.Empty));

        public string ShowName
        {
            get { return (string)GetValue(ShowNameProperty); }
            set { SetValue(ShowNameProperty, value); }
        }
        public static readonly DependencyProperty TabIDProperty =
             DependencyProperty.Register("TabID", typeof(string), typeof(TabContent), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Tab ID
        /// </summary>
        public string TabID
        {
            get { return (string)GetValue(TabIDProperty); }
            set { SetValue(TabIDProperty, value); }
        }
        /// <summary>
        /// 指示Tab 是否处于关闭状态
        /// </summary>
        public bool IsCollapse { get; set; }


        /// <summary>
        /// The three display flags default to true, unlike IsCollapse and CanClose, which start
        /// false as auto-properties.
        /// </summary>
        bool _isShowHeaderButton = true;
        bool _isShowHeader = true;
        bool _isShowFooter = true;
        /// <summary>
        /// 显示Tab 页是 是否需要显示Header 中btnprevious 按钮
        /// </summary>
        public bool IsShowHeaderButton
        {
            get
            {
                return _isShowHeaderButton;
            }
            set { _isShowHeaderButton = value; }
        }
        /// <summary>
        /// 是否显示Tab 页面的Header
        /// </summary>
        public bool IsShowHeader
        {
            get { return _isShowHeader; }
            set { _isShowHeader = value; }
        }
        /// <summary>
        /// 是否显示Tab 页面的底部(TabContainerFooter)
        /// </summary>
        public bool IsShowFooter
        {
            get { return _isShowFooter; }
            set { _isShowFooter = value; }
        }

        /// <summary>
        /// Tab页在关闭的时候,是否可以删除
        /// </summary>
        public bool CanClose { get; set; }
        public TabContent()
            : base()
        {
            // Children are added in the order scale, skew, rotate, translate. That order sets how
            // the transforms compose and gives each child its index, which storyboard paths that
            // address the group by index depend on.
            var trans = new TransformGroup();
            var sc = new ScaleTransform();
            var skew = new SkewTransform();
            var rotate = new RotateTransform();
            var translate = new TranslateTransform();
            trans.Children.Add(sc);
            trans.Children.Add(skew);
            trans.Children.Add(rotate);
            trans.Children.Add(translate);
            this.RenderTransform = trans;

        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

        }

    }
}
