using System.ComponentModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using ZalteTec.ViewModels;

namespace ZalteTec.UserControls
{
    /// <summary>
    /// Pages through the inherited MvViewModel: the buttons step its 0-based PageIndex, whose
    /// setter fetches the page, and the text shows the 1-based page out of the page count.
    /// </summary>
    public sealed partial class Pager : UserControl
    {
        public Pager()
        {
            this.InitializeComponent();
            this.DataContextChanged += Pager_DataContextChanged;
        }

        private void Pager_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            MvViewModel viewModel = args.NewValue as MvViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.PropertyChanged -= viewModel_PropertyChanged;
            viewModel.PropertyChanged += viewModel_PropertyChanged;
            ShowPage(viewModel);
        }

        void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowPage(sender as MvViewModel);
        }

        /// <summary>
        /// E.g. PageIndex 1 of 45 MVs at 20 a page shows "2/3".
        /// </summary>
        private void ShowPage(MvViewModel viewModel)
        {
            int pageCount = (viewModel.TotalCount + viewModel.PageSize - 1) / viewModel.PageSize;
            tbPage.Text = string.Format("{0}/{1}", viewModel.PageIndex + 1, pageCount);
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            MvViewModel viewModel = DataContext as MvViewModel;
            if (viewModel != null && viewModel.PageIndex > 0)
            {
                viewModel.PageIndex--;
            }
        }

        /// <summary>
        /// Stops at the last page: the next page must start below TotalCount.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            MvViewModel viewModel = DataContext as MvViewModel;
            if (viewModel != null && (viewModel.PageIndex + 1) * viewModel.PageSize < viewModel.TotalCount)
            {
                viewModel.PageIndex++;
            }
        }
    }
}
