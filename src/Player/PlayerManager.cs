/*
 * Keeps one shared music player and one shared MV player, each created on its first request.
 * Creation happens under one shared lock, so concurrent first calls get the same instance. The
 * stop helpers act only on a player that already exists and never create one. PlayerStateEventArgs
 * carries the text, playing flag and event that PlayerBase raises on state changes.
 */
using System;

namespace ZalteTec.Player
{
    public class PlayerStateEventArgs : EventArgs
    {
        public String stateText { get; set; }

        public bool Playing { get; set; }

        public PlayEvent PlayStatus { get; set; }
    }

    public class PlayerManager
    {
        /// <summary>
        /// One lock guards both lazy fields.
        /// </summary>
        private static readonly Object locker = new Object();
        private static PlayerBase MusicInstance = null;
        private static PlayerBase MvInstance = null;

        public static PlayerBase GetMusicPlayer()
        {
            lock (locker)
            {
                if (MusicInstance == null)
                {
                    // The music player is a StreamPlayer, returned through the PlayerBase
                    // interface.
                    MusicInstance = new StreamPlayer();
                }
                
                return MusicInstance;   
            }
        }

        public static PlayerBase GetMvPlayer()
        {
            lock (locker)
            {
                if (MvInstance == null)
                {
                    MvInstance = new ZalteTec.Player.MvPlayer();

                }

                return MvInstance;
            }
        }

        public static void StopMusic()
        {
            // If the music player was never requested there is nothing to stop.
            if (MusicInstance == null)
            {
                return;
            }
            MusicInstance.Stop();
        }

        public static void StopMV()
        {
            if (MvInstance == null)
            {
                return;
            }
            MvInstance.Stop();
        }
    }
}
