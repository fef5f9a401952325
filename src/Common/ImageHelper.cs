using System;
using Windows.UI.Xaml.Media.Imaging;

namespace ZalteTec.Common
{
    /// <summary>
    /// 图片帮助类
    /// </summary>
    public class ImageHelper
    {
        /// <summary>
        /// 获取默认歌曲图片
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultSongImage()
        {
            return "ms-appx:///Images/emptyLogo.png";
        }

        /// <summary>
        /// 获取磁贴图片
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultTileImage()
        {
            return "ms-appx:///Images/SmallLogo.png";
        }

        /// <summary>
        /// 从二进制数组转换为图片
        /// </summary>
        /// <param name="byteContent">二进制数组</param>
        /// <returns></returns>
        public async static System.Threading.Tasks.Task<BitmapImage> FromBytes(byte[] byteContent)
        {
            // The image is decoded from an in-memory copy, so the caller's byte array is not held
            // once writing is done.
            BitmapImage rltResult = new BitmapImage();
            Windows.Storage.Streams.InMemoryRandomAccessStream ras = new Windows.Storage.Streams.InMemoryRandomAccessStream();
            // Disposing the writer closes only its output stream; ras stays open for the image.
            using Windows.Storage.Streams.DataWriter dw = new Windows.Storage.Streams.DataWriter(ras.GetOutputStreamAt(0));
            dw.WriteBytes(byteContent);
            // StoreAsync must finish before SetSource; until then the bytes may still sit in the
            // writer's buffer rather than in the stream.
            await dw.StoreAsync();
            rltResult.SetSource(ras);
            return rltResult;
        }
    }
}
