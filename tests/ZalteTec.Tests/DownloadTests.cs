using System.Linq;
using Xunit;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.ViewModels;

namespace ZalteTec.Tests
{
    [Collection("server")]
    public class DownloadTests
    {
        private readonly ServerFixture fixture;

        public DownloadTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ASongIsListedOnceAndAtMostFiveDownloadsRunAtOnce()
        {
            var downloads = new DownloadViewModel();
            var songs = Enumerable.Range(1, 6).Select(i => new SongInfo { title = "song" + i, href3 = fixture.Server.BaseAddress + "song/" + i + ".mp3" }).ToList();

            songs.ForEach(song => Messenger.Send(this, "DownloadSong", song));
            Messenger.Send(this, "DownloadSong", songs[0]);

            var tasks = downloads.DownloadTaskList.Cast<DownloadTask>().ToList();
            Assert.Equal(6, tasks.Count);
            ServerFixture.WaitFor(() => tasks.Count(x => x.Status == DownloadStatus.Start) == 5);
            Assert.Equal(DownloadStatus.Ready, tasks[5].Status);

            // A paused download frees its place for the next one.
            tasks[0].Status = DownloadStatus.Pause;
            Assert.Equal(DownloadStatus.Start, tasks[5].Status);
        }
    }
}
