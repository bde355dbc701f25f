using UnityEngine;

// The wild-map camera, whose pitch stays fixed. ActiveFollowMode turns it to the yaw eulerY and
// from then on keeps it at m_kTarget's position plus offsetPos (LateUpdate).
public class FixedRotCameraCtrl : MonoBehaviour
{
    public Transform m_kTarget;

    bool m_bFollow;
    Vector3 m_kOffset;

    public void ActiveFollowMode(float eulerY, Vector3 offsetPos)
    {
        Vector3 euler = transform.eulerAngles;
        transform.rotation = Quaternion.Euler(euler.x, eulerY, euler.z);
        m_kOffset = offsetPos;
        m_bFollow = true;
    }

    void LateUpdate()
    {
        if (m_bFollow && m_kTarget != null)
        {
            transform.position = m_kTarget.position + m_kOffset;
        }
    }
}
