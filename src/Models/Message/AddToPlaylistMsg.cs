/*
 * Carries songs for the playlist plus an IsPlay flag, both set after construction.
 */
using ZalteTec.Models.Enum;
using System.Collections.Generic;

namespace ZalteTec.Models.Message
{
    class AddToPlaylistMsg
    {
        internal bool IsPlay;
        internal List<SongInfo> songs;

        public AddToPlaylistMsg()
        {
            
        }
    }
}
