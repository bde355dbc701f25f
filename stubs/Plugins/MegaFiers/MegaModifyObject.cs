// Stand-in for the MegaFiers component that applies an object's modifiers to its mesh. Meshes are
// not deformed here, so ModifyObject has nothing to apply.
using UnityEngine;

public class MegaModifyObject : MonoBehaviour
{
    public void ModifyObject()
    {
    }
}
