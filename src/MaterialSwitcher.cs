/*
 * MaterialItem pairs one original material with a list of replacements and the renderers to
 * search. SwitchMaterial(i) puts `newMaterials[i]` into every slot of those renderers that
 * currently holds `oldMaterial`.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialItem
{
    public Material oldMaterial = null;
    public Material[] newMaterials = new Material[0];
    public Renderer[] renderers = new Renderer[0];
}

public class MaterialSwitcher : MonoBehaviour
{
    public MaterialItem[] switchMaterials;

    public void SwitchMaterial(int newMatIndex)
    {
        foreach (var item in switchMaterials)
        {
            foreach (Renderer mesh in item.renderers)
            {
                if (mesh != null)
                {
                    Material[] sharedMaterials = mesh.sharedMaterials;
                    bool find = false;
                    for (int i = 0, c = sharedMaterials.Length; i < c; i++)
                    {
                        // Slots are matched by reference to `oldMaterial`, so once replaced they
                        // no longer match, and a later call with another index changes them only
                        // if the current replacement is `oldMaterial` itself. An index beyond the
                        // list skips the item.
                        if (sharedMaterials[i] == item.oldMaterial && item.newMaterials.Length > newMatIndex)
                        {
                            find = true;
                            sharedMaterials[i] = item.newMaterials[newMatIndex];
                        }
                    }
                    if (find)
                    {
                        // The `sharedMaterials` getter returns a copy, so the edited array must be
                        // assigned back for the change to take effect.
                        mesh.sharedMaterials = sharedMaterials;
                    }
                }
            }
        }
    }
}
