/*
 * One description row of an item tooltip. SetData hides the row and sets its offset to zero when
 * the text is empty. Otherwise it shows the row and rebinds the label's font first so that the
 * height is measured with the correct font. It stores the height plus 15 as the spacing for the
 * next row, puts the divider 5 units below the text, and hides the divider on the row with index
 * 4, one less than the maximum item count.
 */
using UnityEngine;

public class UIItemToolTipItem : MonoBehaviour {

    

    public UIItemToolTip m_kPanelTip;
    public UILabel m_kLabContent;
    private float m_fOffset;

    public GameObject m_kTexLine;

    public void SetData(int nIndex)
    {
        if (m_kLabContent.text == string.Empty)
        {
            m_fOffset = 0;
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        UILabelRebind rebind = m_kLabContent.gameObject.GetComponent<UILabelRebind>();
        if (rebind != null)
            rebind.getFont();
        m_fOffset = m_kLabContent.height + 15;
        m_kTexLine.transform.localPosition = new Vector3(0, -m_kLabContent.height - 5, 0);
        if (nIndex == m_kPanelTip.GetMaxItemCount() - 1)
        {
            m_kTexLine.gameObject.SetActive(false);
        }
        else
        {
            m_kTexLine.gameObject.SetActive(true);
        }
    }

    public Vector3 GetOffset()
    {
        return new Vector3(0, m_fOffset, 0);
    }
}
