/*
 * Moves an object along waypoints and plays each waypoint's Animator clip. The X scale is flipped
 * while moving backward. A waypoint counts as reached when the object passes its y (BottomToTop)
 * or x (LeftToRight), and the object is then snapped onto it. At the end of the list, Reset
 * restarts from the starting end, unless m_kReverse flips the direction first. An Animator is
 * required, and with fewer than two waypoints the object stays still.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIFiefLoopAnimation : MonoBehaviour 
{
    [Serializable]
    public struct animNode
    {
        public Vector3 position;
        public AnimationClip animClip;
    }

    public enum AnimDirection
    {
        Forward,
        Backward
    }

    public enum AnimOrientation
    {
        BottomToTop,
        LeftToRight
    }

    public List<animNode> m_kPosition;
    public AnimDirection m_kDirection;
    public AnimOrientation m_kOrientation;
    public float m_speed = 10.0f;
    public bool m_kReverse;

    Animator m_kAnimator;
    int index;
    float starttime;
    /// <summary>
    /// Recorded in Start. Reset uses its X as given when moving forward and negated when moving
    /// backward.
    /// </summary>
    Vector3 m_localScale = Vector3.one;

    void Awake()
    {
        m_kAnimator = gameObject.GetComponent<Animator>();
    }

    void Start()
    {
        if (m_kPosition.Count <= 1)
            return;

        m_localScale = transform.localScale;
        Reset();
    }

    private void Reset()
    {
        // 从左向右飞，X为正
        if (m_kDirection == AnimDirection.Forward)
        {
            transform.localScale = new Vector3(m_localScale.x, m_localScale.y, m_localScale.z);
            index = 0;
            transform.localPosition = m_kPosition[index].position;
            m_kAnimator.Play(m_kPosition[index].animClip.name);
        }
        // 从右向左飞，X为负
        else
        {
            transform.localScale = new Vector3(-m_localScale.x, m_localScale.y, m_localScale.z);
            index = m_kPosition.Count - 1;
            transform.localPosition = m_kPosition[index].position;
            // Backward travel plays the clip of index-1. In both directions, the segment between
            // waypoints k and k+1 plays waypoint k's clip.
            m_kAnimator.Play(m_kPosition[index - 1].animClip.name);
        }
    }

    void Update()
    {
        // When Start returned early, Reset never ran, so this guard also keeps Update from
        // indexing the list.
        if (m_kPosition.Count <= 1)
            return;

        if (m_kDirection == AnimDirection.Forward)
        {
            if (index < m_kPosition.Count - 1)
            {
                Vector3 dir = m_kPosition[index + 1].position - m_kPosition[index].position;
                this.transform.localPosition += dir.normalized * m_speed * Time.deltaTime;

                // Only the chosen axis is compared. If the next waypoint is not further along that
                // axis, the test passes at once and the object jumps straight to it.
                if ((m_kOrientation == AnimOrientation.BottomToTop && this.transform.localPosition.y >= m_kPosition[index + 1].position.y)
                    || (m_kOrientation == AnimOrientation.LeftToRight && this.transform.localPosition.x >= m_kPosition[index + 1].position.x))
                {
                    // Snapping removes the overshoot, so the next segment starts exactly at the
                    // waypoint.
                    this.transform.localPosition = m_kPosition[index + 1].position;
                    index++;
                    m_kAnimator.Play(m_kPosition[index].animClip.name);
                }
            }
            else
            {
                // Without m_kReverse, Reset moves the object from the last waypoint straight back
                // to the first, so it loops one way only.
                if (m_kReverse)
                    m_kDirection = AnimDirection.Backward;
                Reset();
            }
        }
        else
        {
            if (index > 0)
            {
                Vector3 dir = m_kPosition[index - 1].position - m_kPosition[index].position;
                this.transform.localPosition += dir.normalized * m_speed * Time.deltaTime;

                if ((m_kOrientation == AnimOrientation.BottomToTop && this.transform.localPosition.y <= m_kPosition[index - 1].position.y)
                    || (m_kOrientation == AnimOrientation.LeftToRight && this.transform.localPosition.x <= m_kPosition[index - 1].position.x))
                {
                    this.transform.localPosition = m_kPosition[index - 1].position;
                    index--;

                    // At waypoint 0 the current clip is kept. On the next frame the else branch
                    // resets the path.
                    if (index > 0)
                        m_kAnimator.Play(m_kPosition[index - 1].animClip.name);
                }
            }
            else
            {
                if (m_kReverse)
                    m_kDirection = AnimDirection.Forward;
                Reset();
            }
        }
    }
}
