/*
 * Builds or loads materials for UI widgets from a material-type enum and attaches materials or
 * textures to UITexture widgets. CreateMaterial is the single mapping from enum value to material.
 * LoadUITextureMaterial uses it to swap a widget's material, while LoadUITexture only assigns a
 * loaded texture and marks the widget as loaded.
 */
using UnityEngine;


public class RenderUtility
{
	/// <summary>
	/// CreateMaterial checks each member by name, so a member added here without a matching branch
	/// there yields a null material.
	/// </summary>
	public enum MATERIALTYPE
	{
		MT_UNLIT_TEXTRUE, 
		MT_UNLIT_TRANSPARENT,	
		MT_UNLIT_TRANSPARENT_COLORED,
		MT_UNLIT_TRANSPARENT_COLORED_WITH_ROUND_MASK,
		MT_UNLIT_TRANSPARENT_COLORED_WITH_SOFT_ROUND_MASK,
		MT_UNLIT_TRANSPARENT_COLORED_WITH_ROUND_SQUARE_MASK,
		MT_UNLIT_TRANSPARENT_COLORED_WITH_HEXAGON_MASK,
		MT_UNLIT_TRANSPARENT_GRAYSCALE,
		MT_UNLIT_TRANSPARENT_COLORED_EDGE_GLOW,
		MT_UNLIT_TRANSPARENT_COLORED_BAG_ITEM_MASK
	}

	/// <summary>
	/// The four plain unlit types wrap a shader found by name in a new Material, so each call
	/// returns a separate instance. The mask and grayscale types instead load a prepared material
	/// asset under the Shaders/ path through ResourceMgr.
	/// </summary>
	public static Material CreateMaterial(MATERIALTYPE eType)
	{
		Material material;
		if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT)
		{
			material = new Material(Shader.Find("Unlit/Transparent"));
		}
		else if (eType == MATERIALTYPE.MT_UNLIT_TEXTRUE)
		{
			material = new Material(Shader.Find("Unlit/Texture"));
		}
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED)
		{
			material = new Material(Shader.Find("Unlit/Transparent Colored"));
		}
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED_EDGE_GLOW)
		{
			material = new Material(Shader.Find("Unlit/Transparent Colored Edge Glow"));
		}
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED_WITH_ROUND_MASK)
		{
            material = ResourceMgr.SyncLoadResource<Material>("Shaders/Unlit - Transparent Colored with Round Mask", false, true);

        }
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED_WITH_SOFT_ROUND_MASK)
		{
            material = ResourceMgr.SyncLoadResource<Material>("Shaders/Unlit - Transparent Colored with Soft Round Mask", false, true);
        }
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED_WITH_ROUND_SQUARE_MASK)
		{
            material = ResourceMgr.SyncLoadResource<Material>("Shaders/Unlit - Transparent Colored with Round Square Mask", false, true);
        }
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED_WITH_HEXAGON_MASK)
		{
            material = ResourceMgr.SyncLoadResource<Material>("Shaders/Unlit - Transparent Colored with Hexagon Mask", false, true);
        }
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED_BAG_ITEM_MASK)
		{
            material = ResourceMgr.SyncLoadResource<Material>( "Shaders/Unlit - Transparent Colored with Bag Item Mask", false, true);
        }
		else if (eType == MATERIALTYPE.MT_UNLIT_TRANSPARENT_GRAYSCALE)
		{
            material = ResourceMgr.SyncLoadResource<Material>("Shaders/Unlit-Transparent_Grayscale", false, true);
		}
		else
		{
			// Reached only for a value outside the listed members, such as an integer cast to the
			// enum.
			material = null;
		}

		return material;
	}

    /// <summary>
    /// Returns false and leaves the widget untouched when the widget is null or the texture cannot
    /// be loaded. On success the texture becomes mainTexture and m_bLoaded is set.
    /// </summary>
    public static bool LoadUITexture(UITexture texture, string texAssetPathName, MATERIALTYPE matType, string defaultName = null, bool addToCache = false)
	{
		if (texture == null)
		{
			return false;
		}
		
        Texture2D tex2D = ResourceMgr.SyncLoadTexture(texAssetPathName, addToCache);
		if (tex2D == null)
		{
			return false;
		}

		texture.mainTexture = tex2D;
		texture.m_bLoaded = true;

		return true;
	}

    /// <summary>
    /// Returns true whenever the widget is non-null. This holds even when CreateMaterial gives null
    /// for an unmapped type, in which case the widget's material is set to null.
    /// </summary>
    public static bool LoadUITextureMaterial(UITexture texture, MATERIALTYPE matType)
    {
        if (texture == null)
        {
            return false;
        }

        // 换材质
        texture.material = CreateMaterial(matType);

        return true;
    }
}
