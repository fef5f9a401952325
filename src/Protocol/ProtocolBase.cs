/*
 * Base for request classes that post or get a CGI request, turn the reply bytes into a
 * <root>…</root> XML string, and pass that string first to the subclass's Parse and then to
 * DataHanlder. The CgiSource given to the constructor chooses the decoding. WX replies lose a
 * five-byte header and go through CompressionHelper. Vedio replies are used as they are. ISD
 * replies lose the same header and are inflated through zlib's ZInputStream. Send and Get are
 * async void, so callers learn the outcome only through Parse overrides or DataHanlder.
 */
using System;
using System.Text;
using ZalteTec.Common;
using ZalteTec.Models;
using System.IO;
using ComponentAce.Compression.Libs.zlib;
using ZalteTec.Helper;
using ZalteTec.Network;

namespace ZalteTec.Protocol
{
    public class ProtocolBase
    {
        public enum CgiSource
        {
            ISD,
            WX,
            Vedio,
        }
        /// <summary>
        /// Called after Parse with the trimmed XML, if set.
        /// </summary>
        public Action<RequestModel> DataHanlder;
        CgiSource cgiSource;

        public ProtocolBase(CgiSource cgiSource)
        {
            this.cgiSource = cgiSource;
        }

        protected async void Send(string strUrl, string strPostData)
        {
            QQHttpClient qQHttpClient = new QQHttpClient();
            byte[] Result = await qQHttpClient.Post(strUrl, strPostData);
            // OnReceive ignores a null result, so nothing reaches Parse or DataHanlder then.
            OnReceive(Result, null);
        }

        protected async void Get(string strUrl)
        {
            QQHttpClient qQHttpClient = new QQHttpClient();
            byte[] Result = await qQHttpClient.Get(strUrl);
            OnReceive(Result, null);
        }

        /// <summary>
        /// Replies of five bytes or fewer are ignored, even for Vedio, which strips no header. Any
        /// exception from decoding or Parse is logged and swallowed, and DataHanlder isn't called
        /// then.
        /// </summary>
        void OnReceive(byte[] byteReceiveData, Action<string> callBack = null)
        {
            if (byteReceiveData == null)
                return;

            int HeadLength = 5;
            if (byteReceiveData.Length > HeadLength)
            {
                try
                {
                    byte[] uncom = new byte[100];
                    if (CgiSource.WX == cgiSource)
                    {
                        // For example, a 105-byte reply gives a 100-byte body copied from offset
                        // 5.
                        byte[] body = new byte[byteReceiveData.Length - HeadLength];
                        Array.Copy(byteReceiveData, HeadLength, body, 0, byteReceiveData.Length - HeadLength);
                        uncom = CompressionHelper.DeCompress(body);
                    }
                    else if (CgiSource.Vedio == cgiSource)
                    {
                        uncom = byteReceiveData;
                    }
                    else
                    {
                        MemoryStream msCom = new MemoryStream();
                        msCom.Position = 0;
                        msCom.Write(byteReceiveData, HeadLength, byteReceiveData.Length - HeadLength);

                        msCom.Seek(0, System.IO.SeekOrigin.Begin);
                        ZInputStream inputStream = new ZInputStream(msCom);

                        int num = 0;

                        MemoryStream msUnCom = new MemoryStream();
                        // ZInputStream.Read returns one byte at a time, or -1 at the end of the
                        // stream.
                        while (-1 != (num = inputStream.Read()))
                        {
                            msUnCom.WriteByte((byte)num);
                        }
                        inputStream.Close();

                        uncom = new byte[msUnCom.Length];
                        msUnCom.Position = 0;
                        msUnCom.Read(uncom, 0, (int)msUnCom.Length);
                        msUnCom.Dispose();
                    }

                    string SourceString =  Encoding.UTF8.GetString(uncom, 0, uncom.Length);

                    // The cut keeps the text from the first <root> through the first </root>. For
                    // "xx<root>a</root>", dataStart is 2 and dataEnd is 9, so 9 - 2 + 7 = 14
                    // characters are kept.
                    int dataStart = SourceString.IndexOf("<root>");
                    int dataEnd = SourceString.IndexOf("</root>");
                    // A reply without both tags is dropped with no callback and no log entry.
                    if (dataStart == -1 || dataEnd == -1)
                        return;

                    string subfix = "</root>";
                    SourceString = SourceString.Substring(dataStart, dataEnd - dataStart + subfix.Length);
                        Parse(SourceString);
                        if (DataHanlder != null)
                        {
                            DataHanlder(new RequestModel(true, SourceString));
                        }
                }
                catch (Exception e)
                {
                    LogService.Error("recevice error", e.Message);
                }
            }
        }

        /// <summary>
        /// Receives the trimmed &lt;root&gt; XML before DataHanlder; an exception thrown here is
        /// logged by OnReceive and keeps DataHanlder from being called.
        /// </summary>
        protected virtual void Parse(string strContent) { }
    }
}
