/*
 * Shows a prop's level by shifting the main texture of its mesh renderer. OnEnable caches the
 * MeshRenderer and the _MainTex property ID once. SetNameLevel then maps a level to a fixed
 * texture offset.
 */
using UnityEngine;

public class TiledpropLevelSetter : MonoBehaviour
{
    /// <summary>
    /// Static, so the property ID is looked up once and shared by every instance.
    /// </summary>
    private static int _shaderPropID = -1;
    private Renderer _cachedRenderer;

    private void OnEnable()
    {
        // Only the first enable does the lookup; later enables keep the cached renderer.
        if (_cachedRenderer != null)
        {
            return;
        }

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        // Without a MeshRenderer nothing is cached, and SetNameLevel has no effect.
        if (meshRenderer != null)
        {
            _cachedRenderer = meshRenderer;
            if (_shaderPropID == -1)
            {
                _shaderPropID = Shader.PropertyToID("_MainTex");
            }
        }
    }

    public void SetNameLevel(int lvl)
    {
        // Reading Renderer.material gives this renderer its own material instance, so the offset
        // changes only this prop. Levels 1 to 4 step along x with no y offset, and levels 5 to 9
        // use a second, negative y offset. Level 1 and any unlisted value both give a zero offset.
        if (_cachedRenderer != null && _shaderPropID != -1)
        {
            switch (lvl)
            {
                case 1:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0f, 0f));
                    break;
                case 2:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.061f, 0f));
                    break;
                case 3:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.123f, 0f));
                    break;
                case 4:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.184f, 0f));
                    break;
                case 5:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0f, -0.063f));
                    break;
                case 6:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.062f, -0.063f));
                    break;
                case 7:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.125f, -0.063f));
                    break;
                case 8:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.187f, -0.063f));
                    break;
                case 9:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0.25f, -0.063f));
                    break;
                default:
                    _cachedRenderer.material.SetTextureOffset(_shaderPropID, new Vector2(0f, 0f));
                    break;
            }
        }
    }
}
