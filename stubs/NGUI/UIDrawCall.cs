// Stand-in for NGUI's UIDrawCall: nothing is drawn; a draw call groups consecutive widgets of one
// panel that share a material and texture, and holds the render queue and the material instance
// that the panel gives them.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }

    public UIPanel panel;
    public int renderQueue;
    public int depthStart;
    public int depthEnd;
    public Material baseMaterial;
    public Texture mainTexture;
    public Shader shader;
    public List<UIWidget> widgets = new List<UIWidget>();

    Material mDynamicMat;

    /// <summary>
    /// The material instance made for this draw call from the widgets' material, or from their
    /// shader ("Unlit/Transparent Colored" by default) and texture.
    /// </summary>
    public Material dynamicMaterial
    {
        get
        {
            if (mDynamicMat == null)
            {
                if (baseMaterial != null) mDynamicMat = new Material(baseMaterial);
                else mDynamicMat = new Material(shader != null ? shader : Shader.Find("Unlit/Transparent Colored"));
                mDynamicMat.name = "[NGUI] " + (baseMaterial != null ? baseMaterial.name : "dynamic");
                if (mainTexture != null) mDynamicMat.mainTexture = mainTexture;
                mDynamicMat.renderQueue = renderQueue;
            }
            return mDynamicMat;
        }
    }

    internal bool Matches(UIWidget w)
    {
        return w.material == baseMaterial && w.mainTexture == mainTexture && w.shader == shader;
    }

    internal void SetRenderQueue(int rq)
    {
        renderQueue = rq;
        if (mDynamicMat != null) mDynamicMat.renderQueue = rq;
    }
}
