using System.Collections.Generic;
using Windows.Storage;

namespace ZalteTec
{
    /// <summary>
    /// The page that is the window's content; App hands it the files of a file activation while
    /// the app is already running.
    /// </summary>
    public interface IRootPage
    {
        void PlayFiles(IReadOnlyList<IStorageItem> files);
    }
}
