using Windows.UI.Xaml;

namespace ZalteTec
{
    /// <summary>
    /// The start of the app, as Windows' XAML compiler generates it for an App.xaml: Windows runs
    /// the XAML host and makes App. It only runs on Windows.
    /// </summary>
    public static class Program
    {
        static void Main(string[] args)
        {
            Application.Start(p => new App());
        }
    }
}
