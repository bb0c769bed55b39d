// Stand-in for Unity's audio (UnityEngine): AudioClip, AudioSource, AudioListener, AudioSettings,
// AudioSpeakerMode. Nothing is heard: a source only keeps track of how far its clip has played, on
// the unscaled clock less the time the listener was paused. Written from the game's callers; not Unity.
namespace UnityEngine
{
    public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public static class AudioSettings
    {
        static AudioSettings() => Host.Resets += () => speakerMode = AudioSpeakerMode.Stereo;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Host side: a clip of the given name lasting the given seconds.</summary>
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(name, (float)lengthSamples / frequency);
    }

    public sealed class AudioListener : Behaviour
    {
        static bool paused;
        static float pausedAt, pausedTotal;
        static AudioListener() => Host.Resets += () => { volume = 1; paused = false; pausedAt = pausedTotal = 0; };

        public static float volume { get; set; } = 1;
        public static bool pause
        {
            get => paused;
            set
            {
                if (paused == value) return;
                paused = value;
                if (paused) pausedAt = Time.unscaledTime; else pausedTotal += Time.unscaledTime - pausedAt;
            }
        }
        // Unscaled time that stands still while the listener is paused.
        internal static float clock => (paused ? pausedAt : Time.unscaledTime) - pausedTotal;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float played, mark, duration; // clip seconds played up to clock time mark
        float _volume = 1, _pitch = 1;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch
        {
            get => _pitch;
            set { float now = AudioListener.clock; if (now > mark) { played = Position(now); mark = now; } _pitch = value; }
        }

        float Position(float now) => played + Mathf.Max(0, now - mark) * Mathf.Abs(_pitch);

        public bool isPlaying => playing && isActiveAndEnabled && !AudioListener.pause && (loop || Position(AudioListener.clock) < duration);

        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay)
        {
            playing = false;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            playing = true;
            played = 0;
            mark = AudioListener.clock + delay;
            duration = clip.length;
        }
        public void Stop() => playing = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip;
            s.volume = volume;
            s.Play();
            Object.Destroy(go, clip.length);
        }
    }
}
