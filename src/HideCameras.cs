/*
 * While this object exists, its own Camera is the only enabled camera and fog is off. Start
 * records the other cameras' enabled states and the fog setting, then turns them off. OnDestroy
 * restores them and disables this camera. Without a Camera on the object, nothing is changed.
 */
using UnityEngine;

class HideCameras : MonoBehaviour
{
    private Camera m_currentCamera;
    private Camera[] m_allCameras;
    private bool[] m_allCameraStates;
    private bool m_fogState;

    void Start()
    {
        m_currentCamera = GetComponent<Camera>();
        if (m_currentCamera != null)
        {
            // A snapshot taken at Start; cameras created later are not disabled here and not
            // restored later.
            m_allCameras = Camera.allCameras;
            m_allCameraStates = new bool[m_allCameras.Length];
            for (int i = 0, c = m_allCameras.Length; i < c; i++)
            {
                if (m_allCameras[i] == m_currentCamera)
                    continue;
                m_allCameraStates[i] = m_allCameras[i].enabled;
                m_allCameras[i].enabled = false;
            }

            m_fogState = RenderSettings.fog;
            RenderSettings.fog = false;
        }
    }

    void OnDestroy()
    {
        if (m_currentCamera != null)
        {
            for (int i = 0, c = m_allCameras.Length; i < c; i++)
            {
                if (m_allCameras[i] == m_currentCamera)
                {
                    // The camera that did the hiding is switched off rather than restored.
                    m_currentCamera.enabled = false;
                }
                else
                {
                    m_allCameras[i].enabled = m_allCameraStates[i];
                }
            }

            RenderSettings.fog = m_fogState;
        }
    }
}
