// Stand-in for the project's FxCurveAnimation, its copy of the FX Maker asset's curve animation
// component. Over m_fDurationTime seconds it moves its own transform: each curve adds
// m_ToValue * m_AniCurve(t) * m_fValueScale (t from 0 to 1, only on the axes m_bApplyOption marks)
// to the local position, euler angles or scale the transform had when the animation (re)started.
// At the end it destroys its object when m_bAutoDestruct is set.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update moves the transform only until the end: m_fElapsed counts up while the animation is not
/// paused, and Apply sets the transform again each frame from the values ResetAnimation saved, so
/// the curves never pile up. Curves of the same kind add together. A duration of zero or less ends
/// the animation on the first Update. Start saves the base values only if ResetAnimation has not
/// already been called.
/// </summary>
public class FxCurveAnimation : MonoBehaviour
{
    [Serializable]
    public class NcInfoCurve
    {
        public enum APPLY_TYPE
        {
            POSITION,
            ROTATION,
            SCALE,
        }

        public string m_CurveName = "";
        public AnimationCurve m_AniCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public APPLY_TYPE m_ApplyType = APPLY_TYPE.POSITION;
        public bool[] m_bApplyOption = new bool[] { false, true, false };
        public Vector3 m_ToValue = Vector3.zero;
        public float m_fValueScale = 1f;
    }

    public List<NcInfoCurve> m_CurveInfoList = new List<NcInfoCurve>();
    public float m_fDurationTime = 0.6f;
    public bool m_bAutoDestruct = true;

    float m_fElapsed;
    bool m_bPaused;
    bool m_bEnded;
    bool m_bStarted;
    Vector3 m_kBasePosition;
    Vector3 m_kBaseEuler;
    Vector3 m_kBaseScale;

    void Start()
    {
        if (!m_bStarted)
        {
            ResetAnimation();
        }
    }

    void Update()
    {
        if (m_bPaused || m_bEnded)
        {
            return;
        }
        m_fElapsed += Time.deltaTime;
        float t = m_fDurationTime > 0f ? Mathf.Clamp01(m_fElapsed / m_fDurationTime) : 1f;
        Apply(t);
        if (t >= 1f)
        {
            m_bEnded = true;
            if (m_bAutoDestruct)
            {
                Destroy(gameObject);
            }
        }
    }

    public void ResetAnimation()
    {
        m_bStarted = true;
        m_kBasePosition = transform.localPosition;
        m_kBaseEuler = transform.localEulerAngles;
        m_kBaseScale = transform.localScale;
        m_fElapsed = 0f;
        m_bEnded = false;
        m_bPaused = false;
        Apply(0f);
    }

    public bool IsEndAnimation()
    {
        return m_bEnded;
    }

    public void PauseAnimation()
    {
        m_bPaused = true;
    }

    public void ResumeAnimation()
    {
        m_bPaused = false;
    }

    public NcInfoCurve GetCurveInfo(string curveName)
    {
        return m_CurveInfoList.Find(c => c.m_CurveName == curveName);
    }

    static bool Axis(NcInfoCurve curve, int axis)
    {
        return curve.m_bApplyOption != null && axis < curve.m_bApplyOption.Length && curve.m_bApplyOption[axis];
    }

    void Apply(float t)
    {
        Vector3 position = m_kBasePosition;
        Vector3 euler = m_kBaseEuler;
        Vector3 scale = m_kBaseScale;
        foreach (NcInfoCurve curve in m_CurveInfoList)
        {
            float value = curve.m_AniCurve.Evaluate(t) * curve.m_fValueScale;
            Vector3 delta = new Vector3(Axis(curve, 0) ? curve.m_ToValue.x * value : 0f, Axis(curve, 1) ? curve.m_ToValue.y * value : 0f, Axis(curve, 2) ? curve.m_ToValue.z * value : 0f);
            switch (curve.m_ApplyType)
            {
                case NcInfoCurve.APPLY_TYPE.POSITION:
                    position += delta;
                    break;
                case NcInfoCurve.APPLY_TYPE.ROTATION:
                    euler += delta;
                    break;
                case NcInfoCurve.APPLY_TYPE.SCALE:
                    scale += delta;
                    break;
            }
        }
        transform.localPosition = position;
        transform.localEulerAngles = euler;
        transform.localScale = scale;
    }
}
