/*
 * Drives the RandomMusicViewModel singleton against the test server. Show asks for one group of
 * categories and polls until the named category is current and holds the given number of songs.
 * The tests check switching groups, a batch that arrives after the screen has moved on, and Next
 * refilling a category whose batch is used up. The instance carries over between tests, so each
 * test starts with Show.
 */
using System.Linq;
using Xunit;
using ZalteTec.Common;
using ZalteTec.Models.Enum;
using ZalteTec.Models.Message;
using ZalteTec.ViewModels;

namespace ZalteTec.Tests
{
    [Collection("server")]
    public class RadioTests
    {
        static RandomMusicViewModel Show(OnlineType type, string category, int songs)
        {
            var radio = RandomMusicViewModel.GetInstance();
            radio.GetRandomTypes(type);
            ServerFixture.WaitFor(() => radio.CurrentMusicType != null && radio.CurrentMusicType.name == category
                && radio.CurrentMusicList != null && radio.CurrentMusicList.Count == songs);
            return radio;
        }

        [Fact]
        public void EachGroupShowsItsCategoriesAndTheFirstOnesSongs()
        {
            var radio = RandomMusicViewModel.GetInstance();
            // Load runs once before any group is asked for.
            radio.Load();
            Show(OnlineType.DianTai, "Easy Radio", 3);
            Assert.Equal(new[] { "Easy Radio", "Night Radio" }, radio.RandMusicTypes.Select(x => x.name));
            Assert.Equal(new[] { "Morning Light", "River Road", "Slow Dance" }, radio.CurrentMusicList.Select(x => x.title));

            // Each group replaces the categories, and the first category of the group becomes
            // current.
            Show(OnlineType.PaiHang, "Top Songs", 4);
            Show(OnlineType.ZhuanTi, "Blue Room Live", 2);
            Assert.Equal(OnlineType.ZhuanTi, radio.CurrentMusicType.onlineType);
        }

        [Fact]
        public void ALateBatchGoesToTheCategoryThatAskedForIt()
        {
            var radio = Show(OnlineType.DianTai, "Easy Radio", 3);
            var easy = radio.RandMusicTypes[0];
            var night = radio.RandMusicTypes[1];
            // Clearing night's songs makes it fetch them again when it becomes current.
            night.randMusicModels = null;

            // Switching to night and straight back to easy: night's reply comes after easy is
            // current again. It must fill night's own randMusicModels and leave easy's songs on
            // screen.
            radio.CurrentMusicType = night;
            radio.CurrentMusicType = easy;
            ServerFixture.WaitFor(() => night.randMusicModels != null);

            Assert.Equal(new[] { "Paper Moon Night", "月光" }, night.randMusicModels.Select(x => x.title));
            Assert.Equal(new[] { "Morning Light", "River Road", "Slow Dance" }, radio.CurrentMusicList.Select(x => x.title));
        }

        [Fact]
        public void NextAfterTheLastSongFetchesANewBatchAndPlaysItsFirst()
        {
            var radio = Show(OnlineType.PaiHang, "Top Songs", 4);
            var batch = radio.CurrentMusicList;
            // Playback starts at the third of four songs. The first Next moves to the fourth song
            // in the same batch. The second Next finds the batch used up, fetches a new one and
            // selects its first song.
            radio.SelectSong = batch[2];
            radio.Play();

            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Online, CurrentStatus = PlayStatus.Playing });
            Assert.Same(batch[3], radio.SelectSong);

            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Online, CurrentStatus = PlayStatus.Playing });
            ServerFixture.WaitFor(() => radio.SelectSong != null);
            Assert.NotSame(batch, radio.CurrentMusicList);
            Assert.Same(radio.CurrentMusicList[0], radio.SelectSong);
        }
    

        [Fact]
        public void TheEndOfTheBatchRefillsThePlayingCategoryWhileAnotherIsOnScreen()
        {
            var radio = Show(OnlineType.DianTai, "Easy Radio", 3);
            var easy = radio.CurrentMusicType;
            var night = radio.RandMusicTypes[1];
            var batch = easy.randMusicModels;
            radio.SelectSong = batch[2];
            radio.Play();
            // The screen moves to night, which has two songs, while easy plays its last song.
            radio.CurrentMusicType = night;
            ServerFixture.WaitFor(() => radio.CurrentMusicList != null && radio.CurrentMusicList.Count == 2);

            SelectSongMsg played = null;
            Messenger.AddListener(this, "PlaySongMsg", (o, msg) => played = msg as SelectSongMsg);
            // Next on easy's last song refills easy, not the category on screen. It plays the
            // first song of the new batch with easy's list as the current list, and the screen
            // stays on night.
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Online, CurrentStatus = PlayStatus.Playing });
            ServerFixture.WaitFor(() => played != null);

            Assert.NotSame(batch, easy.randMusicModels);
            Assert.Same(easy.randMusicModels[0], played.selectSong);
            Assert.Same(easy.randMusicModels, played.CurrentList);
            Assert.Same(night, radio.CurrentMusicType);
        }
    }
}
