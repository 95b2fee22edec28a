// Stand-in for UnityEngine.AudioSource and AudioClip: plays nothing but keeps its settings and
// whether it is playing (from Play until Stop), and counts its one-shots for the host to show.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        private bool m_playing;

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            oneShotCount++;
        }

        // Not a Unity member: the host reads it to show which sounds were heard.
        public int oneShotCount { get; private set; }
    }
}
