// Stand-in for NGUI's UITexture, with this project's m_bLoaded flag: a widget that shows a texture
// (or a material), with a uv rectangle.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;
    [SerializeField] Shader mShader;

    /// <summary>
    /// This project's edit: set by the loaders once the texture has been loaded at run time.
    /// </summary>
    public bool m_bLoaded = false;

    public override Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set
        {
            if (mTexture != value)
            {
                mTexture = value;
                MarkAsChanged();
            }
        }
    }

    public override Material material
    {
        get { return mMat; }
        set
        {
            if (mMat != value)
            {
                mMat = value;
                MarkAsChanged();
            }
        }
    }

    public override Shader shader
    {
        get
        {
            if (mMat != null) return mMat.shader;
            return mShader;
        }
        set
        {
            if (mShader != value)
            {
                mShader = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// Part of the texture shown, in uv coordinates.
    /// </summary>
    public Rect uvRect
    {
        get { return mRect; }
        set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
    }

    /// <summary>
    /// Sizes the widget to the shown part of its texture.
    /// </summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex == null) return;
        int w = Mathf.RoundToInt(tex.width * mRect.width);
        int h = Mathf.RoundToInt(tex.height * mRect.height);
        if (w > 0) width = w;
        if (h > 0) height = h;
    }
}
