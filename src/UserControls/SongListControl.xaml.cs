/*
 * Shows a list of songs in a grid. Setting the ListSource dependency property, whether in code or
 * through a binding, passes the list straight on as the ItemGridView's ItemsSource.
 */
using ZalteTec.Models;
using System.Collections.Generic;
using ZalteTec.ViewModels;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace ZalteTec.UserControls
{
    public sealed partial class SongListControl : UserControl
    {
        public static readonly DependencyProperty ListSourceProperty =
            DependencyProperty.Register("ListSource", typeof(List<SongInfo>), typeof(SongListControl), new PropertyMetadata(null,ListSourceChanged));
        public List<SongInfo> ListSource
        {
            get { return (List<SongInfo>)GetValue(ListSourceProperty); }
            set { SetValue(ListSourceProperty, value); }
        }
        private static void ListSourceChanged(object o, DependencyPropertyChangedEventArgs args)
        {
            SongListControl slc = o as SongListControl;
            // The list is handed over as is. A plain List<T> raises no change notifications, so
            // adding items to the same list does not refresh the grid; assigning a different list
            // does.
            slc.ItemGridView.ItemsSource = args.NewValue;
        }
        public SongListControl()
        {
            this.InitializeComponent();
        }

        private void ItemGridView2_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
