/*
 * Deactivates its GameObject timeToHide seconds after it is enabled.
 */
using UnityEngine;

public class HideSelfAfterTime : MonoBehaviour
{
    public float timeToHide = 3f;

    private float m_fTime;

    void OnEnable()
    {
        m_fTime = 0;
    }

    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime >= timeToHide)
        {
            gameObject.SetActive(false);
        }
    }
}
