/*
 * Tests the SearchViewModel singleton against the test server. It searches through the message and
 * through Search, checks that an empty keyword sends no request, and steps Next/Prev over the
 * results. Next and Prev act only on messages of type Search.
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
    public class SearchTests
    {
        [Fact]
        public void SearchFindsTheSongsOfAKeywordAndNothingForAnUnknownOne()
        {
            var search = SearchViewModel.GetInstance();

            // The way MainViewModel.Search asks for it.
            Messenger.Send(this, "SearchMusic", "light");
            ServerFixture.WaitFor(() => search.IsSearchCompleted);
            // The server's three hits for "light", in order. SongList is the same list object as
            // SearchResults.
            Assert.Equal(new[] { "Morning Light", "Paper Moon Night", "City Lights" }, search.SearchResults.Select(x => x.title));
            Assert.Same(search.SearchResults, search.SongList);
            Assert.False(search.IsShowMsg);

            search.Keyword = "zzz";
            search.Search();
            ServerFixture.WaitFor(() => search.IsSearchCompleted);
            // No hits give an empty list and turn on IsShowMsg.
            Assert.Empty(search.SearchResults);
            Assert.True(search.IsShowMsg);
        }

        [Fact]
        public void AnEmptyKeywordSendsNoRequest()
        {
            var search = SearchViewModel.GetInstance();
            var before = search.SearchResults;

            // An empty keyword returns at once: IsSearchCompleted is already true and
            // SearchResults is still the same object, so nothing was fetched.
            search.Keyword = "";
            search.Search();

            Assert.True(search.IsSearchCompleted);
            Assert.Same(before, search.SearchResults);
        }

        [Fact]
        public void NextAndPreviousStepThroughTheResultsOnlyForSearchSongs()
        {
            var search = SearchViewModel.GetInstance();
            search.Keyword = "light";
            search.Search();
            ServerFixture.WaitFor(() => search.IsSearchCompleted && search.SearchResults.Count == 3);
            // Cleared so that the first Next starts at the first result.
            search.SelectSong = null;
            var results = search.SearchResults;

            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Search });
            Assert.Same(results[0], search.SelectSong);
            // A Next of type Online is ignored by the search model.
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Online });
            Assert.Same(results[0], search.SelectSong);
            // Three more Nexts go to index 1, then 2, then stay on 2, so Next stops at the last
            // result; Prev then steps back to 1.
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Search });
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Search });
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.Search });
            Assert.Same(results[2], search.SelectSong);
            Messenger.Send(this, "PlayPrevMsg", new PlayNextMsg { CurrentPlayType = SongType.Search });
            Assert.Same(results[1], search.SelectSong);
        }
    }
}
