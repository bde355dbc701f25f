/*
 * Spins this object about the Y axis by m_rotSpeed degrees each frame, not per second, in the
 * space set by m_rotSpace.
 */
using UnityEngine;

public class CP_Rotate : MonoBehaviour
{
    public float m_rotSpeed = 0.05f;
    public Space m_rotSpace;

    private Transform m_cachedTransform;

    void Start()
    {
        m_cachedTransform = transform;
    }

    void Update()
    {
        m_cachedTransform.Rotate(new Vector3(0.0f, 1.0f, 0.0f), m_rotSpeed, m_rotSpace);
    }

}
