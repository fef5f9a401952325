/*
 * Builds a local SongInfo from a storage file. Album, title and singer come from the file's music
 * properties, and a small music-view thumbnail is added on request. Any failure while reading is
 * swallowed, so the caller always gets a song back, possibly holding only its defaults.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media.Imaging;
using ZalteTec.Models;

namespace ZalteTec.Common.Converter
{
    public class SongConverter
    {
        /// <summary>
        /// 自动转换
        /// </summary>
        /// <param name="file"></param>
        /// <param name="isGetthumbnail"></param>
        /// <returns></returns>
        public static async Task<SongInfo> FromFile(StorageFile file,bool isGetthumbnail = false)
        {
            // Defaults are set before any file access, so a null file yields a Local song with a
            // null path, the default image and no title.
            var song = new SongInfo();
            song.LocalPath = file != null ? file.Path : null;
            song.songType = Models.Enum.SongType.Local;
            song.imgUrl = ImageHelper.GetDefaultSongImage();
            if (file != null)
            {
                try
                {
                    var musicProperties = await file.Properties.GetMusicPropertiesAsync();
                    if(musicProperties!=null)
                    {
                        song.album = musicProperties.Album;
                        // A missing or empty tag title falls back to the file name, extension
                        // included, for example "track.mp3".
                        song.title = string.IsNullOrEmpty(musicProperties.Title) ? file.Name : musicProperties.Title;
                        song.singer = musicProperties.Artist;
                    }
                    if (isGetthumbnail)
                    {
                        var thumbnailMode = Windows.Storage.FileProperties.ThumbnailMode.MusicView;
                        uint desiredsize = 50;
                        using (var thumb = await file.GetThumbnailAsync(thumbnailMode, desiredsize))
                        {
                            if (thumb != null)
                            {
                                song.localImg = new BitmapImage();
                                song.localImg.SetSource(thumb);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message is kept only in a local variable. The returned song keeps
                    // whatever fields were set before the error.
                    var message = ex.Message;
                }
            }
            return song;
        }
    }
}
