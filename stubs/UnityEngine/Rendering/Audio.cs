// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: nothing is heard; a source keeps its settings and knows whether it plays.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() { Engine.Resetting += () => { volume = 1f; pause = false; }; }
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // Playback runs on unscaled time: a clip that does not loop stops after its length (divided by pitch); with no clip or a zero-length clip it plays until stopped.
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startTime, pausedAt, vol = 1f;

        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        float Elapsed => ((paused ? pausedAt : Time.unscaledTime) - startTime) * Mathf.Abs(pitch);
        bool Finished => !loop && clip != null && clip.length > 0f && Elapsed >= clip.length;

        public bool isPlaying => playing && !paused && !AudioListener.pause && !Finished;
        public float time
        {
            get { if (!playing || clip == null || clip.length <= 0f) return 0f; float e = Elapsed; return loop ? e % clip.length : Mathf.Min(e, clip.length); }
            set { float now = paused ? pausedAt : Time.unscaledTime; startTime = now - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f); }
        }

        public void Play() { playing = true; paused = false; startTime = Time.unscaledTime; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }
}
