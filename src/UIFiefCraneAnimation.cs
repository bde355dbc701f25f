/*
 * Switches an Animation between an idle clip and an active clip. Idle plays for a random whole
 * number of idle-clip lengths. Active then plays for one length of its own clip, and the cycle
 * repeats with a new random idle time. Both clips must exist on the object's Animation.
 */
using UnityEngine;
using System;

public class UIFiefCraneAnimation : MonoBehaviour 
{
    [Serializable]
    public struct stAnimTime
    {
        public int iMinCount;
        public int iMaxCount;
    }

    public string m_strIdleAnim;
    public string m_strActiveAnim;
    public stAnimTime m_stTime;

    private float m_fTime;
    private float m_fIdleTime;
    private float m_fActiveTime;
    private AnimationClip m_IdleClip;
    private AnimationClip m_ActiveClip;
    private Animation m_Animation;

    private bool m_bIdle = true;

    // Use this for initialization
    void Start()
    {
        m_fTime = 0;
        m_bIdle = true;
        m_Animation = transform.gameObject.GetComponent<Animation>();
        m_IdleClip = m_Animation.GetClip(m_strIdleAnim);
        m_ActiveClip = m_Animation.GetClip(m_strActiveAnim);
        // Random.Range with integers leaves out the maximum, so min 2 and max 4 gives 2 or 3
        // loops. With a 1.5-second idle clip and a count of 3, idle lasts 4.5 seconds.
        m_fIdleTime = UnityEngine.Random.Range(m_stTime.iMinCount, m_stTime.iMaxCount) * m_IdleClip.length;
        m_fActiveTime = m_ActiveClip.length;

        m_Animation.Play(m_strIdleAnim);
    }
	
	// Update is called once per frame
	void Update () 
    {
        m_fTime += Time.deltaTime;

        if (m_bIdle)
        {
            if (m_fTime >= m_fIdleTime)
            {
                // Any time past the limit is discarded when the timer resets.
                m_fTime = 0;
                m_bIdle = false;
                m_Animation.Play(m_strActiveAnim);
            }
        }
        // This is a separate if, not an else, so a switch to active is tested again on the same
        // frame.
        if (!m_bIdle)
        {
            if (m_fTime >= m_fActiveTime)
            {
                m_fTime = 0;
                m_bIdle = true;
                m_fIdleTime = UnityEngine.Random.Range(m_stTime.iMinCount, m_stTime.iMaxCount) * m_IdleClip.length;
                m_Animation.Play(m_strIdleAnim);
            }
        }
	}
}
