// Stand-in for the engine's AudioSource: nothing is heard; it records what plays.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>The clip last started by Play or PlayOneShot.</summary>
        public AudioClip lastPlayed { get; private set; }

        public void Play ()
        {
            isPlaying = clip != null;
            lastPlayed = clip;
        }

        public void Stop ()
        {
            isPlaying = false;
        }

        public void PlayOneShot (AudioClip oneShot)
        {
            lastPlayed = oneShot;
        }
    }
}
