/*
 * Restarts the Animators of an effect object from their default state each time it is shown.
 */
using UnityEngine;

public class AnimatorCtrl
{
    private Animator[] m_kAnimators;

    public AnimatorCtrl(GameObject kGo)
    {
        m_kAnimators = kGo.GetComponentsInChildren<Animator>(true);
    }

    public void Start()
    {
        foreach (Animator kAnimator in m_kAnimators)
        {
            kAnimator.enabled = true;
            kAnimator.Rebind();
        }
    }
}
