using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalteTec.Tests
{
    /// <summary>
    /// Starts the music service's stand-in once on a free port and points the app at it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly MusicService.MusicServer Server = MusicService.MusicServer.Start();

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("ZALTETEC_SERVER", Server.BaseAddress);
        }

        public void Dispose()
        {
            Server.Dispose();
        }

        /// <summary>
        /// Waits for a reply that arrives on another thread.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "no reply in time");
                Thread.Sleep(20);
            }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
