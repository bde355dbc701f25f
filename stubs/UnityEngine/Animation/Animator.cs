// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and AnimatorStateInfo: the current
// state (by name) and its time advance with Time through the frame loop; a state's length and loop
// come from the controller's clip of the same name (else 1 s, not looping); parameters are stored.
// A prefab gives a controller inline: "runtimeAnimatorController": {"m_AnimationClips": [{"m_Name": "open", "m_Length": 0.5}]}.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_AnimationClips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return (AnimationClip[])m_AnimationClips.Clone(); } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Time;
        internal float m_Length;
        internal bool m_Loop;

        public bool IsName(string name) { return name == m_Name || Animator.StringToHash(name) == fullPathHash; }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_Name); } }
        public float normalizedTime { get { return m_Length > 0f ? m_Time / m_Length : 0f; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return m_Loop; } }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;
        string m_State = "";
        float m_Time;
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        void Update() { Update(Time.deltaTime); }

        // Advances the current state by dt (the frame loop calls this while the component is on).
        public void Update(float deltaTime)
        {
            m_Time += deltaTime * m_Speed;
        }

        // Hash of a state or parameter name (FNV-1a; Unity's values differ, only equality matters).
        public static int StringToHash(string name)
        {
            uint h = 2166136261u;
            foreach (char c in name ?? "") h = (h ^ c) * 16777619u;
            return (int)h;
        }

        AnimationClip Clip(string state)
        {
            if (m_Controller == null) return null;
            foreach (AnimationClip c in m_Controller.m_AnimationClips)
            {
                if (c != null && c.name == state) return c;
            }
            return null;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        // Switches to the state; normalizedTime -inf keeps the time if it is already the state.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            bool same = stateName == m_State;
            m_State = stateName ?? "";
            if (!float.IsNegativeInfinity(normalizedTime)) m_Time = normalizedTime * CurrentLength;
            else if (!same) m_Time = 0f;
        }

        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, float.NegativeInfinity); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

        float CurrentLength
        {
            get
            {
                AnimationClip c = Clip(m_State);
                return c != null ? c.length : 1f;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip c = Clip(m_State);
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = m_State;
            info.m_Length = c != null ? c.length : 1f;
            info.m_Loop = c != null && c.wrapMode == WrapMode.Loop;
            info.m_Time = info.m_Loop || m_Time < info.m_Length ? m_Time : info.m_Length;
            return info;
        }

        // Back to the default state with parameters cleared.
        public void Rebind()
        {
            m_State = "";
            m_Time = 0f;
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
        }

        public void SetTrigger(string name) { m_Bools[name] = true; }
        public void ResetTrigger(string name) { m_Bools[name] = false; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }
    }
}
