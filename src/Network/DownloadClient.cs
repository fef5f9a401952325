/*
 * Downloads files into a fixed folder in the Music library in two ways: DownloadAsync hands the
 * transfer to a BackgroundDownloader, while DownloadFile issues an HttpWebRequest with fixed
 * cookies and copies the response itself in handleResponseAsync. Both paths record progress, the
 * final Status and LocalPath on the DownloadTask they are given. In the HttpWebRequest path, every
 * change to the task goes through UIHelper.RunInDispatcher, so it is applied in the order it was
 * queued. That path also reports back through the caller's callback when it succeeds or fails, but
 * not when it is aborted.
 */
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.Streams;

namespace ZalteTec.Network
{
    public class DownloadClient
    {
        /// <summary>
        /// Folder under the Music library that both download paths open with OpenIfExists, so it is
        /// created on the first download and reused after that.
        /// </summary>
        private const string DOWNLOAD_FOLDER = "ZalteTec";
        /// <summary>
        /// A single static downloader that creates every background operation started by
        /// DownloadAsync.
        /// </summary>
        private static BackgroundDownloader Downloader = new BackgroundDownloader();
        /// <summary>
        /// Shared by all instances; it holds only the operations started by DownloadAsync.
        /// </summary>
        private static List<DownloadOperation> DownloadList = new List<DownloadOperation>();

        /// <summary>
        /// The method is async void, so callers cannot await it and must watch item.Status to learn
        /// the outcome. Unlike the HttpWebRequest path, it sets the task's fields directly rather
        /// than through the dispatcher.
        /// </summary>
        public static async void DownloadAsync(DownloadTask item, string filename)
        {
            var folder = await Windows.Storage.KnownFolders.MusicLibrary.CreateFolderAsync(DOWNLOAD_FOLDER, Windows.Storage.CreationCollisionOption.OpenIfExists);
            // ReplaceExisting means a download with the same file name overwrites the earlier
            // file.
            var file = await folder.CreateFileAsync(filename, Windows.Storage.CreationCollisionOption.ReplaceExisting);

            // The operation stays in the list while it runs and is removed once it has ended.
            var task = Downloader.CreateDownload(new Uri(item.href3), file);
            DownloadList.Add(task);
            try
            {
                item.Status = DownloadStatus.Start;
                await task.StartAsync();
                // LocalPath is set only after StartAsync returns without throwing, so a failed
                // task keeps its previous path.
                item.LocalPath = file.Path;
                item.Status = DownloadStatus.Completed;
            }
            catch (Exception)
            {
                item.Status = DownloadStatus.Failed;
            }
            DownloadList.Remove(task);
        }

