/*
 * Sets this object's renderer texture to one of a configured list of texture paths chosen by
 * index; an out-of-range index does nothing.
 */
using UnityEngine;

public class UT_RenderSwitch : MonoBehaviour 
{
	public string[]	m_kTexturePaths;
	
	public void Switch(int index)
	{
		if (index >= 0 && index < m_kTexturePaths.Length)
		{
			// Load the texture
			Texture tex = ResourceMgr.SyncLoadTexture(m_kTexturePaths[index], false);
			if (tex != null)
			{
				Renderer rend = transform.GetComponent<Renderer>();
				if (rend != null)
				{
					// Renderer.material gives this renderer its own material instance, so other
					// objects sharing the material keep their texture.
					rend.material.mainTexture = tex;
				}
			}
			else
			{
				Debug.LogError("can't find texture '" + m_kTexturePaths[index] + "'");
			}
		}
	}
	
}
