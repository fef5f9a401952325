/*
 * Builds a horizontal tab strip from the TabContent items: each item gets a TabHeaderButton in
 * PART_Head and a place in PART_RootElement, and two lists pair each header with its content by
 * index. A header click, SetCurrent and Back all go through tbBtn_Click, which marks the header
 * and calls SetCurrentTab. SetCurrentTab shows the new page at once, animates it in with a
 * template storyboard and raises TabChanged. Switching, closing and Back share CurrentIndex and
 * LastIndex. Back and SetFullScreen need the template applied first; SetCurrent applies it itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace ZalteTec.Controls
{
    [TemplatePart(Name = "PART_LOGO", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_Head", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_RootElement", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_HEAD_CONTAINER", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_HeadExpandRegion", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_Footer", Type = typeof(Grid))]
    public class TabControl : ItemsControl
    {
        /// <summary>
        /// Footer, ExpandRegion and LogoRegion default to null and have no change callback; the
        /// code here only stores and returns them.
        /// </summary>
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(FrameworkElement), typeof(TabControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ExpandRegionProperty = DependencyProperty.Register("ExpandRegion", typeof(FrameworkElement), typeof(TabControl), new PropertyMetadata(null));
        public static readonly DependencyProperty LogoRegionProperty = DependencyProperty.Register("LogoRegion", typeof(FrameworkElement), typeof(TabControl), new PropertyMetadata(null));


        /// <summary>
        /// Raised after each switch, once CurrentIndex already points at the new tab, with that
        /// tab's TabID as sender and null event args.
        /// </summary>
        public event EventHandler TabChanged;


        public FrameworkElement Footer
        {
            get { return (FrameworkElement)GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }
        public FrameworkElement ExpandRegion
        {
            get { return (FrameworkElement)GetValue(ExpandRegionProperty); }
            set { SetValue(ExpandRegionProperty, value); }
        }
        public FrameworkElement LogoRegion
        {
            get { return (FrameworkElement)GetValue(LogoRegionProperty); }
            set { SetValue(LogoRegionProperty, value); }
        }
        /// <summary>
        /// When true, a clicked header is rotated to the front of the strip, and every switch uses
        /// the slide from the right whatever its direction.
        /// </summary>
        public bool InCircle { get; set; }

        public double HeadHeight { get; set; }
        /// <summary>
        /// Null until the template has built the tab list.
        /// </summary>
        public string CurrentTabID
        {
            get
            {
                if (TabContents == null)
                    return null;
                return TabContents[CurrentIndex].TabID;
            }
        }

        protected StackPanel headPanel;
        protected StackPanel headExpandPanel;
        protected StackPanel headContainer;
        protected StackPanel LogoPanel;
        protected Grid contentGrid;
        protected Grid FooterGrid;
        /// <summary>
        /// CurrentIndex and LastIndex index both TabContents and TabHeaders; LastIndex is the tab
        /// shown before the latest switch, and Back returns to it.
        /// </summary>
        int CurrentIndex = 0;
        int LastIndex = 0;
        /// <summary>
        /// Closed tabs stay in both lists, so an index always names the same header and content
        /// pair.
        /// </summary>
        List<TabContent> TabContents;
        List<TabHeaderButton> TabHeaders;

        Storyboard ToRight_story;
        Storyboard ToLeft_story;

        DoubleAnimation CenterToRight;
        DoubleAnimation LeftToCenter;

        DoubleAnimation CenterToLeft;
        DoubleAnimation RightToCenter;

        DoubleAnimation ToLeftOpcity;
        DoubleAnimation ToRightOpcity;


        /// <summary>
        /// Toggle state for SetFullScreen; the three Old values hold the page's grid placement from
        /// before it was enlarged.
        /// </summary>
        bool IsFullScreen;
        object OldRowSpan;
        object OldZIndex;
        object OldRow;

        public TabControl()
        {
            this.DefaultStyleKey = typeof(TabControl);
        }

        /// <summary>
        /// Moves each TabContent item into the content row of the root grid and gives it a header
        /// button showing its ShowName; headers and contents share indexes. The first tab starts
        /// shown and current. Each story holds the incoming page's slide first and its fade-in
        /// second.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            headPanel = GetTemplateChild("PART_Head") as StackPanel;
            contentGrid = GetTemplateChild("PART_RootElement") as Grid;

            // Both stories come from the root grid's resources, and SetCurrentTab retargets their
            // animations and changes their From on every switch.
            ToRight_story = contentGrid.Resources["ToRight_story"] as Storyboard;
            ToLeft_story = contentGrid.Resources["ToLeft_story"] as Storyboard;

            LeftToCenter = ToRight_story.Children[0] as DoubleAnimation;
            ToRightOpcity = ToRight_story.Children[1] as DoubleAnimation;

            RightToCenter = ToLeft_story.Children[0] as DoubleAnimation;
            ToLeftOpcity = ToLeft_story.Children[1] as DoubleAnimation;

            ToRight_story.Completed += Storyboard_Completed;
            ToLeft_story.Completed += Storyboard_Completed;

            TabContents = new List<TabContent>();
            TabHeaders = new List<TabHeaderButton>();
            foreach (object obj in Items)
            {
                TabContent tabContent = obj as TabContent;
                if (tabContent != null)
                {
                    tabContent.SetValue(Grid.RowProperty, 1);
                    TabHeaderButton tbBtn = new TabHeaderButton();
                    tbBtn.HeaderText = tabContent.ShowName;
                    tbBtn.CanClose = tabContent.CanClose;
                    tbBtn.CloseEvent = (s, e) => CloseTab(tbBtn);
                    tbBtn.Click += tbBtn_Click;
                    headPanel.Children.Add(tbBtn);
                    contentGrid.Children.Add(tabContent);
                    TabContents.Add(tabContent);
                    TabHeaders.Add(tbBtn);
                }
            }
            CurrentIndex = 0;
            LastIndex = 0;
            for (int i = 0; i < TabContents.Count; i++)
            {
                TabContents[i].Visibility = i == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            if (TabHeaders.Count > 0)
                TabHeaders[0].IsCurrentTab = true;
        }

        /// <summary>
        /// SetCurrent, Back and CloseTab also call this directly with null args, and a null sender
        /// does nothing. The index comes from TabHeaders, not from the header's position in the
        /// panel, and the two can differ after rotation or reopening.
        /// </summary>
        void tbBtn_Click(object sender, RoutedEventArgs e)
        {
            TabHeaderButton tbBtn = sender as TabHeaderButton;
            if (tbBtn == null)
                return;
            foreach (var btn in TabHeaders)
            {
                btn.IsCurrentTab = false;
            }
            tbBtn.IsCurrentTab = true;
            int index = TabHeaders.IndexOf(tbBtn);
            SetCurrentTab(index);

            if (!InCircle)
                return;
            // Rotation example: with the strip A B C D and C at panel position 2, A and then B
            // move to the end, giving C D A B.
            int countToMove = headPanel.Children.IndexOf(tbBtn);
            for (int i = 0; i < countToMove; i++)
            {
                var temp = headPanel.Children.ElementAt(0);
                headPanel.Children.Remove(temp);
                headPanel.Children.Add(temp);
            }
        }

        void SetCurrentTab(int index)
        {
            // An index equal to the current one, or -1 for a header that is not found, changes
            // nothing.
            if (index == CurrentIndex || index < 0)
                return;
            Panel showTab;
            Panel hideTab;
            Storyboard moveStory=null;
            double width = this.ActualWidth;
            // Example with width 500: going back starts the new page at From = -100, and going
            // forward or in circle mode starts it at +100. The outgoing page is collapsed at once,
            // so only the incoming page animates. A NaN width leaves the previous or template From
            // in place.
            if (index < CurrentIndex && !InCircle)
            {
                hideTab = TabContents[CurrentIndex];
                showTab = TabContents[index];
                moveStory = ToRight_story;
                moveStory.Stop();
                if (!double.IsNaN(width))
                    LeftToCenter.From = -width * 0.2;
                hideTab.Visibility = Visibility.Collapsed;
                showTab.Visibility = Visibility.Visible;



                Storyboard.SetTarget(ToRightOpcity, showTab);
                Storyboard.SetTarget(LeftToCenter, showTab);
            }
            else
            {
                hideTab = TabContents[CurrentIndex];
                showTab = TabContents[index];
                moveStory = ToLeft_story;
                moveStory.Stop();
                if (!double.IsNaN(width))
                    RightToCenter.From = width * 0.2;
                hideTab.Visibility = Visibility.Collapsed;
                showTab.Visibility = Visibility.Visible;

                Storyboard.SetTarget(ToLeftOpcity, showTab);
                Storyboard.SetTarget(RightToCenter, showTab);
            }
            moveStory.Begin();
           
            // LastIndex has to take the old CurrentIndex before CurrentIndex is overwritten,
            // because Back depends on this pair.
            LastIndex = CurrentIndex;
            CurrentIndex = index;
            if (TabChanged != null)
                TabChanged(TabContents[CurrentIndex].TabID, null);
        }

        /// <summary>
        /// Relies on CurrentIndex being updated right after Begin, so the page switched to last is
        /// the one that stays visible.
        /// </summary>
        void Storyboard_Completed(object sender, object e)
        {
            //移动动画完成后，将没有显示的区域都Visibility置为Collapsed
            for (int i = 0; i < TabContents.Count; i++)
            {
                if (i != CurrentIndex)
                    TabContents[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closing the current tab first goes back to the previous tab, or with none to go back to,
        /// to the frontmost other header's tab, so the removed content is never the one showing;
        /// Back no longer leads to the closed tab. The header and content stay in the lists, so
        /// OpenTab and SetCurrent can show them again by the same index.
        /// </summary>
        void CloseTab(TabHeaderButton tabButton)
        {
            int index = TabHeaders.IndexOf(tabButton);
            if (index == -1)
                return;
            if (index == CurrentIndex)//如果关闭的是当前tab则conten区定位到最前一个Button所指向的Tab
            {
                if (LastIndex == CurrentIndex)
                    tbBtn_Click(headPanel.Children.OfType<TabHeaderButton>().FirstOrDefault(b => b != tabButton), null);
                else
                    Back();
            }
            headPanel.Children.Remove(tabButton);
            contentGrid.Children.Remove(TabContents[index]);
            // Example: with tab 0 showing and tab 2 as the last tab, closing tab 2 sets LastIndex
            // to 0, so a later Back clicks the current header and SetCurrentTab ignores it.
            if (LastIndex == index)
                LastIndex = CurrentIndex;
        }

        /// <summary>
        /// Appends both at the end of their panels, so a reopened header comes after the others;
        /// the current tab does not change.
        /// </summary>
        void OpenTab(int index)
        {
            headPanel.Children.Add(TabHeaders[index]);
            contentGrid.Children.Add(TabContents[index]);
        }

        /// <summary>
        /// 设置当前tab，使得content指向该id的tab内容
        /// </summary>
        /// <param name="tabId">设置当前Tab的ID</param>
        public void SetCurrent(string tabId)
        {
            // A control that has not been shown yet (the snapped view until its first snap) gets
            // its template here, so its tabs exist.
            ApplyTemplate();
            if (TabContents == null)
                return;

            // The first tab with a matching TabID wins, and an unknown ID leaves the control
            // unchanged.
            TabContent tab = TabContents.FirstOrDefault(c => c.TabID == tabId);
            if (tab == null)
                return;
            int index = TabContents.IndexOf(tab);
            // A closed tab is put back into the strip and the content grid before it is clicked.
            if (!headPanel.Children.Contains(TabHeaders[index]))
            {
                headPanel.Children.Add(TabHeaders[index]);
                contentGrid.Children.Add(TabContents[index]);
            }
            tbBtn_Click(TabHeaders[index], null);
        }

        /// <summary>
        /// Two Back calls in a row toggle between two tabs: with current 3 and last 1, Back shows
        /// tab 1 and sets last to 3.
        /// </summary>
        public void Back()
        {
            tbBtn_Click(TabHeaders[LastIndex], null);
        }

        /// <summary>
        /// Acts on whichever tab is current at each call. The first call saves that tab's row, row
        /// span and z-index, then spreads it over every row from row 0 with z-index 10. The next
        /// call writes the saved values back.
        /// </summary>
        public void SetFullScreen()
        {
            var tab = TabContents[CurrentIndex];
            if (!IsFullScreen)
            {
                OldRowSpan = tab.GetValue(Grid.RowSpanProperty);
                OldRow = tab.GetValue(Grid.RowProperty);
                OldZIndex = tab.GetValue(Canvas.ZIndexProperty);

                // Example: with three row definitions the page spans rows 0 to 2.
                tab.SetValue(Grid.RowSpanProperty, contentGrid.RowDefinitions.Count);
                tab.SetValue(Canvas.ZIndexProperty, 10);
                tab.SetValue(Grid.RowProperty, 0);
            }
            else
            {
                tab.SetValue(Grid.RowSpanProperty, OldRowSpan);
                tab.SetValue(Canvas.ZIndexProperty, OldZIndex);
                tab.SetValue(Grid.RowProperty, OldRow);
            }
            IsFullScreen = !IsFullScreen;
        }

        /// <summary>
        /// 获取Tab选择按钮
        /// </summary>
        public TabHeaderButton GetHeaderButton(string tabId)
        {
            // Returns the header even for a closed tab whose button is no longer in the strip, and
            // null before the template exists or for an unknown ID.
            if (TabContents == null)
                return null;
            TabContent tab = TabContents.FirstOrDefault(c => c.TabID == tabId);
            if (tab == null)
                return null;
            int index = TabContents.IndexOf(tab);
            return TabHeaders[index];
        }
    }
}
