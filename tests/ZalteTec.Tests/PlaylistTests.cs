/*
 * Exercises the PlayListViewModel singleton with no UI. Loaded resets its shared state to a given
 * folder list, and Add sends the "AddToPlayList" message the app sends. The tests then check the
 * folders or the selected song. Every change ends with a save that throws here, so those calls go
 * through Record.Exception and the state is checked after the throw. The instance carries over
 * between tests, so each test starts from Loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Models.Message;
using ZalteTec.ViewModels;

namespace ZalteTec.Tests
{
    /// <summary>
    /// Every change of the playlist ends by writing PlayList.xml to Windows' local storage, which
    /// throws here: each step is checked after that call.
    /// </summary>
    public class PlaylistTests
    {
        /// <summary>
        /// Resets the singleton: marks it loaded, sets the private loading task that an add waits
        /// for, and sets the folder list and selection. The reflection depends on the field being
        /// named "loading".
        /// </summary>
        static PlayListViewModel Loaded(FolderModelList saved, Task loading)
        {
            var playlist = PlayListViewModel.GetInstance();
            playlist.IsLoaded = true;
            typeof(PlayListViewModel).GetField("loading", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(playlist, loading);
            // InitVector is run on a list before the model gets it; the deferred-load test does
            // the same for the list it hands over later.
            saved.InitVector();
            playlist.SongDictionary = saved;
            // The first folder is selected. With no current list and no selected song, stepping
            // starts from the top of that folder.
            playlist.SelectFolder = saved[0];
            playlist.CurrentPlayList = null;
            playlist.SelectSong = null;
            return playlist;
        }

        /// <summary>
        /// Builds a list with one folder, under the name that adds go to.
        /// </summary>
        static FolderModelList Saved(params SongInfo[] songs)
        {
            var saved = new FolderModelList();
            saved.Add("默认列表", songs.ToList());
            return saved;
        }

        static void Add(params SongInfo[] songs)
        {
            // The save at the end of the add throws here; Record.Exception swallows it so the
            // lists can be checked after.
            Record.Exception(() => Messenger.Send(null, "AddToPlayList", new AddToPlaylistMsg { songs = songs.ToList() }));
        }

        [Fact]
        public void SongsAreAddedOnceMovedToAnotherFolderAndDeleted()
        {
            var playlist = Loaded(Saved(), Task.CompletedTask);
            var song = new SongInfo { title = "a", songType = SongType.Search };

            // The same SongInfo is added twice but listed once. The entry kept is a copy: its
            // songType is PlayList, while the caller's object stays Search.
            Add(song, new SongInfo { title = "b" });
            Add(song);
            var list = playlist.SongDictionary.GetByName("默认列表").List;
            Assert.Equal(new[] { "a", "b" }, list.Select(x => x.title));
            Assert.Equal(SongType.PlayList, list[0].songType);
            Assert.Equal(SongType.Search, song.songType);

            // Moving to "road", which does not exist yet, creates that folder and takes the song
            // out of its old folder. The moved entry keeps the song's GUID.
            Record.Exception(() => playlist.MoveToFolder("road", list[0]));
            Assert.Equal(new[] { "b" }, list.Select(x => x.title));
            var moved = playlist.SongDictionary.GetByName("road").List.Single();
            Assert.Equal(song.GUID, moved.GUID);

            Record.Exception(() => playlist.DeleteFromPlayList(moved));
            Assert.Empty(playlist.SongDictionary.GetByName("road").List);
        }

        [Fact]
        public void NextAndPreviousStepThroughThePlayingFolder()
        {
            var first = new SongInfo { title = "1" };
            var second = new SongInfo { title = "2" };
            var playlist = Loaded(Saved(first, second), Task.CompletedTask);

            // With nothing selected, Next picks the first song and then the second. A third Next
            // stays on the second, so Next stops at the end instead of wrapping. Prev likewise
            // stops at the first song.
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.PlayList });
            Assert.Same(first, playlist.SelectSong);
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.PlayList });
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.PlayList });
            Assert.Same(second, playlist.SelectSong);
            Messenger.Send(this, "PlayPrevMsg", new PlayNextMsg { CurrentPlayType = SongType.PlayList });
            Assert.Same(first, playlist.SelectSong);
            Messenger.Send(this, "PlayPrevMsg", new PlayNextMsg { CurrentPlayType = SongType.PlayList });
            Assert.Same(first, playlist.SelectSong);
        }

        /// <summary>
        /// Runs what an async void method posts, and keeps what it throws.
        /// </summary>
        class Context : SynchronizationContext
        {
            /// <summary>
            /// Runs each posted callback at once on the thread that posts it, and swallows what it
            /// throws. The async add's continuation therefore runs inside SetResult, and its
            /// failing save does not escape.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                Record.Exception(() => d(state));
            }
        }

        [Fact]
        public void AnAddWaitsForTheSavedPlaylistSoItIsNotOverwritten()
        {
            // The loading task is left pending, so the add has to wait for it.
            var read = new TaskCompletionSource<bool>();
            var playlist = Loaded(Saved(), read.Task);
            var before = playlist.SongDictionary;
            var saved = Saved(new SongInfo { title = "saved" });
            var previous = SynchronizationContext.Current;
            // The add's continuation is posted to this context, so it runs during SetResult below.
            SynchronizationContext.SetSynchronizationContext(new Context());
            try
            {
                Add(new SongInfo { title = "new" });
                // While loading is pending, the add has not touched the list the model held
                // before.
                Assert.Empty(before.GetByName("默认列表").List);

                // The read of PlayList.xml ends.
                saved.InitVector();
                // SongDictionary is replaced before the task completes. The waiting add then puts
                // its song after the saved one, in the new list rather than the old one.
                playlist.SongDictionary = saved;
                read.SetResult(true);
            }
            finally
            {
                // The context is put back in finally so that a failing step does not leave it set
                // on the test thread.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            Assert.Equal(new[] { "saved", "new" }, saved.GetByName("默认列表").List.Select(x => x.title));
        }

        [Fact]
        public void NextPlaysOnInThePlayingFolderWhileAnotherIsViewed()
        {
            var first = new SongInfo { title = "1" };
            var second = new SongInfo { title = "2" };
            var saved = Saved(first, second);
            saved.Add("road", new List<SongInfo> { new SongInfo { title = "3" } });
            var playlist = Loaded(saved, Task.CompletedTask);
            // Play makes the first folder the playing one; after that, the second folder is shown.
            playlist.SelectSong = first;
            playlist.Play();
            playlist.SelectFolder = saved[1];

            SelectSongMsg played = null;
            // Records the "PlaySongMsg" that Next sends. Its CurrentList must be the list of the
            // playing folder, not of the folder on screen.
            Messenger.AddListener(this, "PlaySongMsg", (o, msg) => played = msg as SelectSongMsg);
            Messenger.Send(this, "PlayNextMsg", new PlayNextMsg { CurrentPlayType = SongType.PlayList, CurrentStatus = PlayStatus.Playing });
            Assert.Same(second, played.selectSong);
            Assert.Same(saved[0].List, played.CurrentList);
        }

        [Fact]
        public void APathChangeBeforeThePlaylistHasLoadedIsIgnored()
        {
            var playlist = Loaded(Saved(), Task.CompletedTask);
            // A null SongDictionary is the state before the playlist has loaded; the
            // "LocalPathChanged" handler must return without throwing.
            playlist.SongDictionary = null;
            Assert.Null(Record.Exception(() => Messenger.Send(this, "LocalPathChanged", new SongInfo { LocalPath = "a.mp3" })));
        }

        [Fact]
        public void AfterAFolderIsDeletedANewOneTakesAFreeNameAndItsSongCanBeMoved()
        {
            // The orphan's FolderName still names the folder about to be deleted.
            var orphan = new SongInfo { title = "gone", songType = SongType.PlayList, FolderName = "默认列表2" };
            var saved = Saved(new SongInfo { title = "kept" });
            saved.Add("默认列表2", new List<SongInfo> { orphan });
            saved.Add("默认列表3", new List<SongInfo>());
            var playlist = Loaded(saved, Task.CompletedTask);

            Record.Exception(() => playlist.DeleteFolder("默认列表2"));
            // The new folder takes the name 默认列表4, not the freed 默认列表2, and is added after the
            // existing folders.
            Record.Exception(() => playlist.AddFolder());
            Assert.Equal(new[] { "默认列表", "默认列表3", "默认列表4" }, playlist.SongDictionary.Select(x => x.Name));

            // The orphan is moved even though its FolderName names a deleted folder; it is
            // appended after "kept".
            Record.Exception(() => playlist.MoveToFolder("默认列表", orphan));
            Assert.Equal(new[] { "kept", "gone" }, playlist.SongDictionary.GetByName("默认列表").List.Select(x => x.title));
        }
    }
}
