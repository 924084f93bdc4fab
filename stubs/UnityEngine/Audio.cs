// Part of the stand-in for the Unity engine: audio (state only; there is no sound device).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { } // for the host (Unity makes clips from assets)
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool isPlaying => false;

        // Stand-in read-out: how many times Play() was called.
        public int playCount { get; private set; }

        public void Play() { playCount++; }

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            clip = ((AudioSource)source).clip;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
