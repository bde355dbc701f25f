// Stand-in for UnityEngine.AudioClip, AudioSource, AudioListener and Microphone: clips hold real
// samples; a source "plays" by its clock (isPlaying until the clip's length has passed, unless it
// loops) through the frame loop; nothing is heard. The microphone records a quiet 440 Hz test tone
// (amplitude 0.05) in real time (Time.realtimeSinceStartup) into a looping or one-shot clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loading = 1,
        Loaded = 2,
        Failed = 3
    }

    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];      // interleaved channels
        int m_Channels = 1;
        int m_Frequency = 44100;
        AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;
        internal Action m_BeforeRead;       // the microphone catches up before a read

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples <= 0) throw new ArgumentException("Length, channels and frequency must be positive");
            AudioClip c = new AudioClip();
            c.m_Name = name;
            c.m_Channels = channels;
            c.m_Frequency = frequency;
            c.m_Data = new float[lengthSamples * channels];
            return c;
        }

        [Obsolete("The _3D argument of AudioClip is deprecated. Use the spatialBlend property of AudioSource instead to morph between 2D and 3D playback.")]
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }

        internal override Object CloneAsset()
        {
            AudioClip c = (AudioClip)base.CloneAsset();
            c.m_Data = (float[])m_Data.Clone();
            c.m_BeforeRead = null;
            return c;
        }

        public int samples { get { return m_Data.Length / m_Channels; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return (float)samples / m_Frequency; } }
        public AudioDataLoadState loadState { get { return m_LoadState; } }

        public bool LoadAudioData()
        {
            m_LoadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_LoadState = AudioDataLoadState.Unloaded;
            return true;
        }

        // Reads data.Length values from sample offsetSamples on, wrapping at the end of the clip.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_BeforeRead != null) m_BeforeRead();
            if (m_Data.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(start + i) % m_Data.Length];
            return true;
        }

        // Writes data from sample offsetSamples on, wrapping at the end of the clip.
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        float m_Pitch = 1f;
        bool m_Loop;
        bool m_Mute;
        bool m_PlayOnAwake = true;
        float m_SpatialBlend;
        AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
        float m_MinDistance = 1f;
        float m_MaxDistance = 500f;
        int m_Priority = 128;
        float m_DopplerLevel = 1f;
        bool m_Playing;
        bool m_Paused;
        float m_Time;
        float m_Delay;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public AudioRolloffMode rolloffMode { get { return m_RolloffMode; } set { m_RolloffMode = value; } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public int priority { get { return m_Priority; } set { m_Priority = value; } }
        public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }
        public bool ignoreListenerPause { get; set; }

        // Playing and not paused (a delayed start counts as playing).
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Max(0f, value); }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        void OnDisable() { Stop(); }

        void Update()
        {
            if (!m_Playing || m_Paused || (AudioListener.pause && !ignoreListenerPause)) return;
            float dt = Time.unscaledDeltaTime;
            if (m_Delay > 0f)
            {
                m_Delay -= dt;
                if (m_Delay > 0f) return;
                dt = -m_Delay;
                m_Delay = 0f;
            }
            if (m_Clip == null)
            {
                Stop();
                return;
            }
            m_Time += dt * Mathf.Abs(m_Pitch);
            float len = m_Clip.length;
            if (m_Time < len) return;
            if (m_Loop && len > 0f) m_Time %= len;
            else Stop();
        }

        public void Play()
        {
            if (m_Clip == null) return;
            m_Playing = true;
            m_Paused = false;
            m_Time = 0f;
            m_Delay = 0f;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            m_Delay = delay;
        }

        // A fire-and-forget sound: nothing here keeps track of it.
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_Delay = 0f;
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        public void UnPause() { m_Paused = false; }
    }

    public sealed class Microphone
    {
        const string Device = "Built-in Microphone";
        static AudioClip s_Clip;
        static bool s_Loop;
        static float s_Start;
        static int s_Written;           // samples written since the start (not wrapped)

        /// <summary>
        /// Always this one name here, whatever the hardware, whereas Unity lists the recording
        /// devices actually present, which can be none.
        /// </summary>
        public static string[] devices { get { return new string[] { Device }; } }

        // A clip of lengthSec seconds that fills with the test tone as real time passes.
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (deviceName != null && deviceName != "" && deviceName != Device) return null;
            End(deviceName);
            s_Clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false);
            s_Loop = loop;
            s_Start = Time.realtimeSinceStartup;
            s_Written = 0;
            AudioClip clip = s_Clip;
            clip.m_BeforeRead = () =>
            {
                if (ReferenceEquals(clip, s_Clip)) CatchUp();
            };
            return s_Clip;
        }

        static void CatchUp()
        {
            if (s_Clip == null) return;
            int freq = s_Clip.frequency, total = s_Clip.samples;
            int target = Mathf.RoundToInt((Time.realtimeSinceStartup - s_Start) * freq);
            if (!s_Loop) target = Math.Min(target, total);
            if (target <= s_Written) return;
            int from = Math.Max(s_Written, target - total);
            float[] tone = new float[target - from];
            for (int i = 0; i < tone.Length; i++) tone[i] = 0.05f * Mathf.Sin(2f * Mathf.PI * 440f * (from + i) / freq);
            s_Clip.SetData(tone, from % total);
            s_Written = target;
            if (!s_Loop && s_Written >= total) Finish();
        }

        static void Finish()
        {
            if (s_Clip != null) s_Clip.m_BeforeRead = null;
            s_Clip = null;
        }

        public static bool IsRecording(string deviceName)
        {
            CatchUp();
            return s_Clip != null;
        }

        // The write position in the clip's samples (0 when not recording).
        public static int GetPosition(string deviceName)
        {
            CatchUp();
            return s_Clip != null ? s_Written % s_Clip.samples : 0;
        }

        public static void End(string deviceName)
        {
            CatchUp();
            Finish();
        }

        internal static void Reset()
        {
            Finish();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
        }
    }
}
