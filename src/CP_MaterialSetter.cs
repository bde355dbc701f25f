/*
 * When a quality level is applied, assigns the material for that level to the shared material of
 * every Renderer in this object and its children. Medium uses midMat, High uses highMat, and any
 * other level uses lowMat. A null material leaves the renderers unchanged.
 */
using UnityEngine;

internal class CP_MaterialSetter : QualitySetterBehavior 
{
    public Material lowMat;
    public Material midMat;
    public Material highMat;

   public override void UseQualityLevel(QualityLevel currentQuality)
    {
        Renderer[] allChild = GetComponentsInChildren<Renderer>();
        for(int i = 0, icnt = allChild.Length; i < icnt; ++i)
        {
            Material mat = lowMat;
            if(currentQuality == QualityLevel.Medium)
            {
                mat = midMat;
            }else if(currentQuality == QualityLevel.High)
            {
                mat = highMat;
            }
            if(mat != null)
            {
                allChild[i].sharedMaterial = mat;
            }
        }
    }
}
