// Stand-in for Unity's audio, animation and particle types (AudioClip/AudioSource, Animator, ParticleSystem, AnimationCurve, Gradient): state only, nothing is heard or shown.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        /// <summary>Seconds: samples / frequency.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>
        /// The channels and stream arguments are not kept, so the clip has no channel count, unlike
        /// a clip created by Unity.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays in real time (Time.unscaledTime): isPlaying stays true for the clip's length (divided by |pitch|) unless looping.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] float _volume = 1f;
        [SerializeField] float _pitch = 1f;
        [SerializeField] bool _loop;
        [SerializeField] bool _mute;
        [NonSerialized] bool _playing;
        [NonSerialized] float _startTime;
        [NonSerialized] float _oneShotsEnd;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get => _pitch; set => _pitch = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool mute { get => _mute; set => _mute = value; }

        float Rate => Math.Abs(_pitch);
        float Elapsed => (Time.unscaledTime - _startTime) * Rate;

        bool ClipPlaying => _playing && _clip != null && (_loop || Elapsed < _clip.length);

        public bool isPlaying => isActiveAndEnabled && (ClipPlaying || Time.unscaledTime < _oneShotsEnd);

        /// <summary>Starts the clip from the beginning; a disabled source or no clip plays nothing.</summary>
        public void Play()
        {
            _playing = isActiveAndEnabled && _clip != null;
            _startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _oneShotsEnd = 0f;
        }

        /// <summary>Plays the clip over whatever is playing, without changing <see cref="clip"/>.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // The volumeScale argument is ignored in this stub, while Unity scales the one-shot's
            // volume by it.
            if (clip == null || !isActiveAndEnabled || Rate <= 0f)
                return;
            _oneShotsEnd = Math.Max(_oneShotsEnd, Time.unscaledTime + clip.length / Rate);
        }
    }

    /// <summary>No controller runs: nothing reads the parameters and triggers set.</summary>
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }

        public void SetBool(string name, bool value) { }
    }

    /// <summary>Nothing is shown: the modules hold what the scripts set.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float _duration = 5f;
        [SerializeField] MinMaxCurve _startLifetime = 5f;
        [SerializeField] MinMaxGradient _colorOverLifetime = Color.white;

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        /// <summary>
        /// Empty body: unlike Unity, where Play starts emission and the system reports that it is
        /// playing, no state changes here.
        /// </summary>
        public void Play() { }

        /// <summary>
        /// Empty body: unlike Unity, where Stop halts emission, no state changes here.
        /// </summary>
        public void Stop() { }

        /// <summary>Writes through to its particle system, as Unity's module structs do.</summary>
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            /// <summary>
            /// The duration can be set at any time in this stub, while Unity reports an error when
            /// it is set on a system that is still playing.
            /// </summary>
            public float duration { get => _system._duration; set => _system._duration = value; }
            public MinMaxCurve startLifetime { get => _system._startLifetime; set => _system._startLifetime = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem _system;
            internal ColorOverLifetimeModule(ParticleSystem system) { _system = system; }

            public MinMaxGradient color { get => _system._colorOverLifetime; set => _system._colorOverLifetime = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only the constant form is held, and nothing reads it back, while Unity's MinMaxCurve
            /// also has a mode, minimum and maximum constants and curves.
            /// </summary>
            [SerializeField] float _constant;

            public MinMaxCurve(float constant) { _constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color _color;
            [SerializeField] Gradient _gradient;

            public MinMaxGradient(Color color) { _color = color; _gradient = null; }
            public MinMaxGradient(Gradient gradient) { _color = Color.white; _gradient = gradient; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Cubic Hermite between keys using their tangents (straight lines for Linear), clamped outside the keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] _keys;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])(_keys ?? new Keyframe[0]).Clone();
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            var k = _keys ?? new Keyframe[0];
            if (k.Length == 0)
                return 0f;
            if (time <= k[0].time)
                return k[0].value;
            if (time >= k[k.Length - 1].time)
                return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time)
                i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f)
                return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
                return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour and alpha each interpolated linearly between their keys, clamped outside them; white and opaque by default.</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            var c = Interpolate(_colorKeys.Length, i => _colorKeys[i].time, time, out int i0, out int i1, out float t);
            Color a = c ? _colorKeys[i0].color : Color.white, b = c ? _colorKeys[i1].color : Color.white;
            var hasAlpha = Interpolate(_alphaKeys.Length, i => _alphaKeys[i].time, time, out int j0, out int j1, out float u);
            float alpha = hasAlpha ? _alphaKeys[j0].alpha + (_alphaKeys[j1].alpha - _alphaKeys[j0].alpha) * u : 1f;
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, alpha);
        }

        /// <summary>The two keys around time and the fraction between them; false when there are no keys.</summary>
        static bool Interpolate(int count, Func<int, float> timeOf, float time, out int i0, out int i1, out float t)
        {
            i0 = i1 = 0;
            t = 0f;
            if (count == 0)
                return false;
            if (time <= timeOf(0))
                return true;
            i0 = i1 = count - 1;
            if (time >= timeOf(count - 1))
                return true;
            i1 = 1;
            while (timeOf(i1) < time)
                i1++;
            i0 = i1 - 1;
            float span = timeOf(i1) - timeOf(i0);
            t = span > 0f ? (time - timeOf(i0)) / span : 1f;
            return true;
        }
    }
}
