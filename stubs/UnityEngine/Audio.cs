// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip, plain holders that play no sound.
namespace UnityEngine
{
    public enum AudioDataLoadState { Loaded = 2 }

    public sealed class AudioClip : Object
    {
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }

    /// <summary>Playing sets isPlaying until Stop (nothing is heard, so nothing ends by itself).</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}
