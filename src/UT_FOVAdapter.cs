/*
 * Widens the camera's field of view on screens that are proportionally taller than 640 by 1136,
 * scaling the starting field of view by how far the height-to-width ratio goes past that base.
 */
using UnityEngine;


public class UT_FOVAdapter : MonoBehaviour
{
    bool m_bCanAdjust = false;
    public Camera m_kCamera;

    const float BASE_HEIGHT_WIDTH_RATIO = 640.0f / 1136.0f;

    public bool autoRotate;

    float m_fBaseFov = 60;

    void Start()
    {
        if (m_kCamera == null)
        {
            m_kCamera = gameObject.GetComponent<Camera>();
        }

        if (m_kCamera == null)
        {
            m_bCanAdjust = false;
            Debug.LogError("UT_FovAdapter try to adjust camera fov, but can't find camera component!");
            return;
        }

        m_bCanAdjust = true;
        m_fBaseFov = m_kCamera.fieldOfView;
    }


    void Update()
    {
        if (!m_bCanAdjust)
            return;

        float fScreenRatio = (float)Screen.height / (float)Screen.width;

        if (fScreenRatio <= BASE_HEIGHT_WIDTH_RATIO && !autoRotate)
        {
            return;
        }

        // With a base of 60, a 1024 by 768 landscape screen has ratio 0.75 and gets a field of
        // view near 79.9. With autoRotate set, narrower ratios shrink it in the same way.
        float targetFov = m_fBaseFov * fScreenRatio / BASE_HEIGHT_WIDTH_RATIO;

        if (m_kCamera != null)
        {
            m_kCamera.fieldOfView = targetFov;
        }
        else
        {
            m_kCamera = gameObject.GetComponent<Camera>();
            m_kCamera.fieldOfView = targetFov;
        }

    }
}
