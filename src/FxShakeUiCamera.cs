/*
 * Claims the static IsShaking flag when enabled. Each frame it copies its own local position and
 * rotation into static properties for other code to read, and it releases the flag on disable. A
 * second instance logs an error and stays idle.
 */
using UnityEngine;

class FxShakeUiCamera : MonoBehaviour
{
    private bool _shakeEnabled;

    public static bool IsShaking { get; private set; }
    public static Vector3 ShakeLocalPosotion { get; private set; }
    public static Quaternion ShakeLocalRotation { get; private set; }

    void OnEnable()
    {
        if (IsShaking)
        {
            Debug.LogError("More than one FxShakeUiCamera is running!");
            return;
        }

        IsShaking = true;
        _shakeEnabled = true;
        ShakeLocalPosotion = Vector3.zero;
        ShakeLocalRotation = Quaternion.identity;
    }

    void Update()
    {
        if (!_shakeEnabled)
            return;

        ShakeLocalPosotion = gameObject.transform.localPosition;
        ShakeLocalRotation = gameObject.transform.localRotation;
    }

    void OnDisable()
    {
        // Only the instance that claimed the flag clears it, and claims it again when enabled.
        if (_shakeEnabled)
        {
            IsShaking = false;
            _shakeEnabled = false;
        }
    }
}
