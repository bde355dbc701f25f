// Stand-in for UnityEngine.AnimationClip, Animation (legacy) and AnimationState: clips are names with
// a length (no curves are applied); states play, wrap and stop with Time through the frame loop.
// A prefab gives a clip inline, e.g. "clip": {"m_Name": "idle", "m_Length": 1.5, "m_WrapMode": "Loop"}.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        internal float m_Length = 1f;
        internal float m_FrameRate = 30f;
        internal WrapMode m_WrapMode;

        public AnimationClip() { }

        public float length { get { return m_Length; } }
        public float frameRate { get { return m_FrameRate; } set { m_FrameRate = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        // Poses the object at the time: there are no curves here, so nothing moves.
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        internal Animation m_Animation;
        internal bool m_Enabled;

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_Animation = animation;
            this.clip = clip;
            this.name = name;
            speed = 1f;
            weight = 1f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The wrap mode in force: the state's, else the clip's, else the component's.
        internal WrapMode EffectiveWrap
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
                return m_Animation.wrapMode;
            }
        }

        // Advances the time; a Once/Clamp state stops and rewinds at its end.
        internal void Advance(float dt)
        {
            time += dt * speed;
            float len = length;
            switch (EffectiveWrap)
            {
                case WrapMode.Loop:
                case WrapMode.PingPong:
                case WrapMode.ClampForever:
                    break;
                default:
                    if ((speed >= 0f && time >= len) || (speed < 0f && time <= 0f))
                    {
                        m_Enabled = false;
                        time = 0f;
                    }
                    break;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_Clip;
        AnimationClip[] m_Animations = new AnimationClip[0];
        bool m_PlayAutomatically = true;
        WrapMode m_WrapMode;
        Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        void OnEnable()
        {
            if (m_PlayAutomatically && m_Clip != null) Play();
        }

        void Update()
        {
            foreach (AnimationState s in States().Values)
            {
                if (s.m_Enabled) s.Advance(Time.deltaTime);
            }
        }

        // The states of the component's clips (made on first use; Instantiate gives a clone its own).
        Dictionary<string, AnimationState> States()
        {
            if (m_States.Count == 0)
            {
                foreach (AnimationClip c in m_Animations)
                {
                    if (c != null && !m_States.ContainsKey(c.name)) m_States[c.name] = new AnimationState(this, c, c.name);
                }
            }
            if (m_Clip != null && !m_States.ContainsKey(m_Clip.name)) m_States[m_Clip.name] = new AnimationState(this, m_Clip, m_Clip.name);
            return m_States;
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                return States().TryGetValue(name, out s) ? s : null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States().Values)
                {
                    if (s.m_Enabled) return true;
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.m_Enabled;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            States()[newName] = new AnimationState(this, clip, newName);
        }

        public bool Play() { return m_Clip != null && Play(m_Clip.name, PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return m_Clip != null && Play(m_Clip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        // Starts the state from the beginning unless it is already playing; the others stop.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States().Values)
            {
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) Stop(s);
            }
            if (!target.m_Enabled) target.time = 0f;
            target.m_Enabled = true;
            target.weight = 1f;
            return true;
        }

        // No blending here: a cross-fade switches at once.
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        static void Stop(AnimationState s)
        {
            s.m_Enabled = false;
            s.time = 0f;
        }

        public void Stop()
        {
            foreach (AnimationState s in States().Values) Stop(s);
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) Stop(s);
        }

        // Applies the current states to the object: no curves here, so nothing moves.
        public void Sample() { }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(States().Values).GetEnumerator(); }
    }
}
