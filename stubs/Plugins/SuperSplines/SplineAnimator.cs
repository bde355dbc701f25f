// Stand-in for the SuperSplines plug-in's SplineAnimator: moves its object along a spline, the
// parameter passedTime * speed + offSet wrapped as wrapMode says (Loop, PingPong, else clamped),
// facing the direction of travel.
using UnityEngine;

public class SplineAnimator : MonoBehaviour
{
    public Spline spline;
    public WrapMode wrapMode = WrapMode.Once;
    public float speed = 1f;
    public float offSet = 0f;
    public float passedTime = 0f;

    void Update()
    {
        passedTime += Time.deltaTime;
        if (spline == null)
        {
            return;
        }
        float param = passedTime * speed + offSet;
        switch (wrapMode)
        {
            case WrapMode.Loop:
                param = Mathf.Repeat(param, 1f);
                break;
            case WrapMode.PingPong:
                param = Mathf.PingPong(param, 1f);
                break;
            default:
                param = Mathf.Clamp01(param);
                break;
        }
        Vector3 position = spline.GetPositionOnSpline(param);
        Vector3 direction = position - transform.position;
        transform.position = position;
        if (direction.sqrMagnitude > 1e-8f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
