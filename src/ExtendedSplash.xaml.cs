/*
 * Shows a copy of the system splash image until the system splash is dismissed, then swaps the
 * window's content to a MainPage built in advance. The constructor places the image and hooks the
 * Dismissed and window-resize events. It also prepares a 100 ms timer that starts once the control
 * has loaded. The Dismissed handler only sets a flag. Each timer tick checks that flag and, once
 * it is set, installs the main page, passes search text or activation files on to it and unhooks
 * the control.
 */
using System;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;

// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上提供

namespace ZalteTec
{
    public sealed partial class ExtendedSplash : UserControl, IDisposable
    {
        private Rect splashImageCoordinates; // Variable to hold the splash screen image coordinates.
        private SplashScreen splash; // Variable to hold the splash screen object.
        private bool dismissed = false;
        private IActivatedEventArgs argument;
        private DispatcherTimer checkTimer;
        private MainPage mainView;
        public ExtendedSplash(IActivatedEventArgs args, bool loadState)
        {
            argument = args;
            splash = args.SplashScreen;
            this.InitializeComponent();
            // Called with null arguments, which the handler ignores, so the image sits over the
            // system splash before any resize happens.
            ExtendedSplash_OnResize(null, null);
            this.Loaded += ExtendedSplash_Loaded;
            splash.Dismissed += dismissedEventHandler;
            Window.Current.SizeChanged += new WindowSizeChangedEventHandler(ExtendedSplash_OnResize);
            
            // The main page is built here so it is ready when the splash ends; it becomes the
            // window's content only in the timer tick.
            mainView = new MainPage();
            checkTimer = new DispatcherTimer();
            checkTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            checkTimer.Tick += checkTimer_Tick;
        }

        private void ExtendedSplash_Loaded(object sender, RoutedEventArgs e)
        {
            
            if(checkTimer!=null)
            checkTimer.Start();
            
        }

        private void checkTimer_Tick(object sender, object e)
        {
            // Ticks before dismissal do nothing, so the switch happens within about one 100 ms
            // interval after the flag is set.
            if (dismissed) {
                
                checkTimer.Stop();
                Window.Current.Content = mainView;
                Window.Current.Activate();

                // Content is swapped and activated before the arguments are passed on, so the main
                // page is already in the window when it gets a keyword or files; other activation
                // kinds pass nothing.
                if (argument is SearchActivatedEventArgs)
                {
                    SearchActivatedEventArgs args = argument as SearchActivatedEventArgs;
                    mainView.SetKeyword(args.QueryText);
                }
                else if (argument is FileActivatedEventArgs)
                {
                    ActiveByFile(mainView, argument as FileActivatedEventArgs);
                }
                Common.DragDrop.DragDropBehavior.UpdateRootVisual();
                // Stops and unhooks the timer, so a later tick cannot install the page a second
                // time.
                Dispose();
            }
            
        }
        private void ExtendedSplash_OnResize(Object sender, WindowSizeChangedEventArgs e)
        {
            if (splash != null)
            {
                // Update the coordinates of the splash image based on the size of the app window.
                splashImageCoordinates = splash.ImageLocation;
                // ImageLocation is the system splash image's rectangle relative to the window;
                // copying it to the Canvas position and size keeps both images aligned after a
                // resize.
                extendedSplashImage.SetValue(Canvas.LeftProperty, splashImageCoordinates.X);
                extendedSplashImage.SetValue(Canvas.TopProperty, splashImageCoordinates.Y);
                extendedSplashImage.Height = splashImageCoordinates.Height;
                extendedSplashImage.Width = splashImageCoordinates.Width;
            }
        }
        internal void dismissedEventHandler(SplashScreen sender, object e)
        {
            dismissed = true;
        }

        private void ActiveByFile(MainPage mainView, FileActivatedEventArgs args)
        {
            // Nothing is played when the activation carries no files.
            if (mainView != null && args != null &&
                args.Files != null && args.Files.Count > 0)
            {
                mainView.PlayFiles(args.Files);
            }
        }

        public void Dispose()
        {
            Window.Current.SizeChanged -= ExtendedSplash_OnResize;
            this.Loaded -= ExtendedSplash_Loaded;
            if (checkTimer != null)
            {
                // checkTimer is set to null and the Loaded handler checks for null, so a later
                // Loaded event cannot restart it.
                checkTimer.Stop();
                checkTimer.Tick -= checkTimer_Tick;
                checkTimer = null;
            }
        }
    }
}
