/*
 * Hides or fades this object and its child renderers while the main camera is inside its trigger.
 * On entry it either disables every renderer or swaps each material to a transparent shader,
 * saving the old shader and color. On exit it re-enables the renderers or restores the saved
 * values from the shared map.
 */
using UnityEngine;

class CP_CameraColliderTransparent : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; -1 means not yet looked up.
    /// </summary>
    static int colorHash = -1;
    struct ShaderInfo {
        public Shader shader;
        public Color color;
        public bool hasColor;
    }
    
    /// <summary>
    /// Collected on first entry and reused, so renderers added later are left alone.
    /// </summary>
    Renderer[] renderers;
    System.Collections.Generic.Dictionary<Material, ShaderInfo> prevMatShaders;
    
    void Start() {
        if (colorHash == -1) {
            colorHash = Shader.PropertyToID("_Color");
        }
    }
    
    public bool hide = true;
    
	void OnTriggerEnter  (Collider other) {
        // Any collider other than the main camera's is ignored.
        if (other.GetComponent<Camera>() != Camera.main) {
            return;
        }
        if (hide) {
            if (renderers == null) {
                this.renderers = GetComponentsInChildren<Renderer>();
			}
    		for (int i = 0, imax = renderers.Length; i < imax; i++) 
    			renderers[i].enabled       = false; 
        }
        else {
            if (renderers == null) {
                this.renderers = GetComponentsInChildren<Renderer>();
            }
            if (prevMatShaders == null) {
                prevMatShaders = new System.Collections.Generic.Dictionary<Material, ShaderInfo>();
            }
            
            // Emptying first keeps Add from throwing on keys left by an earlier entry.
            prevMatShaders.Clear();
    		for (int i = 0, imax = renderers.Length; i < imax; i++) 
            {
                Material[] mats = renderers[i].materials;
                for (int m = 0; m < mats.Length; m++)
                {
                    ShaderInfo info = new ShaderInfo();
                    info.shader = mats[m].shader;
                    // Materials without _Color keep hasColor false, so exit leaves their color
                    // untouched.
                    info.hasColor = mats[m].HasProperty(colorHash);
                    if (info.hasColor)
                    {
                        info.color = mats[m].color;
                    }
                    mats[m].shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
                    // An alpha of 0.3 draws the object at 30% opacity and replaces its original
                    // tint.
                    mats[m].color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                    prevMatShaders.Add(mats[m], info);
                }
            }
        }
	}
    
	void OnTriggerExit (Collider other) {
        // A null array means no entry has run yet, so there is nothing to restore.
        if (renderers == null || other.GetComponent<Camera>() != Camera.main) {
            return;
        }
        if (hide) {
    		for (int i = 0, imax = renderers.Length; i < imax; i++) 
    		{
    			renderers[i].enabled = true; 
    		}
        }
        else {
            for (int i = 0, imax = renderers.Length; i < imax; i++) 
            {
                Material[] mats = renderers[i].materials;
                for (int m = 0; m < mats.Length; m++)
                {
                    // The lookup expects .materials to return the same instances that were saved
                    // on entry.
                    ShaderInfo info = prevMatShaders[mats[m]];
                    mats[m].shader = info.shader;
                    if (info.hasColor)
                    {
                        mats[m].color = info.color;
                    }
                }
            }
            prevMatShaders.Clear();
        }
	}
}
