/*
 * Plays the listed clips of its object's Animation one after another, in a loop (an NPC's idle
 * moves). DynamicPatrolNPC disables it so that the patrol animation keeps playing.
 */
using UnityEngine;

public class AnimationQueuer : MonoBehaviour
{
    public string[] m_arClips = new string[0];

    private Animation m_kAnim;
    private int m_nIndex = 0;

    void Start()
    {
        m_kAnim = GetComponent<Animation>();
    }

    void Update()
    {
        if (m_kAnim == null || m_arClips.Length == 0 || m_kAnim.isPlaying)
        {
            return;
        }
        m_kAnim.Play(m_arClips[m_nIndex]);
        m_nIndex = (m_nIndex + 1) % m_arClips.Length;
    }
}
