/*
 * Sits on an animated model; the clip's animation event calls OnAnimationEvent, which tells the
 * listeners of `events` (e.g. BulletThrow at the end of the throw).
 */
using UnityEngine;

public class AnimationEventBroadcaster : MonoBehaviour
{
    public delegate void AnimationEventHandler();

    public event AnimationEventHandler events;

    public void OnAnimationEvent()
    {
        if (events != null)
        {
            events();
        }
    }
}
