/*
 * Shows a short text tip inside a parent panel and removes it again after a countdown. The
 * constructor that takes a panel and a time in milliseconds creates a one-second DispatcherTimer
 * and turns the time into a number of ticks. On Loaded the control centres itself horizontally in
 * the parent, places itself lower down and starts the timer. Each tick counts down, and once the
 * count drops below zero the control stops the timer and takes itself out of the parent's
 * Children.
 */
using ZalteTec.Common;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace ZalteTec.Controls
{
    public sealed partial class PopupTips : UserControl, IDisposable
    {
        #region 定义依赖属性

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(PopupTips), new PropertyMetadata(null, TextChanged));

        private static void TextChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            PopupTips pt = o as PopupTips;
            // Copies each new Text value into the tbContont element, so setting Text in code or
            // through a binding updates what is shown.
            pt.tbContont.Text = args.NewValue.ToString();
        }

        #endregion

        private DispatcherTimer showTimer;
        private int interval = 1000;
        private int times;
        private Panel ParentPanel;
        private void PopupTips_Loaded(object sender, RoutedEventArgs e)
        {
            double left = (ParentPanel.ActualWidth - Width) / 2;
            // The free space is (parent height − own height); dividing by 5 and multiplying by 4
            // puts the top edge four fifths of the way down it.
            double top = (ParentPanel.ActualHeight - ActualHeight) / 5 * 4;  // 往下挪，离底部距离为高度的5分之1
            // Canvas.Left and Canvas.Top are attached properties, so they only move the control
            // when ParentPanel is a Canvas.
            this.SetValue(Canvas.LeftProperty, left);
            this.SetValue(Canvas.TopProperty, top);
            Start();
        }

        public PopupTips()
        {
            this.InitializeComponent();
            this.Loaded += PopupTips_Loaded;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="millionSecond">值为-1,表示一直显示;值大于等于0则表示会定时消失时间为该值</param>
        public PopupTips(Panel parent, int millionSecond)
            : this()
        {
            // The parent is kept so Loaded can measure it and the tick handler can remove the
            // control from it.
            ParentPanel = parent;
            // times is a count of ticks of interval milliseconds each.
            this.times = millionSecond / interval;
            showTimer = new DispatcherTimer();
            showTimer.Interval = TimeSpan.FromMilliseconds(interval);
            showTimer.Tick += showTimer_Tick;
        }

        private void showTimer_Tick(object sender, object e)
        {
            // The test reads the count before decrementing it. With 3000 ms, times is 3 and the
            // test sees 3, 2, 1, 0 and then -1, so the control is removed on the fifth tick.
            if (times-- < 0)    
            {    //  表示到时间了,消失
                showTimer.Stop();
                ParentPanel.Children.Remove(this);
            }
        }

        /// <summary>
        /// 开始计时关闭
        /// </summary>
        public void Start()
        {
            showTimer.Start();
        }

        /// <summary>
        /// 释放相关资源
        /// </summary>
        public void Dispose()
        {
            if (showTimer != null)
            {
                // Unhooks the handler and drops the timer reference; the null check lets Dispose
                // be called more than once.
                showTimer.Tick-=showTimer_Tick;
                showTimer = null;
            }
        }
    }
}
