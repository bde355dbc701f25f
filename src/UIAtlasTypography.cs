/*
 * Lays out a horizontal row of NGUI sprites from a '|'-separated list of sprite names and tints
 * them. Show assigns the names in order to the pooled sprites in m_kSpriteList, sizes and scales
 * each one, adds up their widths, and then centres the row on the local origin. Update writes the
 * alpha `a` into every pooled sprite on each frame, so after the first frame it replaces whatever
 * alpha Show kept.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public class UIAtlasTypography : MonoBehaviour
{
    public List<UISprite> m_kSpriteList = new List<UISprite>();

	public float a = 1.0f;

    public float scale = 1.0f;

    void Update()
    {
        foreach(UISprite sprite in m_kSpriteList)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, a);
        }
    }

    /// <summary>
    /// color rgb 0~1
    /// </summary>
    public void Show(string spriteNames, float r, float g, float b)
    {
        if (spriteNames == null)
        {
            return;
        }

        List<string> spriteList = new List<string>();

        // Empty segments are dropped, so "a||b|" gives two names, "a" and "b", and an empty string
        // gives none.
        string[] sArray = spriteNames.Split('|');
        for (int i = 0; i < sArray.Length; i++)
        {
            if(sArray[i].Length > 0)
            {
                spriteList.Add(sArray[i]);
            }
        }

        // Every pooled sprite is hidden first, so sprites without a name stay hidden. If there are
        // too many names, all of them stay hidden.
        foreach (UISprite sprite in m_kSpriteList)
        {
            sprite.gameObject.SetActive(false);
        }

        if (spriteList.Count > m_kSpriteList.Count)
        {
            Debug.LogError("[UIAtlasTypography] sprite out of range");
            return;
        }

        float totalWidth = 0;
        List<float> spriteOffsets = new List<float>();
        for(int i = 0; i < spriteList.Count; i++)
        {
            m_kSpriteList[i].spriteName = spriteList[i];
            m_kSpriteList[i].MakePixelPerfect();

			m_kSpriteList[i].gameObject.transform.localScale *= scale;
			float width = m_kSpriteList[i].gameObject.transform.localScale.x * m_kSpriteList[i].width;
			// The running total is stored before this sprite's width is added, so each entry is
			// that sprite's starting offset. For widths 20 and 30 the offsets are 0 and 20 and the
			// total is 50.
			spriteOffsets.Add(totalWidth);
			totalWidth += width;

            m_kSpriteList[i].gameObject.SetActive(true);
			float alpha = m_kSpriteList[i].alpha;
			m_kSpriteList[i].color = new Color(r, g, b, alpha);
        }

		float totalOffset = totalWidth / 2;
        for(int i = 0; i < spriteOffsets.Count; i++)
        {
			// The offsets are shifted by half the total. For the example above, x becomes -25 and
			// -5, which centres the 50-wide row.
			float spriteOffset = -totalOffset + spriteOffsets[i];
			m_kSpriteList[i].transform.localPosition = new Vector3(spriteOffset, 0, 0);
        }
    }
}
