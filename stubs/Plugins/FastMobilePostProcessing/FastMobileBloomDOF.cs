// Stand-in for the FastMobilePostProcessing asset's bloom / depth-of-field / radial-blur camera
// effect: the radial blur centre (viewport coordinates) that the game sets; nothing is drawn.
using UnityEngine;

namespace FastMobilePostProcessing
{
    public class FastMobileBloomDOF : MonoBehaviour
    {
        public float RadialBlurCenterX = 0.5f;
        public float RadialBlurCenterY = 0.5f;
    }
}
