// Stand-in for the MegaFiers mesh-deformation plug-in's point-cache modifier (vertex animation
// played on a mesh). Meshes are not deformed here, so there is no playback to reset.
using UnityEngine;

public class MegaPointCache : MonoBehaviour
{
    public void Reset(bool resetTime)
    {
    }
}
