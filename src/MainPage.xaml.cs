/*
 * Hosts two views of the same content, a full-width one and a 320-wide snapped one, and switches
 * between them as the window's view state and the display orientation change. Loading the page
 * hooks orientation and window-size events, and unloading unhooks them. Every such event ends in
 * SetCurrentOrientation, which maps the current state to a visual state. When that state differs
 * from the last one, it also resizes, stops and initialises the views. Search keywords and
 * activation files from outside go to the full view only.
 */
using ZalteTec.Common.DragDrop;
using ZalteTec.Controls.MessageBox;
using ZalteTec.Views;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;

// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上提供

namespace ZalteTec
{
    public sealed partial class MainPage : UserControl, IRootPage 
    {

        /// <summary>
        /// The height is captured once, on the first layout pass; the width is the screen's,
        /// taken from the window whenever it is full or filled.
        /// </summary>
        private double FullWidth;
        private double FullHeight;

        /// <summary>
        /// Kept so Page_Unloaded removes the same delegate that Page_Loaded added.
        /// </summary>
        private DisplayPropertiesEventHandler _displayHandler;

        string lastViewState = string.Empty;

        public MainPage()
        {
            InitializeComponent();
        }

        // Initialize the dynamic layout.
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBox.Register(LayoutRoot);
            // Sizes the full view to the page before the first state pass, which may change it
            // again.
            fullMainView.Width = ActualWidth;
            fullMainView.Height = ActualHeight;

            if (_displayHandler == null)
                _displayHandler = Page_OrientationChanged;
            DisplayProperties.OrientationChanged += _displayHandler;
            Window.Current.SizeChanged += MainPage_ViewStateChanged;
            SetCurrentOrientation(this);
        }

        // Destroy the dynamic layout.
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            DisplayProperties.OrientationChanged -= _displayHandler;
            Window.Current.SizeChanged -= MainPage_ViewStateChanged;
        }
        private void MainPage_ViewStateChanged(object sender, Windows.UI.Core.WindowSizeChangedEventArgs args)
        {
            SetCurrentOrientation(this);
        }

        // Handle the orientation change.
        private void Page_OrientationChanged(object sender)
        {
            SetCurrentOrientation(this);
        }

        // Change the layout orientation.
        void SetCurrentOrientation(Control viewStateAwareControl)
        {
            // Zero means not yet measured; after the first call the height is never taken again.
            if (FullHeight==0) {
                // If the page has not been laid out yet this is still 0, and the next call tries
                // again.
                FullHeight = this.ActualHeight;
            }

            string state = GetViewState();
            // A filled window is the screen less the 320-wide snapped view; a snapped or portrait
            // window keeps the width last taken.
            if (state == "Full")
                FullWidth = Window.Current.Bounds.Width;
            else if (state == "Fill")
                FullWidth = Window.Current.Bounds.Width + 320;
            
            // The visual state is applied on every call, even when the state is unchanged, before
            // the early return below.
            VisualStateManager.GoToState(viewStateAwareControl, state, false);

            // Window resizes that stay within one state end here, so the views are not stopped or
            // reinitialised again.
            if (lastViewState == state) {
                return;
            }
            switch (state) {
                case "Snapped":
                    
                    // The snapped view borrows the full view's data context only the first time;
                    // the full view is stopped while snapped.
                    snapMainView.Width = 320;
                    snapMainView.Height = FullHeight;
                    if (snapMainView.DataContext == null)
                    {
                        snapMainView.SetDataContext(fullMainView.DataContext);
                    }
                    fullMainView.Stop();
                    snapMainView.InitLayout();
                    break;
                case "Fill":
                    
                    // Example: a filled window 1046 wide gives FullWidth 1366 above, so the full
                    // view is 1366 - 320 = 1046 wide, the window's own width.
                    fullMainView.Width = FullWidth - 320;
                    fullMainView.Height = FullHeight;
                    // Only leaving Snapped stops the snapped view; a switch between Fill and Full
                    // just resizes and reinitialises the full view.
                    if (lastViewState == "Snapped")
                    {
                        snapMainView.Stop();
                    }
                    fullMainView.InitLayout();
                    break;
                case "Full":
                    fullMainView.Width =  FullWidth ;
                    fullMainView.Height = FullHeight ;
                    if (lastViewState == "Snapped")
                    {
                        snapMainView.Stop();
                    }
                    fullMainView.InitLayout();
                    break;
            }
            // Portrait has no case above, so it changes only the visual state, yet it is still
            // recorded here; returning from Portrait to any other state therefore runs that
            // state's branch.
            lastViewState = state;
        }

        string GetViewState() {
            var orientation = DisplayProperties.CurrentOrientation;
            // Orientation is checked first, so a portrait display yields "Portrait" whatever the
            // application view state is.
            if (orientation == DisplayOrientations.Portrait || orientation == DisplayOrientations.PortraitFlipped)
                return "Portrait";

            var currentState = ApplicationView.Value;
            switch (currentState)
            {
                case ApplicationViewState.FullScreenLandscape: return "Full";
                case ApplicationViewState.Filled: return "Fill";
                case ApplicationViewState.Snapped: return "Snapped";
            }

            // Any view state not matched above falls back to "Full".
            return "Full";
        }

        public void SetKeyword(string keyword)
        {
            fullMainView.SetKeyword(keyword);
           
        }

        /// <summary>
        /// 托放播放
        /// </summary>
        /// <param name="Files"></param>
        public void PlayFiles(IReadOnlyList<IStorageItem> Files)
        {
            fullMainView.SetPlayFiles(Files);
        }
        
    }
}