        /// <summary>
        /// Returns as soon as the request has been started. The response is handled later in
        /// handleResponseAsync, and completedCallback runs only when that handler finishes with
        /// success or failure.
        /// </summary>
        public void DownloadFile(DownloadTask task, System.EventHandler completedCallback)
        {
            System.Net.HttpWebRequest request = System.Net.WebRequest.CreateHttp(task.href3);
            request.Method = "GET";
            // A new container is made for each request, so cookies are never carried over from one
            // download to the next.
            request.CookieContainer = new System.Net.CookieContainer();
            System.Net.CookieCollection myCookieCollection = new System.Net.CookieCollection
            {
                new System.Net.Cookie("zaltetec_uin", "34567890"),
                new System.Net.Cookie("zaltetec_key", "34567890"),
                new System.Net.Cookie("zaltetec_fromtag", "31")
            };
            // The cookies are tied to the request's own URI so that the container sends them with
            // this request.
            request.CookieContainer.Add(request.RequestUri, myCookieCollection);
            // Carries the request, the task and the callback into handleResponseAsync, which
            // recovers them from AsyncState.
            var state = new RequestState
            {
                Request = request,
                Task = task,
                OnCompleted = completedCallback
            };

            request.BeginGetResponse(new AsyncCallback(handleResponseAsync), state);
            ZalteTec.Common.LogService.Log("Download Begin", $"URL:{request.RequestUri.ToString()}, LocalPath:{task.FileName}");
        }
        /// <summary>
        /// Runs when BeginGetResponse completes. It copies the body into memory in 4096-byte reads
        /// and writes it to the file only after the byte count has been checked against
        /// ContentLength.
        /// </summary>
        private async void handleResponseAsync(IAsyncResult asyncResult)
        {
            var state = asyncResult.AsyncState as RequestState;
            var task = state.Task;
            // An abort requested before the response arrives is honoured before any file is
            // created; the response is still ended and closed, so its connection is released.
            if (task.IsAbort)
            {
                ChangeTaskStaus(task, DownloadStatus.Stop);
                try
                {
                    state.Request.EndGetResponse(asyncResult).Dispose();
                }
                catch (System.Net.WebException)
                {
                }
                return;
            }

            var request = (System.Net.HttpWebRequest)state.Request;
            try
            {
                using (var webResponse = (System.Net.HttpWebResponse)request.EndGetResponse(asyncResult))
                {
                    //Download
                    byte[] buffer = new byte[4096];
                    var folder = await Windows.Storage.KnownFolders.MusicLibrary.CreateFolderAsync(DOWNLOAD_FOLDER, Windows.Storage.CreationCollisionOption.OpenIfExists);
                    // The file is replaced before any byte is read, so an abort or a failure later
                    // on still leaves a file with this name in place.
                    var file = await folder.CreateFileAsync(task.FileName, Windows.Storage.CreationCollisionOption.ReplaceExisting);
                    using (var random = await file.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        using (var output = random.GetOutputStreamAt(0))
                        {
                            using (var dataWriter = new DataWriter(output))
                            {
                                ChangeTaskStaus(task, DownloadStatus.Start);

                                using (Stream input = webResponse.GetResponseStream())
                                {
                                    // Built once on the first read. Because it captures totalSize
                                    // rather than copying it, a queued run reads the count as it
                                    // stands when it executes. For example, after the first
                                    // 4096-byte read of a 10000-byte response it gives 40.96.
                                    System.Action setProgress = null;
                                    int totalSize = 0;
                                    var length = input.Read(buffer, 0, buffer.Length);
                                    while (length > 0)
                                    {
                                        // An abort during the copy returns without storing the
                                        // buffered bytes and without calling OnCompleted. The
                                        // using blocks then close the writer, the file stream and
                                        // the response.
                                        if (task.IsAbort)
                                        {
                                            ChangeTaskStaus(task, DownloadStatus.Stop);
                                            return;
                                        }
                                        dataWriter.WriteBuffer(buffer.AsBuffer(0, length));

                                        totalSize += length;
                                        if (setProgress == null)
                                        {
                                            setProgress = () =>
                                            {
                                                // If the response gives no length, ContentLength is
                                                // -1 and the result is negative.
                                                task.ProgressValue = totalSize * 100.0 / webResponse.ContentLength;
                                            };
                                        }
                                        // Progress is queued on every read, so there is one
                                        // dispatcher call for each buffer.
                                        UIHelper.RunInDispatcher(this, setProgress);
                                        length = input.Read(buffer, 0, buffer.Length);
                                    }

                                    // Success is judged by the transfer itself: every byte the
                                    // response announced was read (a response with no length,
                                    // ContentLength -1, counts once its stream ends). A stream that
                                    // ends early marks the task Failed and the buffered bytes are
                                    // never stored.
                                    if (webResponse.ContentLength >= 0 && totalSize != webResponse.ContentLength)
                                    {
                                        ChangeTaskStaus(task, DownloadStatus.Failed);
                                        UIHelper.RunInDispatcher(this, () => state.OnCompleted(task, null));
                                        await ZalteTec.Common.LogService.Error("Download Failed", $"ERROR MSG：读取的字节数不等于ContentLength，说明流被异常关闭, URL:{request.RequestUri.ToString()}, Read:{totalSize}, ContentLength:{webResponse.ContentLength}, LocalPath:{task.FileName}");
                                    }
                                    else
                                    {
                                        // The bytes held by the writer reach the file only here,
                                        // so everything read so far is committed in one step.
                                        await dataWriter.StoreAsync();
                                        await output.FlushAsync();
                                        // Detaching keeps the disposal of dataWriter from closing
                                        // the output stream, which its own using block closes
                                        // afterwards.
                                        dataWriter.DetachStream();

                                        // The path is copied into a local before the lambda is
                                        // queued, so the dispatcher code uses that captured
                                        // string.
                                        string newPath = file.Path;
                                        UIHelper.RunInDispatcher(this, () =>
                                        {
                                            task.LocalPath = newPath;
                                            task.Status = DownloadStatus.Completed;
                                            // Called after Completed is set, so the callback sees
                                            // the finished task.
                                            state.OnCompleted(task, null);
                                        });

                                        await ZalteTec.Common.LogService.Log("Download Completed", $"URL:{request.RequestUri.ToString()}, LocalPath:{newPath}");

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from EndGetResponse, from creating or opening the file, from
                // reading the response and from storing the data, and reports them the same way as
                // a short read.
                ChangeTaskStaus(task, DownloadStatus.Failed);
                // Queued after the status, so the callback sees the failed task.
                UIHelper.RunInDispatcher(this, () => state.OnCompleted(task, null));
                ZalteTec.Common.LogService.Error("Download Failed", $"ERROR MSG：{ex.Message}, URL:{request.RequestUri.ToString()}, LocalPath:{task.FileName}");
            }
        }

        /// <summary>
        /// Has the same abort and progress loop as handleResponseAsync. Its progress percentage is
        /// based on input.Length instead of the response's ContentLength.
        /// </summary>
        private void WriteFile(DataWriter dataWriter, Stream input, DownloadTask downloadTask)
        {
            System.Action setProgress = null;
            byte[] buffer = new byte[4096];
            int totalSize = 0;
            var length = input.Read(buffer, 0, buffer.Length);
            while (length > 0)
            {
                if (downloadTask.IsAbort)
                {
                    ChangeTaskStaus(downloadTask, DownloadStatus.Stop);
                    return;
                }
                dataWriter.WriteBuffer(buffer.AsBuffer(0, length));

                totalSize += length;
                if (setProgress == null)
                {
                    setProgress = () =>
                    {
                        downloadTask.ProgressValue = totalSize * 100.0 / input.Length;
                    };
                }
                UIHelper.RunInDispatcher(this, setProgress);
                length = input.Read(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Queues the status change on the dispatcher instead of setting it directly. Because of
        /// this, a status set here comes before any callback queued after it.
        /// </summary>
        private void ChangeTaskStaus(DownloadTask task, DownloadStatus status)
        {
            UIHelper.RunInDispatcher(this, () =>
           {
               task.Status = status;
           });
        }
    }
}
