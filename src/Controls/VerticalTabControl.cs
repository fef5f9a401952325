/*
 * A vertical tab strip: each TabContent gets a plain Button in PART_Head and goes into grid column
 * 1. A click colors that header white and the rest gray, then switches pages. A switch slides the
 * outgoing page out and the incoming page in along the control's height with two shared
 * storyboards, and Storyboard_Completed then collapses every page but the current one. Only
 * CurrentIndex is tracked: there is no Back, no closing and no change event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace ZalteTec.Controls
{
    [TemplatePart(Name = "PART_Head", Type = typeof(StackPanel))]
    [TemplatePart(Name = "RootElement", Type = typeof(Grid))]
    public class VerticalTabControl : ItemsControl
    {
        protected StackPanel headPanel;
        protected Grid contentGrid;

        Storyboard ToButtom_story;
        Storyboard ToTop_story;

        DoubleAnimation CenterToButtom;
        DoubleAnimation TopToCenter;

        DoubleAnimation CenterToTop;
        DoubleAnimation ButtomToCenter;

        /// <summary>
        /// Indexes both TabContents and TabHeaders, which are filled in the same order.
        /// </summary>
        int CurrentIndex = 0;
        List<TabContent> TabContents;
        List<Button> TabHeaders;

        public VerticalTabControl()
        {
            
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            headPanel = GetTemplateChild("PART_Head") as StackPanel;
            contentGrid = GetTemplateChild("RootElement") as Grid;

            // The application's ToRight_story and ToLeft_story move a page along Y (not the tab
            // control's template stories of the same names); the offsets are written into their
            // animations on every switch.
            ToButtom_story = TabCommon.GetResource("ToRight_story") as Storyboard;
            ToTop_story = TabCommon.GetResource("ToLeft_story") as Storyboard;

            // In each story the first animation moves the outgoing page and the second moves the
            // incoming page.
            CenterToButtom = ToButtom_story.Children[0] as DoubleAnimation;
            TopToCenter = ToButtom_story.Children[1] as DoubleAnimation;

            CenterToTop = ToTop_story.Children[0] as DoubleAnimation;
            ButtomToCenter = ToTop_story.Children[1] as DoubleAnimation;

            // Removing the handler before adding it keeps a single handler from this control on
            // each shared story when the template is applied again.
            ToButtom_story.Completed -= Storyboard_Completed;
            ToButtom_story.Completed += Storyboard_Completed;

            ToTop_story.Completed -= Storyboard_Completed;
            ToTop_story.Completed += Storyboard_Completed;

            TabContents = new List<TabContent>();
            TabHeaders = new List<Button>();
            foreach (object obj in Items)
            {
                TabContent tabContent = obj as TabContent;
                if (tabContent != null)
                {
                    tabContent.SetValue(Grid.ColumnProperty, 1);
                    Button tbBtn = new Button();
                    tbBtn.Content = tabContent.ShowName;
                    tbBtn.Click -= tbBtn_Click;
                    tbBtn.Click += tbBtn_Click;
                    headPanel.Children.Add(tbBtn);
                    TabContents.Add(tabContent);
                    TabHeaders.Add(tbBtn);

                }
            }
            // Only the first page is made visible; the others keep whatever visibility they had,
            // and no header is highlighted until a click.
            CurrentIndex = 0;
            if (TabContents.Count > 0)
                TabContents[0].Visibility = Visibility.Visible;
        }

        void tbBtn_Click(object sender, RoutedEventArgs e)
        {
            Button tbBtn = sender as Button;
            if (tbBtn == null)
                return;
            foreach (var btn in TabHeaders)
            {
                // New brushes are created on each click: every header goes gray, then the clicked
                // one goes white.
                btn.Foreground = new SolidColorBrush(Windows.UI.Colors.Gray);
            }
            tbBtn.Foreground = new SolidColorBrush(Windows.UI.Colors.White);
            int index = TabHeaders.IndexOf(tbBtn);
            SetCurrentTab(index);
        }

        void SetCurrentTab(int index)
        {
            // The current index, or -1 for an unknown button, does nothing.
            if (index == CurrentIndex || index < 0)
                return;
            Panel showTab;
            Panel hideTab;
            Storyboard moveStory=null;
            double height = this.ActualHeight;
            // Example with height 600: going back, the old page moves to 600 and the new page
            // starts at -600; going forward, the old page moves to -600 and the new page starts at
            // 600.
            if (index < CurrentIndex)
            {
                hideTab = TabContents[CurrentIndex];
                showTab = TabContents[index];
                moveStory = ToButtom_story;
                // A slide still running the other way is stopped too, so only one story moves the
                // pages.
                ToTop_story.Stop();
                moveStory.Stop();
                if (!double.IsNaN(height))
                {
                    CenterToButtom.To = height;
                    TopToCenter.From = -1 * height;
                }
                // The outgoing page stays visible during the slide and is collapsed only when the
                // story completes.
                showTab.Visibility = Visibility.Visible;

                Storyboard.SetTarget(CenterToButtom, hideTab);
                Storyboard.SetTarget(TopToCenter, showTab);
            }
            else
            {
                hideTab = TabContents[CurrentIndex];
                showTab = TabContents[index];
                moveStory = ToTop_story;
                ToButtom_story.Stop();
                moveStory.Stop();
                if (!double.IsNaN(height))
                {
                    CenterToTop.To= -1 * height;
                    ButtomToCenter.From = height;
                }
                showTab.Visibility = Visibility.Visible;

                Storyboard.SetTarget(CenterToTop, hideTab);
                Storyboard.SetTarget(ButtomToCenter, showTab);
            }
            moveStory.Begin();
            // Set after Begin; Storyboard_Completed reads it to decide which page stays visible.
            CurrentIndex = index;
        }

        void Storyboard_Completed(object sender, object e)
        {
            //移动动画完成后，将没有显示的区域都Visibility置为Collapsed
            for (int i = 0; i < TabContents.Count; i++)
            {
                if (i != CurrentIndex)
                    TabContents[i].Visibility = Visibility.Collapsed;
            }
        }

    }
}
