/*
 * Sizes an item tooltip to fit its content. SetData lets each row measure itself and then calls
 * ResetPosition. ResetPosition stacks the rows down from y = 45, each placed below the previous
 * one by that row's offset. It then places the sale block and the buttons under the rows and grows
 * both backgrounds from a base height of 135.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIItemToolTip : MonoBehaviour {
    
    /// <summary>
    /// 最多描述数量
    /// </summary>
    const int Max_ItemCount = 5;
    private float fOffset = 40;

    public GameObject m_kParent;
    public UIItemToolTipItem m_kTipItem;
    public UITexture m_kSprBg;
    public UITexture m_kPathBg;

    public UILabel m_kLabName;
    public UILabel m_kLabType;
    public GameObject m_kObjStart;
    public GameObject m_kObjSale;
    public GameObject m_kBtns;
    public UILabel m_kLabPrice;
    public List<UIItemToolTipItem> m_kListItem = new List<UIItemToolTipItem>();

	void Start () 
    {
	    
	}

	
    public void SetData(int nType = 1/*对应枚举值*/)
    {
        for (int i = 0; i < m_kListItem.Count; i++)
        {
            m_kListItem[i].SetData(i);
        }
        ResetPosition();
    }

    public int GetMaxItemCount()
    {
        return Max_ItemCount;
    }

    public void ResetPosition()
    {
        m_kSprBg.height = 135;
        m_kPathBg.height = 135;
        float fTempHeight = 0;

        for (int i = 0; i < m_kListItem.Count; i++)
        {
            if (i == 0)
            {
                m_kListItem[i].transform.localPosition = new Vector3(0, 45, 0);
            }
            else
            {
                // A hidden row has an offset of 0, so the row after it moves up into its place.
                m_kListItem[i].transform.localPosition = m_kListItem[i - 1].transform.localPosition - m_kListItem[i - 1].GetOffset();
            }
            // Only the last row's value is kept, which gives the depth below y = 60 of the bottom
            // of the last row. One row at 45 with an offset of 35 gives -(45 - 35 - 60) = 50. With
            // no rows the value stays 0.
            fTempHeight = -(m_kListItem[i].transform.localPosition - m_kListItem[i].GetOffset() - new Vector3(0, 60, 0)).y;
        }

        if (m_kLabPrice.gameObject.activeSelf)
        {
            m_kObjSale.SetActive(true);
            // The sale block goes 8 units below the rows, at 60 - 50 - 8 = 2 in the example, and
            // adds fOffset (40) to the height.
            m_kObjSale.transform.localPosition = new Vector3(0, 60 - fTempHeight - 8, 0);
            fTempHeight += fOffset;
        }
        else
        { 
            m_kObjSale.SetActive(false) ;
        }



        if (m_kBtns.activeSelf)
        {
            m_kBtns.transform.localPosition = new Vector3(7, 60 - fTempHeight - 25, 0);
            fTempHeight += fOffset + 25;
        }

        // In the example with the sale block showing and no buttons, the backgrounds grow to 135 +
        // 50 + 40 = 225.
        m_kSprBg.height += (int)fTempHeight;
        m_kPathBg.height += (int)fTempHeight;
    }
}
