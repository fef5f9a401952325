/*
 * Carries the current song type and play status, set after construction.
 */
using ZalteTec.Models.Enum;

namespace ZalteTec.Models.Message
{
    class PlayNextMsg
    {
        internal SongType CurrentPlayType;
        internal PlayStatus CurrentStatus;
        public PlayNextMsg()
        {
        }
    }
}
