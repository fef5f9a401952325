/*
 * Wraps the Windows Runtime storage API with static helpers that check for, create, write, read
 * and delete files and folders, open file pickers, and turn files or bytes into BitmapImage
 * objects. Most methods catch every exception and report failure as null or false instead of
 * throwing, so callers must test the result. The string-path overloads resolve a StorageFolder
 * with GetFolderFromPathAsync and then call the StorageFolder overloads. CreateFile(string) splits
 * its path with GetBaseFolder. WriteFile(string, string) chains IsExistFile, CreateFile and FileIO
 * to replace a file's text, while the StorageFile overloads of WriteFile append to the end of the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace ZalteTec.Common
{
    public class FileHelper
    {
        /// <summary>
        /// Writes the bytes to a file of the given name in the app's local folder, replacing any
        /// file already there, then decodes the same random-access stream into a BitmapImage.
        /// Returns null when creating, writing or decoding fails.
        /// </summary>
        public static async Task<BitmapImage> SaveToImage(string filename, byte[] byteContent)
        {
            try
            {
                StorageFile storageFile = 
                    await ApplicationData.Current.LocalFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);

                if (storageFile != null)
                {
                    var fs = await storageFile.OpenAsync(FileAccessMode.ReadWrite);
                    // The output stream starts at position 0. ReplaceExisting has just left the
                    // file empty, so the bytes fill it from the start.
                    var stream = fs.GetOutputStreamAt(0);
                    DataWriter writer = new DataWriter(stream);
                    writer.WriteBytes(byteContent);
                    // StoreAsync commits the writer's buffered bytes to the stream. Without it the
                    // file would stay empty and the image would have nothing to decode.
                    await writer.StoreAsync();
                    await stream.FlushAsync();
                    BitmapImage img = new BitmapImage();
                    // The image reads from the same stream that now holds the written bytes, so
                    // the file is not reopened.
                    img.SetSource(fs);
                    return img;
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return null;
        }

        #region 基础操作
        #region 文件夹操作

        /// <summary>
        /// 是否存在文件夹
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static async Task<bool> IsExistDir(string dirPath)
        {
            try
            {
                // GetFolderFromPathAsync throws for a missing or inaccessible path instead of
                // returning null. In practice the false result therefore comes from the catch
                // block, so "no access" and "does not exist" look the same.
                var sf = await StorageFolder.GetFolderFromPathAsync(dirPath);
                if (sf != null)
                {
                    return true;
                }
                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 是否存在文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static async Task<bool> IsExistFile(string filePath)
        {
            try
            {
                // A missing file, a path that names a folder, or a denied path all throw here, and
                // each of these gives false.
                var sf = await StorageFile.GetFileFromPathAsync(filePath);
                return sf != null;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="basefolder">StorageFolder对象</param>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static async Task<StorageFolder> CreateDir(StorageFolder basefolder, string dirPath)
        {
            try
            {
                // OpenIfExists returns the existing folder instead of failing, so calling this
                // twice with the same name returns the same folder both times.
                var sf = await basefolder.CreateFolderAsync(dirPath, CreationCollisionOption.OpenIfExists);
                return sf;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="basefolder"></param>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static async Task<StorageFolder> CreateDir(string basefolder, string dirPath)
        {
            try
            {
                var sbf = await StorageFolder.GetFolderFromPathAsync(basefolder);
                // The StorageFolder overload already turns its own errors into null. This catch
                // therefore only covers a failed lookup of basefolder.
                var sf = await CreateDir(sbf, dirPath);
                return sf;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion 文件夹操作

        #region 文件操作

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="basefolder"></param>
        /// <param name="filename"></param>
        /// <param name="createOption"></param>
        /// <returns></returns>
        public static async Task<bool> CreateFile(string basefolder, string filename ,CreationCollisionOption createOption = CreationCollisionOption.OpenIfExists)
        {
            try
            {
                var sf = await StorageFolder.GetFolderFromPathAsync(basefolder);
                // With the default OpenIfExists, an existing file counts as success and true is
                // returned. Passing FailIfExists makes an existing file give false.
                var f =  await CreateFile(sf, filename, createOption);
                // The inner CreateFile returns null when the file cannot be created.
                return f != null;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="basefolder"></param>
        /// <param name="filename"></param>
        /// <param name="createOption"></param>
        /// <returns></returns>
        public static async Task<StorageFile> CreateFile(StorageFolder basefolder, string filename, CreationCollisionOption createOption = CreationCollisionOption.OpenIfExists)
        {
            try
            {
                // The collision option decides the outcome for an existing name. OpenIfExists
                // opens it, ReplaceExisting empties it, and FailIfExists throws, which gives null.
                var f = await basefolder.CreateFileAsync(filename, createOption);
                return f;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static async Task<StorageFile> CreateFile(string filePath)
        {
            try
            {
                // Example: "C:\data\log.txt" becomes { "C:\data", "log.txt" }. A path with no
                // backslash gives null, so nothing is created.
                var basefolder = GetBaseFolder(filePath);
                if (basefolder == null)
                    return null;
                var sf = await StorageFolder.GetFolderFromPathAsync(basefolder[0]);
                // CreateFileAsync without an option uses FailIfExists, so an existing file throws
                // here and this method returns null. WriteFile checks IsExistFile first for this
                // reason.
                var file = await sf.CreateFileAsync(basefolder[1]);
                return file;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileContent"></param>
        /// <returns>false when the file could not be created or written</returns>
        public static async Task<bool> WriteFile(string filePath, string fileContent)
        {
            try
            {
                // Creates the file only when absent; if creation fails nothing is written.
                if (!(await IsExistFile(filePath)))
                {
                    var f = await CreateFile(filePath);
                    if (f == null)
                        return false;
                }
                // The file is looked up again by path so that both branches, newly created and
                // already present, reach the same StorageFile.
                var file = await StorageFile.GetFileFromPathAsync(filePath);
                // WriteTextAsync replaces the whole content of the file. The StorageFile overloads
                // below append instead.
                await FileIO.WriteTextAsync(file, fileContent);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 写文本文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileContent"></param>
        /// <returns>false when the text could not be appended</returns>
        public static async Task<bool> WriteFile(StorageFile file, string fileContent)
        {
            try
            {
                using var stream = await file.OpenAsync(FileAccessMode.ReadWrite);
                // Opening the output stream at stream.Size places the text after the existing
                // content. For an empty file the position is 0.
                using var outputStream = stream.GetOutputStreamAt(stream.Size);
                DataWriter writer = new DataWriter(outputStream);
                // WriteString encodes with the writer's UnicodeEncoding, which is UTF-8 unless it
                // is changed.
                writer.WriteString(fileContent);
                await writer.StoreAsync();
                // The writer is not disposed. Detaching it leaves outputStream open for the flush
                // below, and its own using declaration disposes it.
                writer.DetachStream();
                await outputStream.FlushAsync();
                return true;
            }
            catch (Exception ex)
            {
               var message =  ex.Message;
               return false;
            }
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileContent"></param>
        /// <returns>false when the bytes could not be appended</returns>
        public static async Task<bool> WriteFile(StorageFile file, byte[] fileContent)
        {
            try
            {
                using var stream = await file.OpenAsync(FileAccessMode.ReadWrite);
                // As in the text overload, writing starts at the current end, so repeated calls
                // append the byte arrays one after another.
                var outputStream = stream.GetOutputStreamAt(stream.Size);
                // Disposing the writer also closes outputStream.
                using DataWriter writer = new DataWriter(outputStream);
                writer.WriteBytes(fileContent);
                await writer.StoreAsync();
                await outputStream.FlushAsync();
                return true;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return false;
            }
        }
        #endregion
        #endregion

        #region 获取资源/删除资源操作
        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns>false when the folder could not be deleted</returns>
        public static async Task<bool> DeleteDir(string dirPath)
        {
            try
            {
                // A missing folder throws instead of returning null, so false means the lookup or
                // the deletion failed. True is returned only after DeleteAsync completes.
                var dir = await StorageFolder.GetFolderFromPathAsync(dirPath);
                if (dir != null)
                    await dir.DeleteAsync();
                return dir != null;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>false when the file could not be deleted</returns>
        public static async Task<bool> DeleteFile(string filePath)
        {
            try
            {
                // Same pattern as DeleteDir. The path must be a full file path, and a missing file
                // gives false through the catch block.
                var file = await StorageFile.GetFileFromPathAsync(filePath);
                if (file != null)
                    await file.DeleteAsync();
                return file != null;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取文件路径，可搜索多级目录
        /// </summary>
        /// <param name="searchPatten"></param>
        /// <returns></returns>
        public static string[] GetFileNames(string searchPatten)
        {
            return null;
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static async Task<string> ReadFile(string fileName)
        {
            try
            {
                // fileName is passed to GetFileFromPathAsync, so it must be a full path. A missing
                // file returns null through the catch block, while an empty file returns an empty
                // string.
                var file = await StorageFile.GetFileFromPathAsync(fileName);
                if (file == null)
                    return null;
                var content = await FileIO.ReadTextAsync(file);
                return content;
            }
            catch(Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取文件的目录和文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string[] GetBaseFolder(string filePath)
        {
            // Only backslashes count as separators. Example: "C:\a\b.txt" has its last backslash
            // at index 4, which gives "C:\a" and "b.txt". A trailing backslash gives an empty file
            // name.
            int index = filePath.LastIndexOf("\\");
            if (index == -1) return null;
            string folder = filePath.Substring(0, index);
            string filename = filePath.Substring(index + 1);
            return new string[] { folder, filename };
        }

        #endregion

        #region UI
        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static async Task<StorageFile> SelectAFile(List<string> filters)
        {
            var openPicker = new Windows.Storage.Pickers.FileOpenPicker();

            // With a null list no filter is added. FileOpenPicker needs at least one entry in
            // FileTypeFilter, such as "*" or ".png", before it can be shown.
            if (filters != null)
            {
                foreach (var item in filters)
                {
                    openPicker.FileTypeFilter.Add(item);
                }
            }
            // The Pictures library is only a suggested start location. The user can browse
            // elsewhere.
            openPicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;
            // PickSingleFileAsync returns null when the user cancels, so callers must handle null.
            var file = await openPicker.PickSingleFileAsync();
            return file;
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public static async Task<IReadOnlyList<StorageFile>> SelectFiles(List<string> filters)
        {
            var openPicker = new Windows.Storage.Pickers.FileOpenPicker();

            if (filters != null)
            {
                foreach (var item in filters)
                {
                    openPicker.FileTypeFilter.Add(item);
                }
            }
            openPicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;
            // When the user cancels, PickMultipleFilesAsync returns an empty list rather than
            // null.
            var files = await openPicker.PickMultipleFilesAsync();
            return files;
        }

        #region 缩略图
        /// <summary>
        /// 获取文件缩略图 
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static async Task<BitmapImage> GetThumbnail(string filePath)
        {
            try
            {
                var file = await StorageFile.GetFileFromPathAsync(filePath);
                // MusicView mode with a requested size of 100 asks for a small square thumbnail.
                // The system may return a thumbnail of a different size.
                Windows.Storage.FileProperties.ThumbnailMode tnMode = Windows.Storage.FileProperties.ThumbnailMode.MusicView;
                uint requestedSize = 100;
                var tn = await file.GetThumbnailAsync(tnMode, requestedSize);
                // GetThumbnailAsync can return null when no thumbnail is available. That case
                // falls through to the final return null, just like a failed lookup.
                if (tn != null)
                {
                    BitmapImage bmpImage = new BitmapImage();
                    bmpImage.SetSource(tn);
                    return bmpImage;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }
        #endregion
        #endregion
    }
}
