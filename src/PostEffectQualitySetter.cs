/*
 * Post-effect base that, on Start, applies QualityManager's current level before running the base
 * Start.
 */
using UnityEngine;

//后屏画质
public abstract class PostEffectQualitySetter : PostEffectsBase
{
    public abstract void UseQualityLevel(QualityLevel currentQuality);
    public override void Start()
    {
        this.UseQualityLevel(Singleton<QualityManager>.Instance().CurrentQualityLevel);
        base.Start();
    }
}
