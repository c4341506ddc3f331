// Stand-in for Unity's audio: AudioClip, AudioSource, AudioListener (UnityEngine) and AudioMixer
// (UnityEngine.Audio). There is no audio device: a source only keeps its play
// position, which advances in real time (Time.unscaledDeltaTime) times |pitch|, so isPlaying ends
// when a non-looping clip of nonzero length has played through. OnPlayStateChanged reports
// "play", "stop", "end" (clip played through) and "volume A -> B" (a fade: a
// run of volume changes in one direction over several frames on a source that was playing, once it settles) so a host can print them.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds; a blank clip (e.g. a Resources placeholder) lasts 1 s.</summary>
        public float length = 1f;

        /// <summary>Unity's way to make a clip in code; the length is lengthSamples / frequency.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;

        /// <summary>While true no AudioSource advances.</summary>
        public static bool pause;

        static AudioListener() { Engine.AfterReset += () => { volume = 1f; pause = false; }; }
    }

    public class AudioSource : Behaviour
    {
        public static event Action<AudioSource, string> OnPlayStateChanged;

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;

        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float delay;
        [NonSerialized] private float position;
        [NonSerialized] private float changeFrom = -1f;
        [NonSerialized] private int changeFrame, changeStart;
        [NonSerialized] private bool changeHeard;

        public float volume
        {
            get { return m_Volume; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Volume) return;
                // A change against the direction of the current run ends that run and starts another.
                if (changeFrom >= 0f && (v - m_Volume) * (m_Volume - changeFrom) < 0f) EndChange();
                if (changeFrom < 0f) { changeFrom = m_Volume; changeHeard = false; changeStart = Time.frameCount; }
                changeHeard |= playing;
                changeFrame = Time.frameCount;
                m_Volume = v;
            }
        }

        private void EndChange()
        {
            if (changeHeard && changeFrom != m_Volume && changeFrame > changeStart)
                Report("volume " + changeFrom.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " -> " + m_Volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            changeFrom = -1f;
        }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }

        /// <summary>True from Play (or PlayDelayed, during the delay too) until Stop or the end of a non-looping
        /// clip; false while paused.</summary>
        public bool isPlaying { get { return playing && !paused; } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            paused = false;
            position = 0f;
            this.delay = Mathf.Max(0f, delay);
            Report("play");
        }

        public void Stop()
        {
            if (!playing) return;
            playing = false;
            paused = false;
            position = 0f;
            Report("stop");
        }

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void Update()
        {
            // Settled once a whole frame has passed without a change (scripts may set it before or after this).
            if (changeFrom >= 0f && Time.frameCount > changeFrame + 1) EndChange();
            if (!playing || paused || AudioListener.pause || !enabled) return;
            float dt = Time.unscaledDeltaTime;
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            if (clip == null) { Stop(); return; }
            position += dt * Mathf.Abs(m_Pitch);
            if (clip.length <= 0f || position < clip.length) return;
            if (loop) { position %= clip.length; return; }
            playing = false;
            position = 0f;
            Report("end");
        }

        private void Report(string what)
        {
            if (OnPlayStateChanged != null) OnPlayStateChanged(this, what);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] private Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter (dB for volumes); a host may call it to expose one.</summary>
        public bool SetFloat(string name, float value)
        {
            exposed[name] = value;
            return true;
        }

        /// <summary>False (value 0) for a parameter never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return exposed.TryGetValue(name, out value);
        }
    }
}
