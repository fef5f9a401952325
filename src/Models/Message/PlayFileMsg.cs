/*
 * Pairs a SongInfo with an IStorageItem, both public fields set by the constructor.
 */
using Windows.Storage;

namespace ZalteTec.Models.Message
{
    class PlayFileMsg
    {
        public SongInfo Song;
        public IStorageItem File;

        public PlayFileMsg(SongInfo song, IStorageItem file)
        {
            Song = song;
            File = file;
        }
    }
}
