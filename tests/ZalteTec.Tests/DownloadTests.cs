/*
 * Queues eight songs in DownloadViewModel through the "DownloadSong" message and checks its
 * scheduling against the shared test server. A repeated song is not queued twice, and no more than
 * five downloads run at a time. A place freed by a pause goes at once to the next task that is
 * still waiting, and tasks that are paused or deleted are passed over.
 */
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
        public void ASongIsListedOnceAtMostFiveDownloadsRunAtOnceAndOnlyWaitingOnesStart()
        {
            // The view model is built before any message is sent, so it must hear "DownloadSong"
            // from its constructor on; each song's href3 points at the server's song path.
            var downloads = new DownloadViewModel();
            var songs = Enumerable.Range(1, 8).Select(i => new SongInfo { title = "song" + i, href3 = fixture.Server.BaseAddress + "song/" + i + ".mp3" }).ToList();

            songs.ForEach(song => Messenger.Send(this, "DownloadSong", song));
            // Sending the first song again must not add a ninth task, as the count of 8 below
            // shows.
            Messenger.Send(this, "DownloadSong", songs[0]);

            var tasks = downloads.DownloadTaskList.Cast<DownloadTask>().ToList();
            Assert.Equal(8, tasks.Count);
            // Five of the eight start; index 5 is the first one left waiting.
            ServerFixture.WaitFor(() => tasks.Count(x => x.Status == DownloadStatus.Start) == 5);
            Assert.Equal(DownloadStatus.Ready, tasks[5].Status);

            // A waiting download that is paused or deleted does not start when places free up.
            downloads.PauseOrStart(tasks[6]);
            downloads.Delete(tasks[7]);

            // A paused download frees its place for the next one.
            tasks[0].Status = DownloadStatus.Pause;
            // This is checked right after the status change, with no wait, so the freed place must
            // be handed on inside the Status setter or the handlers it calls.
            Assert.Equal(DownloadStatus.Start, tasks[5].Status);
            tasks[1].Status = DownloadStatus.Pause;
            tasks[2].Status = DownloadStatus.Pause;
            // Two more places are freed, yet the paused tasks[6] stays paused and the deleted
            // tasks[7] does not start.
            Assert.Equal(DownloadStatus.Pause, tasks[6].Status);
            Assert.NotEqual(DownloadStatus.Start, tasks[7].Status);

            // Places are now free, so resuming the paused task starts it.
            downloads.PauseOrStart(tasks[6]);
            ServerFixture.WaitFor(() => tasks[6].Status == DownloadStatus.Start);
        }
    }
}
