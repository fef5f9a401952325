using System.Net.Http;

namespace ZalteTec.Network
{
    /// <summary>
    /// Pipeline handler of the download client. It passes every request on unchanged: the cookies the
    /// media server wants are set by the cookie address fetched first on the same client and kept by
    /// the inner HttpClientHandler.
    /// </summary>
    public class PlugInHandler : DelegatingHandler
    {
        public PlugInHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }
    }
}
