// Stand-in for the ParticleScale plug-in: scales the start size, start speed and gravity of the
// particle systems under its object by Scale (times the parent's local scale x when
// ScalingWithParentLocalScale is on), from the values they had when it started.
using System.Collections.Generic;
using UnityEngine;

public class ParticleScale : MonoBehaviour
{
    public float Scale = 1f;
    public bool ScalingWithParentLocalScale = false;

    readonly List<ParticleSystem> m_Systems = new List<ParticleSystem>();
    readonly List<Vector3> m_Base = new List<Vector3>();
    float m_Applied = 1f;

    void Start()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.MainModule main = ps.main;
            m_Systems.Add(ps);
            m_Base.Add(new Vector3(main.startSizeMultiplier, main.startSpeedMultiplier, main.gravityModifierMultiplier));
        }
        m_Applied = 1f;
    }

    void LateUpdate()
    {
        float factor = Scale;
        if (ScalingWithParentLocalScale && transform.parent != null)
        {
            factor *= transform.parent.localScale.x;
        }
        if (factor == m_Applied)
        {
            return;
        }
        m_Applied = factor;
        for (int i = 0; i < m_Systems.Count; i++)
        {
            ParticleSystem.MainModule main = m_Systems[i].main;
            main.startSizeMultiplier = m_Base[i].x * factor;
            main.startSpeedMultiplier = m_Base[i].y * factor;
            main.gravityModifierMultiplier = m_Base[i].z * factor;
        }
    }
}
