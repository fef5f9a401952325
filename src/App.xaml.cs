/*
 * Serves as the application object: it wires lifecycle events and sends launch, search and file
 * activation into one method, EnsureMainPage. On the first activation, when the window has no
 * content yet, EnsureMainPage may restore SuspensionManager session state and record the outcome
 * in the "IsSuspended" session flag. It then shows an ExtendedSplash page and activates the
 * window. On later activations it passes opened files to the current IRootPage, or a search query
 * to MainPage. On suspension, the tile is cleared and session state is saved under a deferral, and
 * the class also acts as the XAML metadata provider through a lazily created XamlTypeInfoProvider.
 */
using System;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.Storage.Pickers;
using ZalteTec.Common;
using Windows.UI.Xaml.Media;
using System.Diagnostics;
using Windows.UI.Xaml.Navigation;
using Windows.Data.Html;
using Windows.Networking.Connectivity;
using Windows.Foundation.Metadata;
using Windows.UI.ViewManagement;
using Windows.UI;

namespace ZalteTec
{
    /// <summary>
    /// 提供特定于应用程序的行为，以补充默认的应用程序类。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", "4.0.0.0")]
    public class App : Application, Windows.UI.Xaml.Markup.IComponentConnector, Windows.UI.Xaml.Markup.IXamlMetadataProvider
    {
        /// <summary>
        /// 初始化单一实例应用程序对象。  这是执行的创作代码的第一行，
        /// 已执行，逻辑上等同于 main() 或 WinMain()。
        /// </summary>
        public App()
        {
            // App.xaml resources are loaded before any lifecycle handler is attached.
            this.InitializeComponent();
            this.Suspending += App_Suspending;
            this.UnhandledException += App_UnhandledException;
            this.Resuming += this.App_Resuming;
        }

        private void App_Resuming(object sender, object e)
        {
            // Resuming only logs, because the process kept its memory while suspended.
            LogService.Log("App_Resuming", "");
        }

        /// <summary>
        /// 在将要挂起应用程序执行时调用。  在不知道应用程序
        /// 无需知道应用程序会被终止还是会恢复，
        /// 并让内存内容保持不变。
        /// </summary>
        /// <param name="sender">挂起的请求的源。</param>
        /// <param name="e">有关挂起请求的详细信息。</param>
        protected async void App_Suspending(object sender, SuspendingEventArgs e)
        {
            TileHelper.ClearTile();
            LogService.Log("App_Suspending", "");
            // The deferral is taken before the await so that suspension waits for the save to
            // finish.
            SuspendingDeferral deferral = e.SuspendingOperation.GetDeferral();
            await Common.SuspensionManager.SaveAsync();
            // Completing the deferral after SaveAsync lets the system finish suspending once state
            // is written.
            deferral.Complete();
        }

        /// <summary>
        /// 在应用程序由最终用户正常启动时调用。
        /// 将在启动应用程序以打开特定文件等情况下使用。
        /// </summary>
        /// <param name="args">有关启动请求和过程的详细信息。</param>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // Launch, search and file activation all converge here, so first-run setup happens in
            // only one place.
            EnsureMainPage(args);
        }

        protected override void OnSearchActivated(SearchActivatedEventArgs args)
        {
            base.OnSearchActivated(args);
            EnsureMainPage(args);
        }

        protected override void OnFileActivated(FileActivatedEventArgs args)
        {
            base.OnFileActivated(args);
            EnsureMainPage(args);
        }

