// Stand-in for Unity's audio, particles, lights and renderers: they keep the state the scripts set
// and read (what plays and for how long), with no sound or picture.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A silent clip.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        float _until = -1;

        public bool isPlaying => Time.time < _until;
        public void Play() => _until = Time.time + clip.length;
        public void PlayOneShot(AudioClip clip, float volumeScale) => _until = System.Math.Max(_until, Time.time + clip.length);
        public void Stop() => _until = -1;
    }

    public class AudioListener : Component
    {
        public static float volume = 1;
    }

    public class ParticleSystem : Component
    {
        float _duration = 5, _until = -1;
        Color _startColor = Color.white;

        public bool isPlaying => Time.time < _until;
        public bool isEmitting => isPlaying;
        public MainModule main => new MainModule(this);

        public void Play() => _until = Time.time + _duration;
        public void Stop() => _until = -1;
        // No particles are simulated, so there are none to clear.
        public void Clear() { }

        // Writes through to its system, as Unity's modules do.
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) => _system = system;

            public float duration { get => _system._duration; set => _system._duration = value; }
            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value.color; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public class Light : Component
    {
        public float intensity = 1;
    }

    public class MeshRenderer : Component { }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }
}
