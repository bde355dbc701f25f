using UnityEngine;

// A name plate that follows the 3-D object this component is on: after delayTime ms (so a model
// still loading does not make it jump) each LateUpdate puts uiObj on the UI camera over the
// object's position raised by offsetY, hidden while it lies outside ±clampX; updateCount > 0
// stops following after that many updates (counted again from each enable). Disabling the
// component hides the plate.
public class UINameManage : MonoBehaviour
{
    GameObject m_kUiObj;
    float m_fOffsetY;
    float m_fClampX;
    int m_nUpdateCount;
    int m_nUpdated;
    float m_fShowTime;

    public void SetData(long delayTime, int depth, GameObject uiObj, float offsetY, float clampX, int updateCount, float scaleRational, string parentName)
    {
        m_kUiObj = uiObj;
        m_fOffsetY = offsetY;
        m_fClampX = clampX;
        m_nUpdateCount = updateCount;
        m_nUpdated = 0;
        m_fShowTime = Time.time + delayTime / 1000f;

        GameObject parent = string.IsNullOrEmpty(parentName) ? null : GameObject.Find(parentName);
        if (parent != null)
        {
            uiObj.transform.SetParent(parent.transform, false);
        }
        UIWidget widget = uiObj.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.depth = depth;
        }
        if (scaleRational > 0f)
        {
            uiObj.transform.localScale = Vector3.one * scaleRational;
        }
        uiObj.SetActive(false);
    }

    void OnEnable()
    {
        m_nUpdated = 0;
    }

    void OnDisable()
    {
        if (m_kUiObj != null)
        {
            m_kUiObj.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (m_kUiObj == null || Time.time < m_fShowTime || (m_nUpdateCount > 0 && m_nUpdated >= m_nUpdateCount)
            || Camera.main == null || UICamera.currentCamera == null)
        {
            return;
        }
        m_nUpdated++;
        Vector3 hudPos = transform.position;
        hudPos.y += m_fOffsetY;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(hudPos);
        Vector3 uiPos = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
        bool inView = screenPos.z > 0f && Mathf.Abs(uiPos.x) <= m_fClampX && Mathf.Abs(uiPos.y) <= m_fClampX;
        m_kUiObj.SetActive(inView);
        if (inView)
        {
            m_kUiObj.transform.position = new Vector3(uiPos.x, uiPos.y, m_kUiObj.transform.position.z);
        }
    }
}
