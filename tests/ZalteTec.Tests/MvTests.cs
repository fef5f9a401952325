/*
 * Walks the MV requests in the order the app makes them: the types, then a paged list of one type,
 * then the info of one MV. ProtocolMV fetches the raw reply text, and MvType.LoadType and
 * MvModel.LoadMvList parse it into models.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Protocol;

namespace ZalteTec.Tests
{
    /// <summary>
    /// The MV calls of MvViewModel, through ProtocolMV and the models it loads them with
    /// (MvViewModel itself makes the MediaElement player, which needs Windows).
    /// </summary>
    [Collection("server")]
    public class MvTests
    {
        /// <summary>
        /// Sends one request through a new ProtocolMV and blocks until its DataHanlder gets the
        /// reply text. Each call has its own protocol and its own reply variable.
        /// </summary>
        static string Fetch(System.Action<ProtocolMV> call)
        {
            string reply = null;
            var protocol = new ProtocolMV();
            protocol.DataHanlder = x => reply = x.Data.ToString();
            call(protocol);
            ServerFixture.WaitFor(() => reply != null);
            return reply;
        }

        [Fact]
        public void TheMvTypesThenAPagedListOfOneTypeThenTheInfoOfAnMv()
        {
            List<MvType> types = MvType.LoadType(Fetch(x => x.GetMvTypes()));
            Assert.Equal(new[] { MvTypeAccording.Area, MvTypeAccording.Genre, MvTypeAccording.Year }, types.Select(x => x.TypeAccording).Distinct());
            // Single throws unless exactly one genre type has c_value "11"; that type is the one
            // the list requests page through.
            MvType pop = types.Single(x => x.TypeAccording == MvTypeAccording.Genre && x.c_value == "11");

            int total;
            // Pages 0 and 1, of size 2 each. total counts the MVs across all pages (4), each page
            // holds 2, and no c_vid is on both pages.
            var first = MvModel.LoadMvList(Fetch(x => x.GetByType(pop, 0, 2)), out total);
            var second = MvModel.LoadMvList(Fetch(x => x.GetByType(pop, 1, 2)), out total);
            Assert.Equal(4, total);
            Assert.Equal(2, first.Count);
            Assert.Equal(2, second.Count);
            Assert.Empty(first.Select(x => x.c_vid).Intersect(second.Select(x => x.c_vid)));

            // Only c_vid is set on the model handed to GetMv.
            string info = Fetch(x => x.GetMv(new MvModel { c_vid = "v003" }));
            Assert.Contains("<dur>241</dur>", info);
        }
    }
}
