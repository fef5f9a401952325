// Stand-in for the music service's server: a small HttpListener server on 127.0.0.1 that answers
// every address of ZalteTecServerInfo, reads the requests as Helper.Protocol writes them, and
// computes each reply from the request and catalogue.xml, in the formats ProtocolBase decodes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace MusicService
{
    /// <summary>
    /// POST cgi/* take an XML request with a &lt;cmd&gt; and answer &lt;root&gt;&lt;body&gt;..&lt;/body&gt;&lt;/root&gt;
    /// behind a 5-byte header (kind, big-endian length), zlib for the ISD addresses and raw deflate
    /// for cgi/wx; GET mv/* answer raw XML. Text fields travel Base64 of UTF-8.
    /// </summary>
    public sealed class MusicServer : IDisposable
    {
        /// <summary>
        /// OnlineType.ZhuanTi: its categories and songs are asked at cgi/getzhuanti.
        /// </summary>
        const int ZhuanTi = 2;

        static readonly Dictionary<string, string> Addresses = new Dictionary<string, string>
        {
            { "session", "cgi/getsession" }, { "login", "cgi/login" }, { "logincode", "cgi/login" },
            { "favfolder", "cgi/getfav" }, { "favsongs", "cgi/getfav" }, { "search", "cgi/search" },
            { "types", "cgi/normal" }, { "songs", "cgi/normal" }, { "pic", "cgi/normal" }, { "lyric", "cgi/wx" },
        };

        readonly HttpListener listener = new HttpListener();
        readonly XElement catalogue;

        /// <summary>
        /// http://127.0.0.1:port/ — set ZALTETEC_SERVER to it to point the client here.
        /// </summary>
        public string BaseAddress { get; private set; }

        MusicServer(int port, string cataloguePath)
        {
            catalogue = XElement.Load(cataloguePath);
            BaseAddress = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseAddress);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Starts serving on 127.0.0.1; port 0 picks a free port, no catalogue path takes the
        /// catalogue.xml beside this assembly.
        /// </summary>
        public static MusicServer Start(int port = 0, string cataloguePath = null)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new MusicServer(port, cataloguePath ?? Path.Combine(Path.GetDirectoryName(typeof(MusicServer).Assembly.Location), "catalogue.xml"));
        }

        /// <summary>
        /// dotnet run --project stubs/MusicServer -- [port, default 8088] [catalogue path]; Ctrl+C stops it.
        /// </summary>
        public static void Main(string[] args)
        {
            using (MusicServer server = Start(args.Length > 0 ? int.Parse(args[0]) : 8088, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine("Music server at " + server.BaseAddress);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            byte[] reply = null;
            int status = 404;
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (context.Request.HttpMethod == "GET")
                {
                    XElement root = Video(path, context.Request.QueryString);
                    if (root != null)
                    {
                        reply = Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting));
                    }
                }
                else
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        XElement body = Cgi(path, XElement.Parse(reader.ReadToEnd()));
                        if (body != null)
                        {
                            reply = Pack(new XElement("root", body), path == "cgi/wx");
                        }
                    }
                }
            }
            catch (Exception)
            {
                status = 400;
            }
            context.Response.StatusCode = reply == null ? status : 200;
            if (reply != null)
            {
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
            }
            context.Response.Close();
        }

        static byte[] Pack(XElement root, bool wx)
        {
            byte[] xml = Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting));
            MemoryStream packed = new MemoryStream();
            using (Stream compressor = wx ? new DeflateStream(packed, CompressionLevel.Optimal, true) : new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                compressor.Write(xml, 0, xml.Length);
            }
            byte[] reply = new byte[5 + packed.Length];
            reply[0] = wx ? (byte)2 : (byte)1;
            BinaryPrimitives.WriteInt32BigEndian(reply.AsSpan(1), (int)packed.Length);
            packed.ToArray().CopyTo(reply, 5);
            return reply;
        }

        /// <summary>
        /// The &lt;body&gt; of a POST reply, or null when the request came to the wrong address.
        /// </summary>
        XElement Cgi(string path, XElement request)
        {
            string cmd = Field(request, "cmd");
            string address;
            if (!Addresses.TryGetValue(cmd, out address))
            {
                return null;
            }
            int group = cmd == "songs" ? int.Parse(Field(request, "cid")) - 1
                : cmd != "types" ? -1 : request.Element("type") == null ? ZhuanTi : int.Parse(Field(request, "type"));
            if (group == ZhuanTi)
            {
                address = "cgi/getzhuanti";
            }
            if (address != path)
            {
                return null;
            }
            object content = cmd switch
            {
                "session" => Session(request),
                "login" or "logincode" => Login(request, cmd == "logincode"),
                "favfolder" => Folders(LoggedIn(request)),
                "favsongs" => FolderSongs(LoggedIn(request), Field(request, "dirid")),
                "search" => Search(Un64(Field(request, "key"))),
                "types" => catalogue.Element("categories").Elements().Where(c => (int)c.Attribute("cid") == group + 1).Select(c => new XElement("item",
                    new XElement("info1", B64((string)c.Attribute("name"))), Copy(c, "cid", "gt", "gl", "img"))),
                "songs" => catalogue.Element("categories").Elements().Where(c => (string)c.Attribute("cid") == Field(request, "cid")
                    && (string)c.Attribute("gt") == Field(request, "gt")).Select(c => SongItems(c, "songs", null)).FirstOrDefault(),
                "pic" => Find(request) is XElement song ? new XElement("item", new XElement("href3", (string)song.Attribute("cover"))) : null,
                _ => Find(request)?.Element("lyric") is XElement lyric ? new XElement("item", new XElement("txt", B64(lyric.Value))) : null,
            };
            return new XElement("body", content);
        }

        XElement Session(XElement request)
        {
            string uid = Field(request, "uid");
            if (uid == string.Empty || uid == "UnknownUserId")
            {
                uid = Guid.NewGuid().ToString("N");
            }
            return new XElement("session", new XElement("uid", uid), new XElement("sid", Guid.NewGuid().ToString("N")),
                new XElement("forbidden", (string)catalogue.Element("session").Attribute("forbidden")));
        }

        XElement Login(XElement request, bool withCode)
        {
            XElement account = Account(Field(request, "uin"));
            string captcha = (string)account?.Attribute("captcha");
            string skey = Md5(Field(request, "uin") + ":" + Field(request, "sid"));
            XElement meta = new XElement("meta");
            int ret = 0;
            string message = "OK";
            if (account == null || !string.Equals(Md5((string)account.Attribute("password")), Field(request, "pwd"), StringComparison.OrdinalIgnoreCase))
            {
                ret = 1;
                message = "Wrong account or password";
            }
            else if (captcha != null && (!withCode || Field(request, "skey") != skey || !string.Equals(Un64(Field(request, "code")), captcha, StringComparison.OrdinalIgnoreCase)))
            {
                // A missing or wrong code gets the challenge again.
                ret = 101;
                message = "Enter the code in the picture";
                meta.Add(new XElement("skey", skey), new XElement("img", (string)account.Attribute("captchaimg")));
            }
            else
            {
                meta.Add(new XElement("qq", (string)account.Attribute("uin")), new XElement("auth", Auth(account, Field(request, "sid"))),
                    new XElement("name", B64((string)account.Attribute("name"))), new XElement("face", (string)account.Attribute("face")));
            }
            meta.AddFirst(new XElement("ret", new XAttribute("msg", B64(message)), ret));
            return meta;
        }

        /// <summary>
        /// The account whose auth the request carries, or null.
        /// </summary>
        XElement LoggedIn(XElement request)
        {
            XElement account = Account(Field(request, "uin"));
            return account != null && Field(request, "auth") == Auth(account, Field(request, "sid")) ? account : null;
        }

        static XElement Folders(XElement account)
        {
            if (account == null)
            {
                return null;
            }
            return new XElement("favor", account.Elements("folder").Select(f => new XElement("d", new XElement("id", (string)f.Attribute("id")),
                new XElement("dv", (string)f.Attribute("dv")), new XElement("n", B64((string)f.Attribute("name"))),
                new XElement("c", Gls(f, "songs").Count() + Gls(f, "local").Count()))));
        }

        XElement FolderSongs(XElement account, string id)
        {
            XElement folder = account?.Elements("folder").FirstOrDefault(f => (string)f.Attribute("id") == id);
            if (folder == null)
            {
                return new XElement("favor", new XElement("ret", 1));
            }
            return new XElement("favor", new XElement("ret", 0), new XElement("d", SongItems(folder, "songs", "1"), SongItems(folder, "local", "2")));
        }

        IEnumerable<XElement> Search(string keyword)
        {
            return Songs().Where(s => keyword != string.Empty && new[] { "title", "singer", "album" }
                .Any(a => ((string)s.Attribute(a)).Contains(keyword, StringComparison.OrdinalIgnoreCase))).Select(s => SongItem(s, null));
        }

        /// <summary>
        /// The song a cover or lyric request names: by gl if it sends one, else by title, preferring the
        /// same singer.
        /// </summary>
        XElement Find(XElement request)
        {
            string gl = Field(request, "gl");
            string title = Un64(Field(request, "info1"));
            string singer = Un64(Field(request, "info2"));
            return Songs().FirstOrDefault(s => gl != string.Empty && (string)s.Attribute("gl") == gl)
                ?? Songs().Where(s => Same(s, "title", title)).OrderBy(s => Same(s, "singer", singer) ? 0 : 1).FirstOrDefault();
        }

        XElement Video(string path, NameValueCollection query)
        {
            IEnumerable<XElement> mvs = catalogue.Element("mvs").Elements();
            switch (path)
            {
                case "mv/types":
                    return new XElement("root", catalogue.Element("mvtypes").Elements().Select(t => new XElement(t.Name,
                        new XElement("c_subtype", (string)t.Attribute("subtype")), new XElement("c_param", (string)t.Attribute("param")),
                        new XElement("c_value", (string)t.Attribute("value")))));
                case "mv/list":
                    List<XElement> found = mvs.Where(m => new[] { "genre", "area", "year" }
                        .All(k => query[k] == null || query[k] == "-1" || (string)m.Attribute(k) == query[k])).ToList();
                    int size = int.Parse(query["size"]);
                    return new XElement("root", new XElement("total", found.Count), found.Skip(int.Parse(query["page"]) * size).Take(size)
                        .Select(m => new XElement("video", new[] { "pic", "singer", "title", "vid", "ctime" }
                        .Select(a => new XElement("c_" + a, (string)m.Attribute(a))))));
                case "mv/info":
                    return new XElement("root", new XElement("vd", mvs.Where(m => (string)m.Attribute("vid") == query["vid"])
                        .Select(m => new XElement("vi", Copy(m, "url", "dur", "lnk")))));
                default:
                    return null;
            }
        }

        IEnumerable<XElement> Songs()
        {
            return catalogue.Element("songs").Elements();
        }

        /// <summary>
        /// Items of the songs listed (by gl) in one attribute of a category or folder; o, if given, is
        /// the folder item's kind.
        /// </summary>
        IEnumerable<XElement> SongItems(XElement list, string attribute, string o)
        {
            return Gls(list, attribute).Select(gl => Songs().First(s => (string)s.Attribute("gl") == gl)).Select(s => SongItem(s, o));
        }

        static XElement SongItem(XElement song, string o)
        {
            return new XElement("item", o == null ? null : new XElement("o", o), Copy(song, "href1", "href2", "href3"),
                new XElement("info1", B64((string)song.Attribute("title"))), new XElement("info2", B64((string)song.Attribute("singer"))),
                new XElement("info3", B64((string)song.Attribute("album"))), Copy(song, "gt", "gl"));
        }

        XElement Account(string uin)
        {
            return catalogue.Element("accounts").Elements().FirstOrDefault(a => (string)a.Attribute("uin") == uin);
        }

        static string Auth(XElement account, string sid)
        {
            return Md5((string)account.Attribute("uin") + ":" + sid + ":" + (string)account.Attribute("password"));
        }

        static IEnumerable<XElement> Copy(XElement source, params string[] attributes)
        {
            return attributes.Select(a => new XElement(a, (string)source.Attribute(a)));
        }

        static IEnumerable<string> Gls(XElement list, string attribute)
        {
            return ((string)list.Attribute(attribute) ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }

        static bool Same(XElement song, string attribute, string text)
        {
            return string.Equals((string)song.Attribute(attribute), text, StringComparison.OrdinalIgnoreCase);
        }

        static string Field(XElement request, string name)
        {
            return (string)request.Element(name) ?? string.Empty;
        }

        static string Md5(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        static string Un64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
