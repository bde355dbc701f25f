/// <summary>
/// Switches scene detail by quality level. Each tier has its own root object, and higher tiers add
/// their root on top of the lower ones, so Medium shows low plus mid and High shows all three. Any
/// root left unset is skipped.
/// </summary>
public class SceneQuality : QualitySetterBehavior
{
    public UnityEngine.GameObject _lowQualityRoot;
    public UnityEngine.GameObject _midQualityRoot;
    public UnityEngine.GameObject _highQualityRoot;

    private void _SetQualityRootActive(UnityEngine.GameObject go, bool value)
    {
        if(go != null)
           go.SetActive(value);
    }

    public override void UseQualityLevel(QualityLevel qualityLevel)
    {
        switch(qualityLevel)
        {
            case QualityLevel.Medium:
                _SetQualityRootActive(_lowQualityRoot, true);
                _SetQualityRootActive(_midQualityRoot, true);
                _SetQualityRootActive(_highQualityRoot, false);
                break;
            case QualityLevel.High:
                _SetQualityRootActive(_lowQualityRoot, true);
                _SetQualityRootActive(_midQualityRoot, true);
                _SetQualityRootActive(_highQualityRoot, true);
                break;
            case QualityLevel.Low:
            // Low and every level not listed above share this branch, so an unknown level falls
            // back to the lowest tier.
            default:
                _SetQualityRootActive(_lowQualityRoot, true);
                _SetQualityRootActive(_midQualityRoot, false);
                _SetQualityRootActive(_highQualityRoot, false);
                break;
        }
    }
}
