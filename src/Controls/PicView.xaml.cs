/*
 * Shows an album-style image in the imgAlbum element, either from the ImgSource property or from
 * SetImgSource, which accepts a URL string or a ready BitmapImage and falls back to the default
 * song image when nothing is set.
 */
using ZalteTec.Common;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
namespace ZalteTec.Controls
{
    public sealed partial class PicView : UserControl
    {
        public static readonly DependencyProperty ImgSourceProperty = DependencyProperty.Register(
          "ImgSource", typeof(ImageSource), typeof(PicView),
          new PropertyMetadata(null, ImgSourceChanged));
        private static void ImgSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public ImageSource ImgSource
        {
            get { return (ImageSource)GetValue(ImgSourceProperty); }
            set
            {
                SetValue(ImgSourceProperty, value);
                imgAlbum.Source = value;
            }
        }
        public PicView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// A string is turned into a BitmapImage through GetUrl. Any type other than string or
        /// BitmapImage leaves the current Source untouched, so the fallback runs only if Source is
        /// still null.
        /// </summary>
        public void SetImgSource(Object imgSource)
        {
            if (imgSource is string)
                imgAlbum.Source = new BitmapImage(new Uri(GetUrl(imgSource.ToString())));

            else if (imgSource is BitmapImage)
            {
                imgAlbum.Source = imgSource as BitmapImage;
            }
            if (imgAlbum.Source == null)
            {
                imgAlbum.Source = new BitmapImage(new Uri(GetUrl(ImageHelper.GetDefaultSongImage())));
            }
        }
        private string GetUrl(string url)
        {
            if (!url.StartsWith("http:") && !url.StartsWith("https:"))
                return "ms-resource://" + url;
            return url;
        }
    }
}
