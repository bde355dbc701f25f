/*
 * Plays a camera-shake AnimationClip on its own GameObject after `_delayTime`. It publishes the
 * sampled local position and rotation through static properties for other code to read. The static
 * IsShaking flag lets only one instance shake at a time. OnEnable resets the timers so the object
 * can be replayed.
 */
using UnityEngine;

class FxShakeCamera : MonoBehaviour
{
    public AnimationClip _animation;
    public float _delayTime;

    private float _elapseTime;
    private bool _finished;
    private bool _started;

    public static bool IsShaking { get; private set; }
    public static Vector3 ShakeLocalPosotion { get; private set; }
    public static Quaternion ShakeLocalRotation { get; private set; }

    void Update()
    {
        if (!_finished && _animation != null)
        {
            _elapseTime += Time.deltaTime;
            // The start frame only claims the flag and publishes an identity pose; sampling begins
            // on the next frame.
            if (!_started && _elapseTime > _delayTime)
            {
                // While another instance is shaking, this one retries every frame. If it starts
                // after its own end time, the end check finishes it on the following frame.
                if (IsShaking)
                {
                    Debug.LogWarning("More than one FxShakeCamera is running!");
                    return;
                }
                IsShaking = true;
                ShakeLocalPosotion = Vector3.zero;
                ShakeLocalRotation = Quaternion.identity;
                _started = true;
                return;
            }

            // The end is measured from enable time, so a shake that started late is cut short.
            if (_elapseTime >= _delayTime + _animation.length)
            {
                IsShaking = false;
                _finished = true;
                return;
            }

            if (!_started)
                return;

            _animation.SampleAnimation(gameObject, _elapseTime - _delayTime);
            ShakeLocalPosotion = gameObject.transform.localPosition;
            ShakeLocalRotation = gameObject.transform.localRotation;
        }
    }

    void OnEnable()
    {
        _elapseTime = 0;
        _finished = false;
        _started = false;
    }

    void OnDisable()
    {
        // Only an instance that claimed the flag and had not yet finished clears it, so a waiting
        // instance never cancels another's shake.
        if (_started && !_finished)
        {
            IsShaking = false;
        }
    }
}
