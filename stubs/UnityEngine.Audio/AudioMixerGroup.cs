// Stand-in for UnityEngine.Audio: the namespace the game imports; an empty AudioMixerGroup (no
// mixing).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
