/*
 * Moves an object back and forth along a list of waypoints at a constant speed, changing its scale
 * and Y rotation at each waypoint. Awake stores the starting Euler rotation, whose X and Z are
 * kept for every later rotation. Start places the object at the first or last waypoint according
 * to m_kDirection. Update then steps toward the next waypoint, and at either end it turns around.
 * Moving backward subtracts 180 from Y, so the object faces the other way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIFiefAnimation : MonoBehaviour 
{
    [Serializable]
    public struct Movement
    {
        public Vector3 position;
        public Vector3 scale;
        public float rotationY;
    }

    public enum AnimDirection
    {
        Forward,
        Backward
    }

    public List<Movement> m_kMovement;
    public AnimDirection m_kDirection;
    public float m_speed = 10.0f;

    private int index;
    private Vector3 m_kRotation;

    void Awake()
    {
        m_kRotation = this.transform.rotation.eulerAngles;

        // Unity runs Start and Update only while the component is enabled. Disabling it here stops
        // them from indexing a list that is too short to walk.
        if (m_kMovement.Count <= 1)
            this.enabled = false;
    }

    // Use this for initialization
	void Start () 
    {
        if (m_kDirection == AnimDirection.Forward)
        {
            index = 0;
            transform.localPosition = m_kMovement[index].position;
            transform.localRotation = Quaternion.Euler(m_kRotation.x, m_kMovement[index].rotationY, m_kRotation.z);
            transform.localScale = m_kMovement[index].scale;
        }
        else
        {
            index = m_kMovement.Count - 1;
            transform.localPosition = m_kMovement[index].position;
            transform.localRotation = Quaternion.Euler(m_kRotation.x, m_kMovement[index - 1].rotationY - 180, m_kRotation.z);
            transform.localScale = m_kMovement[index].scale;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_kDirection == AnimDirection.Forward)
        {
            if (index < m_kMovement.Count - 1)
            {
                Vector3 dir = m_kMovement[index + 1].position - m_kMovement[index].position;
                // The step is speed times frame time. At the default speed of 10 and 60 frames per
                // second, that is about 0.17 units per frame.
                this.transform.localPosition += dir.normalized * m_speed * Time.deltaTime;
                // A waypoint counts as reached within 2 units. The position is not snapped, so the
                // small remaining gap carries into the next segment.
                if (Vector3.Distance(this.transform.localPosition, m_kMovement[index + 1].position) < 2)
                {
                    index++;
                    this.transform.localScale = m_kMovement[index].scale;
                    transform.localRotation = Quaternion.Euler(m_kRotation.x, m_kMovement[index].rotationY, m_kRotation.z);
                }
            }
            else
            {
                index = m_kMovement.Count - 1;
                this.transform.localScale = m_kMovement[index].scale;
                // At the last waypoint the object turns back using the previous waypoint's Y minus
                // 180. Going backward, a segment therefore uses its lower waypoint's rotation,
                // turned around.
                transform.localRotation = Quaternion.Euler(m_kRotation.x, m_kMovement[index - 1].rotationY - 180, m_kRotation.z);
                m_kDirection = AnimDirection.Backward;
            }
        }
        else
        {
            if (index > 0)
            {
                Vector3 dir = m_kMovement[index - 1].position - m_kMovement[index].position;
                this.transform.localPosition += dir.normalized * m_speed * Time.deltaTime;
                if (Vector3.Distance(this.transform.localPosition, m_kMovement[index - 1].position) < 2)
                {
                    index--;
                    // On arriving at waypoint 0 nothing changes here. The next frame takes the
                    // else branch, which restores waypoint 0's settings and switches to Forward.
                    if (index > 0)
                    {
                        this.transform.localScale = m_kMovement[index - 1].scale;
                        transform.localRotation = Quaternion.Euler(m_kRotation.x, m_kMovement[index - 1].rotationY - 180, m_kRotation.z);
                    }
                }
            }
            else
            {
                index = 0;
                this.transform.localScale = m_kMovement[index].scale;
                transform.localRotation = Quaternion.Euler(m_kRotation.x, m_kMovement[index].rotationY, m_kRotation.z);
                m_kDirection = AnimDirection.Forward;
            }
        }
	}
}
