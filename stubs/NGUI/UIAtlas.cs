// Stand-in for NGUI's UIAtlas and UISpriteData: a material whose texture holds named sprites.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
    public int paddingLeft = 0;
    public int paddingRight = 0;
    public int paddingTop = 0;
    public int paddingBottom = 0;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

    public Material spriteMaterial
    {
        get { return material; }
        set { material = value; }
    }

    public Texture texture
    {
        get { return material != null ? material.mainTexture : null; }
    }

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value; }
    }

    /// <summary>
    /// Lookups here stay on this atlas, whereas NGUI's UIAtlas forwards them to its replacement
    /// atlas when it has one.
    /// </summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        for (int i = 0; i < mSprites.Count; ++i)
        {
            if (mSprites[i] != null && mSprites[i].name == name) return mSprites[i];
        }
        return null;
    }
}
