using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.Storage.Streams;
namespace ZalteTec.Network
{
    /// <summary>
    /// Wraps one shared HttpClient for Post/Get; Download and DownloadWeb build their own request
    /// objects per call.
    /// </summary>
    public class QQHttpClient
    {


        private HttpClient httpClient;

        public QQHttpClient()
        {
            this.httpClient = new HttpClient();
        }


        public EventHandler OnDownloadCompleted;



        /// <summary>
        /// Post
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<byte[]> Post(string url, string data)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new StringContent(data);
                // Sends the request as HTTP/1.0 rather than the client default.
                request.Version = new Version("1.0");
                var response = await httpClient.SendAsync(request);
                // The body is returned whatever the status code; only exceptions produce null.
                byte[] b = await response.Content.ReadAsByteArrayAsync();

                await LogService.Log("Post success", String.Format("URL:{0}", url));
                return b;


            }
            catch (Exception ex)
            {
                // Logging is not awaited here, so the null returns before the entry is written.
                LogService.Error("Post Failed", String.Format("URL:{0}  Info:{1}  Data:{2}", url, ex.Message, data));
                return null;
            }
        }

        /// <summary>
        /// Get 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<byte[]> Get(string url)
        {
            try
            {
                var response = await httpClient.GetAsync(url);
                byte[] b = await response.Content.ReadAsByteArrayAsync();
                await LogService.Log("Get success", String.Format("URL:{0}", url));
                return b;

            }
            catch (Exception ex)
            {
                LogService.Error("Get Failed", String.Format("URL:{0}  Info:{1}", url, ex.Message));
                return null;
            }

        }





        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        public async Task Download(string url, string localPath)
        {
            try
            {
                //初始化HttpClient

                HttpMessageHandler handler = new HttpClientHandler();
                handler = new PlugInHandler(handler);
                // Disposing the client also releases its handler and connections.
                using var httpclient = new HttpClient(handler);
                // The body is buffered, so a response above this many bytes (about 100 MB) makes
                // GetAsync throw and nothing is written.
                httpclient.MaxResponseContentBufferSize = 100000000;
                // Fetched on the same client before the real URL so any cookies it sets are held
                // by the handler for the next request; its response is discarded.
                var response = await httpclient.GetAsync("http://qzone-music.qq.com/fcg-bin/fcg_set_musiccookie.fcg?fromtag=31");
                response = await httpclient.GetAsync(new Uri(url, UriKind.RelativeOrAbsolute));
                // An error reply such as 404 is a failed download, not the file's content.
                response.EnsureSuccessStatusCode();
                await wc_OpenReadCompleted(response, localPath);
            }
            catch (System.Exception)
            {
                // The file is not written and OnDownloadCompleted is not raised, so the failure is
                // passed on to the caller's await.
                throw;
            }

        }

        /// <summary>
        /// Buffers the whole body in memory, then writes it under the ZalteTec folder of the music
        /// library, replacing any file of the same name, and raises OnDownloadCompleted with
        /// localPath as sender.
        /// </summary>
        private async Task wc_OpenReadCompleted(HttpResponseMessage response, string localPath)
        {
            byte[] tInput = await response.Content.ReadAsByteArrayAsync();
            StorageFolder dir = await KnownFolders.MusicLibrary.CreateFolderAsync("ZalteTec", CreationCollisionOption.OpenIfExists);
            StorageFile musicFile = await dir.CreateFileAsync(localPath, CreationCollisionOption.ReplaceExisting);
            await Windows.Storage.FileIO.WriteBytesAsync(musicFile, tInput);
            if (this.OnDownloadCompleted != null)
            {
                this.OnDownloadCompleted(localPath, null);
            }
        }

        public void DownloadWeb(DownloadTask task, string localPath)
        {
            HttpWebRequest req = HttpWebRequest.CreateHttp(task.href3);
            req.CookieContainer = new CookieContainer();
            // Cookies are bound to the request URI, so they are only sent to that host and path.
            CookieCollection cookies = new CookieCollection { new Cookie("zaltetec_uin", "34567890"), new Cookie("zaltetec_key", "34567890"), new Cookie("zaltetec_fromtag", "31") };
            req.CookieContainer.Add(req.RequestUri, cookies);
            req.Method = "GET";
            // Returns at once; the file is written later on the callback thread by handleResponse.
            req.BeginGetResponse(asyncResult => this.handleResponse(asyncResult, task, localPath), req);

        }

        /// <summary>
        /// async void: every failure is caught here and reaches the caller as the task's Failed
        /// status.
        /// </summary>
        private async void handleResponse(IAsyncResult asyncResult, DownloadTask downloadTask, string localPath)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)asyncResult.AsyncState;
                using HttpWebResponse rsp = (HttpWebResponse)req.EndGetResponse(asyncResult);//获取远程stream

                byte[] readBuff = new byte[4096];//分段读取，防止数据过大 导致内存溢出
                //应用内容写入文件
                //文件读写必须用异步， 不可直接调用
                StorageFolder folder = await KnownFolders.MusicLibrary.CreateFolderAsync("ZalteTec", CreationCollisionOption.OpenIfExists);
                // Writes to the requested name, replacing any earlier file of that name.
                StorageFile target = await folder.CreateFileAsync(localPath, CreationCollisionOption.ReplaceExisting);
                using IRandomAccessStream wStream = await target.OpenAsync(FileAccessMode.ReadWrite);
                IOutputStream output = wStream.GetOutputStreamAt(0);
                // Disposing the writer also closes the output stream.
                using DataWriter dw = new DataWriter(output);
                using (Stream s = rsp.GetResponseStream())
                {
                    // Stream.Read returning 0 marks end of stream; reads are synchronous inside
                    // the async method.
                    int rCount = s.Read(readBuff, 0, readBuff.Length);
                    while (rCount > 0)//非0表示尚未读取完
                    {
                        //stuff append to buff
                        byte[] chunk = new byte[rCount];
                        Array.Copy(readBuff, chunk, rCount);
                        dw.WriteBytes(chunk);
                        rCount = s.Read(readBuff, 0, readBuff.Length);
                    }
                    // Nothing reaches the file until StoreAsync commits the writer's buffered
                    // bytes; FlushAsync then pushes them to storage.
                    await dw.StoreAsync();
                    await output.FlushAsync();
                }
            }
            catch (Exception ex)
            {
                string ss = ex.Message;
                UIHelper.RunInDispatcher(this, () => downloadTask.Status = DownloadStatus.Failed);
            }
        }
        private async void PushData(Stream input)
        {
            try
            {
                byte[] readBuff = new byte[4096];
                StringBuilder sb = new StringBuilder();
                int rCount = input.Read(readBuff, 0, readBuff.Length);//开始读
                while (rCount>0)
                {
                    // Decoding per chunk can split a multi-byte UTF-8 character across two reads
                    // and garble it.
                    sb.Append(Encoding.UTF8.GetString(readBuff, 0, rCount));
                    rCount = input.Read(readBuff, 0, readBuff.Length);
                }
                //写入文件
                StorageFolder folder = await KnownFolders.MusicLibrary.CreateFolderAsync("ZalteTec", CreationCollisionOption.OpenIfExists);
                StorageFile target = await folder.CreateFileAsync("MusicFile", CreationCollisionOption.ReplaceExisting);
                IRandomAccessStream wStream = await target.OpenAsync(FileAccessMode.ReadWrite);
                IOutputStream output = wStream.GetOutputStreamAt(0);
                DataWriter dw = new DataWriter(output);
                // Writes the text through FileIO directly; the stream and writer opened above are
                // not used for it.
                await Windows.Storage.FileIO.WriteTextAsync(target, sb.ToString());
            }
            catch (Exception ex)
            {
                string ss = ex.Message;
            }
        }
    }
}
