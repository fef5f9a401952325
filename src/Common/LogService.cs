/*
 * Writes timestamped text lines into one log file per day under a fixed folder in the app's local
 * storage, and lets callers list, read and delete those files. Log and Error share one semaphore,
 * so appends never overlap. Both open the folder and the file with OpenIfExists on every call,
 * which creates them on first use. The listing, reading and deleting methods go through FileHelper
 * with paths of the form folder\name and do not take the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace ZalteTec.Common
{
    /// <summary>
    /// Keeps one log file per calendar day in a local-storage folder. Logging failures are
    /// swallowed so that a caller never sees an exception from here. Appends run one at a time.
    /// </summary>
    public static class LogService
    {
        /// <summary>
        /// An initial count of 1 makes this a mutex for async code: a second Log or Error call
        /// waits here until the first call's finally releases it.
        /// </summary>
        private static readonly SemaphoreSlim LogLocker = new SemaphoreSlim(1);

        private const string LOGFOLDER = "ZalteTecLog"; 

        /// <summary>
        /// When false, Log and Error return at once without touching the semaphore or storage.
        /// </summary>
        private static bool IsLog = true;
        /// <summary>
        /// 普通日志
        /// </summary>
        public static async Task Log(string title, string message = "")
        {
            if (!IsLog) return;

            // Taken before the try, so the finally only releases a hold that this call actually
            // acquired.
            await LogLocker.WaitAsync();
            try
            {
                // The name comes from the current local date, so lines written after midnight go
                // into a new yyyy-MM-dd.log file.
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                var fileName = string.Format("{0}.log", date);
                // The line reads [yyyy-MM-dd HH:mm:ss]title, then two spaces, then message; with
                // the default empty message the line ends in those two spaces.
                var content = string.Format("[{0}]{1}  {2}",
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), title, message);

                var folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(LOGFOLDER, CreationCollisionOption.OpenIfExists);
                var logFile = await folder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);
                await FileIO.AppendLinesAsync(logFile, new string[] { content });
            }
            catch (Exception)
            {
                //just skip;
            }
            finally
            {
                // Runs after success and after a swallowed exception alike, so one failed write
                // does not block later logging.
                LogLocker.Release();
            }
        }


        /// <summary>
        /// 错误
        /// </summary>
        public static async Task Error(string title, string message)
        {
            if (!IsLog) return;

            await LogLocker.WaitAsync();
            try
            {
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                var fileName = string.Format("{0}.log", date);
                // Same layout as Log, with the 【ERROR】 marker between timestamp and title, written
                // to the same daily file.
                var content = string.Format("[{0}]【ERROR】{1}  {2}",
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), title, message);

                var folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(LOGFOLDER, CreationCollisionOption.OpenIfExists);
                var logFile = await folder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);
                await FileIO.AppendLinesAsync(logFile, new string[] { content });
            }
            catch (Exception)
            {

            }
            finally
            {
                LogLocker.Release();
            }
        }


        /// <summary>
        /// 日志文件名列表
        /// </summary>
        public static async Task<List<string>> GetLogFileNames()
        {
            // Stays null, not an empty list, when the folder is missing or no names come back, so
            // callers must check for null.
            List<string> list = null;

            var isExist = await FileHelper.IsExistDir(LOGFOLDER);
            if (isExist)
            {
                var filenames = FileHelper.GetFileNames(string.Format("{0}\\{1}", LOGFOLDER, "*"));
                if (null != filenames && filenames.Length > 0)
                {
                    list = new List<string>();
                    foreach (var item in filenames)
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 日志文件内容
        /// </summary>
        public static string GetFileContent(string fileName)
        {
            // fileName is a bare name, such as one from GetLogFileNames, joined to the log folder
            // with a backslash.
            string filePath = string.Format("{0}\\{1}", LOGFOLDER, fileName);

            var content = FileHelper.ReadFile(filePath).Result;
            if (null != content)
            {
                return content;  
            }
            // A null read result becomes an empty string, so this method never returns null.
            return string.Empty;
        }

        /// <summary>
        /// 删除日志文件
        /// </summary>
        public async static void DeleteLogFiles()
        {
            var isExist = await FileHelper.IsExistDir(LOGFOLDER);
            if (isExist)
            {
                var filenames = FileHelper.GetFileNames(string.Format("{0}\\{1}", LOGFOLDER, "*"));
                if (null != filenames && filenames.Length > 0)
                {
                    foreach (var item in filenames)
                    {
                        // Each listed name is joined back to the folder path before deletion; only
                        // the files are deleted, not the folder.
                        var filePath = string.Format("{0}\\{1}", LOGFOLDER, item);
                        FileHelper.DeleteFile(filePath);
                    }
                }
            }

        }

    }
}
