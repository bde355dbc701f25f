/*
 * Destroys its GameObject _timeToHide seconds after it starts.
 */
using UnityEngine;

public class DestroySelfAfterTime : MonoBehaviour
{
    public float _timeToHide = 3f;

    private float m_fTime;

    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime >= _timeToHide)
        {
            Destroy(gameObject);
        }
    }
}