        /// <summary>
        /// Because this is async void, callers do not wait for it, and the activation override
        /// returns as soon as the first await yields.
        /// </summary>
        async void EnsureMainPage(IActivatedEventArgs args)
        {
            // Do not repeat app initialization when the Window already has content
            if (Window.Current.Content == null)
            {
                // Restore the saved session state only when appropriate
                Common.SuspensionManager.SessionState["IsSuspended"] = false;
                // Saved state is restored only when the previous session was terminated or
                // suspended; after a fresh launch or a user close, "IsSuspended" stays false.
                if (args.PreviousExecutionState == ApplicationExecutionState.Terminated ||
                    args.PreviousExecutionState == ApplicationExecutionState.Suspended)
                {
                    // A failed restore is swallowed, "IsSuspended" is left unset to true, and
                    // startup continues as a fresh session.
                    try
                    {
                        await Common.SuspensionManager.RestoreAsync();
                        Common.SuspensionManager.SessionState["IsSuspended"] = true;

                        await Common.LogService.Log("SuspensionManager.RestoreAsync");
                    }
                    catch (Exception)
                    {
                        //Something went wrong restoring state.
                        //Assume there is no state and continue
                    }
                }
                await Common.LogService.Log("Activated Normal");
                // Each handler is removed before it is added, so repeated activations never attach
                // it twice.
                Window.Current.Activated -= Current_Activated;
                Window.Current.Activated += new WindowActivatedEventHandler(Current_Activated);
                Window.Current.Closed -= Current_Closed;
                Window.Current.Closed += new WindowClosedEventHandler(Current_Closed);
                // The system splash screen's Dismissed event is hooked to the extended splash
                // page, which receives the activation args and shows first as window content.
                var eSplash = args.SplashScreen;
                ExtendedSplash extendedSplash = new ExtendedSplash(args, false);
                eSplash.Dismissed += extendedSplash.dismissedEventHandler;
                Window.Current.Content = extendedSplash;

                // The window stays hidden until Activate is called.
                Window.Current.Activate();
            }
            else
            {
                await Common.LogService.Log("Window.Current.Content is not NULL");
                // When the app is already running, file and search activation reach the main page;
                // a repeated launch leaves the current page as it is.
                if (args is FileActivatedEventArgs)
                {
                    await Common.LogService.Log("Activated by File");

                    // If the current content is not an IRootPage, the cast yields null and
                    // ActiveByFile does nothing.
                    ActiveByFile(Window.Current.Content as IRootPage, args as FileActivatedEventArgs);
                }
                else if (args is SearchActivatedEventArgs && Window.Current.Content is MainPage)
                {
                    (Window.Current.Content as MainPage).SetKeyword((args as SearchActivatedEventArgs).QueryText);
                }
            }
        }

        /// <summary>
        /// When the window closes, both window handlers are detached so they do not keep firing on
        /// a closed window.
        /// </summary>
        private void Current_Closed(object sender, CoreWindowEventArgs e)
        {
            Window.Current.Activated -= Current_Activated;
            Window.Current.Closed -= Current_Closed;
        }

        private void Current_Activated(object sender, WindowActivatedEventArgs e)
        {
        }

        /// <summary>
        /// The message is logged without setting Handled, so the platform's default handling of the
        /// exception still applies.
        /// </summary>
        async void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            await Common.LogService.Log("App_UnhandledException", e.Message);
        }

        void ActiveByFile(IRootPage mainView, FileActivatedEventArgs args)
        {
            // Activation is skipped when the page, the args or the file list is missing or empty.
            if (mainView != null && args != null && args.Files != null && args.Files.Count > 0)
            {
                mainView.PlayFiles(args.Files);
            }
        }

        /// <summary>
        /// This flag ensures that App.xaml is loaded at most once, even if InitializeComponent is
        /// called again.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent()
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///App.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        /// <summary>
        /// Connect(int connectionId, Object target)
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target)
        {
            // Connect only marks the content as loaded; it wires no elements.
            _contentLoaded = true;
        }



        private XamlTypeInfo.XamlTypeInfoProvider _provider;

        /// <summary>
        /// GetXamlType(Type)
        /// </summary>
        public Windows.UI.Xaml.Markup.IXamlType GetXamlType(Type type)
        {
            // Both GetXamlType overloads share one provider, which is created on first use.
            if (_provider == null)
            {
                _provider = new XamlTypeInfo.XamlTypeInfoProvider();
            }
            return _provider.GetXamlTypeByType(type);
        }

        /// <summary>
        /// GetXamlType(String)
        /// </summary>
        public Windows.UI.Xaml.Markup.IXamlType GetXamlType(string typeName)
        {
            if (_provider == null)
            {
                _provider = new XamlTypeInfo.XamlTypeInfoProvider();
            }
            return _provider.GetXamlTypeByName(typeName);
        }

        /// <summary>
        /// GetXmlnsDefinitions()
        /// </summary>
        public Windows.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()
        {
            // No custom XML namespace definitions are exposed.
            return new Windows.UI.Xaml.Markup.XmlnsDefinition[0];
        }
    }
}
