/*
 * Component base that applies QualityManager's current level through UseQualityLevel when Start
 * runs.
 */
using UnityEngine;

//普通画质
public abstract class QualitySetterBehavior : MonoBehaviour
{
    public abstract void UseQualityLevel(QualityLevel currentQuality);
    public virtual void Start()
    {
        UseQualityLevel(Singleton<QualityManager>.Instance().CurrentQualityLevel);
    }
}
