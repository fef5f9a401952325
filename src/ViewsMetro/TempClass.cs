/*
 * Declares an empty internal class with no members, state or behaviour.
 */
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml;

using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using ZalteTec.Models;
using ZalteTec.Common;

using ZalteTec.ViewModels;

namespace ZalteTec.ViewsMetro
{
    internal class TempClass
    {
    }
}
