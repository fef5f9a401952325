/*
 * Holds three strings, a name, a view type and an image value, which the constructor sets
 * together. The setters stay public, so any of them can be changed afterwards.
 */
using ZalteTec;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.ViewModels;

using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Display;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

using Windows.UI.Xaml.Media.Imaging;
using Windows.Devices.Sensors;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Storage.Search;

using Windows.UI.Input;
using Windows.UI;
using Windows.ApplicationModel.Core;
using Windows.Data.Xml.Dom;

using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.StartScreen;

namespace ZalteTec.Models
{
    internal class ZoomOutModel
    {
        public string Name { get; set; }
        public string ViewType { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// Stores the arguments as given, with no checks, so null or empty strings pass straight
        /// through to the properties.
        /// </summary>
        public ZoomOutModel(string name, string viewType,string img)
        {
            Name = name;
            ViewType = viewType;
            Image = img;
        }
    }
}
