/*
 * Feeds ProtocolBase fixed reply bytes from a local HTTP listener that answers once, and checks
 * the string that reaches Parse. Each CgiSource is decoded its own way: zlib after a five-byte
 * header for ISD, raw deflate after the header for WX, and plain UTF-8 for Vedio. The text is then
 * cut from <root> to </root>. A reply that is too short or has no root never reaches Parse.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZalteTec.Protocol;

namespace ZalteTec.Tests
{
    /// <summary>
    /// How ProtocolBase turns a reply into the text that Parse and DataHanlder get.
    /// </summary>
    public class ProtocolBaseTests
    {
        /// <summary>
        /// Exposes the protected Get and records the string handed to Parse.
        /// </summary>
        class Probe : ProtocolBase
        {
            public string Parsed;

            public Probe(CgiSource source) : base(source) { }

            public void Fetch(string url) { Get(url); }

            protected override void Parse(string strContent) { Parsed = strContent; }
        }

        /// <summary>
        /// Answers one GET on a free port with the given bytes, and returns the address.
        /// </summary>
        static string ServeOnce(byte[] reply)
        {
            // Binding a TcpListener to port 0 gets a free port from the system; the socket is then
            // stopped, because HttpListener needs an explicit port in its prefix.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Serves one request and then stops the listener, so each address answers only once.
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                await context.Response.OutputStream.WriteAsync(reply, 0, reply.Length);
                context.Response.Close();
                listener.Stop();
            });
            return "http://127.0.0.1:" + port + "/";
        }

        static string Receive(ProtocolBase.CgiSource source, byte[] reply)
        {
            var probe = new Probe(source);
            bool handled = false;
            probe.DataHanlder = x => handled = true;
            probe.Fetch(ServeOnce(reply));
            // Waits up to three seconds for DataHanlder. If the reply is ignored, Parsed stays
            // null after the timeout, which is what the null checks depend on.
            var until = DateTime.Now.AddSeconds(3);
            while (!handled && DateTime.Now < until)
                System.Threading.Thread.Sleep(20);
            return probe.Parsed;
        }

        static byte[] Header(byte[] body)
        {
            // Puts five zero bytes in front of the body: a 20-byte body becomes 25 bytes, with the
            // body starting at index 5.
            var all = new byte[body.Length + 5];
            Array.Copy(body, 0, all, 5, body.Length);
            return all;
        }

        static byte[] Compress(string text, bool zlib)
        {
            var output = new MemoryStream();
            // With zlib set, ZLibStream wraps the deflate data in a zlib header and checksum;
            // otherwise DeflateStream writes raw deflate. Disposing the packer flushes the last
            // block before ToArray reads the output.
            using (Stream packer = zlib ? new ZLibStream(output, CompressionLevel.Optimal) : new DeflateStream(output, CompressionLevel.Optimal))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                packer.Write(bytes, 0, bytes.Length);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Junk on both sides of the root element tests the cut, and the non-ASCII character tests
        /// that the text is decoded as UTF-8.
        /// </summary>
        const string Text = "head<root><body>歌</body></root>tail";
        const string Root = "<root><body>歌</body></root>";

        [Fact]
        public void EachSourceIsDecodedAndCutFromRootToRoot()
        {
            Assert.Equal(Root, Receive(ProtocolBase.CgiSource.ISD, Header(Compress(Text, true))));
            Assert.Equal(Root, Receive(ProtocolBase.CgiSource.WX, Header(Compress(Text, false))));
            Assert.Equal(Root, Receive(ProtocolBase.CgiSource.Vedio, Encoding.UTF8.GetBytes(Text)));
        }

        [Fact]
        public void AShortReplyOrOneWithoutRootIsIgnored()
        {
            // Neither reply holds a root span, so Parse is never called and Parsed stays null.
            Assert.Null(Receive(ProtocolBase.CgiSource.Vedio, Encoding.UTF8.GetBytes("<a/>")));
            Assert.Null(Receive(ProtocolBase.CgiSource.Vedio, Encoding.UTF8.GetBytes("<body>no root</body>")));
        }
    }
}
