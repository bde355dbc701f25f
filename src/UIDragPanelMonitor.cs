/*
 * Each frame, shows only the children of a dragged list that lie inside a visible window and hides
 * the rest. The parent is taken as the dragged panel, and a child's offset is the sum of its own,
 * this object's and the panel's local positions on the drag axis. SetValidCount can also cap
 * visibility to the first cells of this object's UIGrid, and it scrolls the panel back to its
 * start.
 */
using UnityEngine;

public class UIDragPanelMonitor : MonoBehaviour
{
    public bool m_bHorizontal = true;  //是否水平方向拖动
    public Vector2 m_kRect;			//设定激活他的矩形范围

    private Transform m_kDragPanel;    //拖动的Panel, 为当前Transform的父对象

    #region Unity游戏循环

    private void Awake()
    {
        m_kDragPanel = transform.parent;
    }

    /// <summary>
    /// A value of -1 means no cap; any other value limits visibility by cell position.
    /// </summary>
    private int m_kValidCount = -1;

    private void Update()
    {
        foreach (Transform child in transform)
        {
            // Example of the cap: with cellWidth 100 and a count of 3, children at x 0, 100 and
            // 200 can show, while one at 300 stays hidden wherever it is scrolled.
            if (m_bHorizontal)
            {
				//如果水平方向在激活范围，
				//判断比较宽的情况下，是否在数量之上
                if (Mathf.Abs(child.localPosition.x + m_kDragPanel.localPosition.x + transform.localPosition.x) < m_kRect.x && 
                    (m_kValidCount == -1 || Mathf.Abs(child.localPosition.x) < GetComponent<UIGrid>().cellWidth * m_kValidCount))
                {
                    if (!child.gameObject.activeSelf)
                    {
                        child.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (child.gameObject.activeSelf)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
            else
            {                
                if (Mathf.Abs(child.localPosition.y + m_kDragPanel.localPosition.y + transform.localPosition.y) < m_kRect.y &&
                    (m_kValidCount == -1 || Mathf.Abs(child.localPosition.y) < GetComponent<UIGrid>().cellHeight * m_kValidCount))
                {
                    if (!child.gameObject.activeSelf)
                    {
                        child.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (child.gameObject.activeSelf)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// 设置所有子节点激活的数量
    /// </summary>
    /// <param name="count"></param>
    public void SetValidCount(int count)
    {
        m_kValidCount = count;      
        // Zeroing the panel position and the clip-range offset on the drag axis together moves the
        // list back to its start while the clip area stays over it.
        Vector3 pPos = m_kDragPanel.localPosition;
        Vector4 clipRange = m_kDragPanel.GetComponent<UIPanel>().clipRange;
        if (m_bHorizontal)
        {
            pPos.x = 0;
            clipRange.x = 0;
        }
        else
        {
            pPos.y = 0;
            clipRange.y = 0;
        }
        m_kDragPanel.localPosition = pPos;
        m_kDragPanel.GetComponent<UIPanel>().clipRange = clipRange;
    }
}
