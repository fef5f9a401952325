/*
 * Fetches a lyric with ProtocolLyric and a cover with ProtocolQueryPicture from the test server,
 * and parses a lyric given inline. The replies arrive on another thread, so each fetch sets a
 * value from its callback and the test polls with ServerFixture.WaitFor until that value appears.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Protocol;

namespace ZalteTec.Tests
{
    [Collection("server")]
    public class LyricAndCoverTests
    {
        /// <summary>
        /// One song model serves both the lyric request and the cover request.
        /// </summary>
        static SongInfo MorningLight()
        {
            return new SongInfo { gl = "1001", gt = "3", title = "Morning Light", singer = "Anna Vale", album = "First Steps" };
        }

        [Fact]
        public void ALyricIsFetchedAndParsedIntoTimedLines()
        {
            // As MainViewModel.GetWebLyric asks for it and reads it.
            var protocol = new ProtocolLyric();
            List<LyricLine> lines = null;
            string text = null;
            // The handler turns the raw reply text into timed lines and the whole lyric text; when
            // lines stops being null, the reply has been handled.
            protocol.DataHanlder = x => lines = protocol.ParseLyric(x.Data.ToString(), out text);
            var song = MorningLight();
            protocol.GetLyric(false, song.title, song);
            ServerFixture.WaitFor(() => lines != null);

            Assert.Equal(new long[] { 1000, 5500, 10000 }, lines.Select(x => x.BeginTime));
            Assert.Equal("Coffee and the radio", lines[1].SongWord);
            Assert.StartsWith("[ti:Morning Light]", text);
        }

        [Fact]
        public void TheOffsetMovesEveryLineEarlierAndLinesAreSortedByTime()
        {
            // The offset of 500 ms is taken from every tag, whatever line it stands on: 5.00 s
            // gives 4500 and 1.00 s gives 500. The double tag on b gives two lines, at 2500 and
            // 500. Sorted, that is 500, 500, 2500, 4500, with c last.
            string lrc = "[00:05.00]c\n[offset:500]\n[00:01.00]a\n[00:03.00][00:01.00]b";
            // ParseLyric reads the lyric as Base64 from the txt element under root/body/item.
            string reply = "<root><body><item><txt>" + Base64Helper.Base64Encode(lrc) + "</txt></item></body></root>";
            string text;

            var lines = new ProtocolLyric().ParseLyric(reply, out text);

            Assert.Equal(new long[] { 500, 500, 2500, 4500 }, lines.Select(x => x.BeginTime));
            Assert.Equal("c", lines[3].SongWord);
        }

        [Fact]
        public void TheCoverOfASongIsFetched()
        {
            var song = MorningLight();
            new ProtocolQueryPicture().Query(song);
            // Query writes the cover address into the song's imgUrl, so the wait ends when that
            // field is set.
            ServerFixture.WaitFor(() => song.imgUrl != null);
            Assert.Equal("http://media.example/cover/1001.jpg", song.imgUrl);
        }
    }
}
