// Stand-in for Dark Tonic's MasterAudio (the audio device is not available here): keeps the sounds played and the mute state, quietly.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static readonly List<string> SoundsPlayed = new List<string>();
        private static readonly HashSet<string> mutedBuses = new HashSet<string>();

        public static bool PlaylistsMuted { get; private set; }

        /// <summary>
        /// Only records the name and ignores pVolume, whereas MasterAudio plays the named sound at
        /// that volume.
        /// </summary>
        public static void PlaySound(string pSoundName, float pVolume = 1f)
        {
            SoundsPlayed.Add(pSoundName);
        }

        public static void MutePlaylist()
        {
            PlaylistsMuted = true;
        }

        public static void UnmutePlaylist()
        {
            PlaylistsMuted = false;
        }

        public static void MuteBus(string pBusName)
        {
            mutedBuses.Add(pBusName);
        }

        public static void UnmuteBus(string pBusName, bool pCheckMutedStatus = true)
        {
            mutedBuses.Remove(pBusName);
        }

        public static bool IsBusMuted(string pBusName)
        {
            return mutedBuses.Contains(pBusName);
        }
    }
}
