// Stand-in for Unity Standard Assets' image-effect base class, in the project's copy (global
// namespace, virtual Start that the game's PostEffectQualitySetter overrides). Nothing is drawn
// here, so there is no shader support to check at Start.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
    public virtual void Start()
    {
    }
}
