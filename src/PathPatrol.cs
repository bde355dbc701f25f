/*
 * Moves its object along a spline loaded from a resource, with a pause between laps. SetPath adds
 * a SplineAnimator and sets one lap to 1/speed seconds. Update then hides the object after each
 * lap and restarts it once interval more seconds have passed. SetPaused stops both the timer and
 * the animator.
 */
using UnityEngine;

class PathPatrol : MonoBehaviour
{
    public string patrolPath;
    public float speed = 1.0f;
    public float offset = 0.0f;
    private float passedTime = 0.0f;
    private float totalTime = 0.0f;
    public float interval = 0.0f;

    private Spline splinePath = null;
    private SplineAnimator splineAnimator = null;
    private Renderer[] cachedRenderers = null;

    private bool paused = false;

	void Update()
    {
        if (paused || splineAnimator == null || splinePath == null) return;
        passedTime += Time.deltaTime;
        // Example: speed 0.1 gives a 10 s lap. With interval 3 the object is hidden from 10 s to
        // 13 s and then restarts. With interval 0 this branch never holds, and the restart comes
        // right after the lap.
        if (passedTime > totalTime && passedTime < totalTime + interval)
        {
            if (splineAnimator.enabled)
            {
                _EnableSplineAnimator(false);
            }
        }
        if (passedTime >= totalTime + interval)
        {
            _EnableSplineAnimator(true);
            // Resets the animator's own clock too, so the next lap starts at the beginning of the
            // spline.
            splineAnimator.passedTime = 0.0f;
            passedTime = 0.0f;
        }
    }

    public Vector3 GetPathPos()
    {
        if(splinePath != null && splinePath.splineNodesArray.Count > 0)
        {
            return splinePath.splineNodesArray[0].Position;
        }
        else
        {
            // With no loaded path this returns a fallback point far from the origin, so
            // DynamicPatrolNPC's distance check keeps the NPC out of range.
            return new Vector3(-1000.0f, -10000.0f, -10000.0f);
        }
    }

    private void _EnableSplineAnimator(bool enabled)
    {
        if (splineAnimator != null)
        {
            splineAnimator.enabled = enabled;

            for(int i = 0, icnt = cachedRenderers.Length; i < icnt; ++i)
            {
                cachedRenderers[i].enabled = enabled;
            }
        }
    }

    public void SetPaused(bool pause)
    {
        paused = pause;
        if(splineAnimator != null)
        {
            splineAnimator.enabled = !pause;
        }
    }

    public void SetPath(string pathResource, float speed, float offset, float interval)
    {
        patrolPath = pathResource;
        this.speed = speed;
        this.offset = offset;
        this.interval = interval;

        GameObject patrolObj = ResourceMgr.SyncLoadResource(patrolPath, true, false);
        if (patrolObj == null)
        {
            Debug.LogError("Path Load Failed! The GameObject will not patrol along the path!");
            // When this fails the component disables itself, so Update never runs.
            enabled = false;
            return;
        }
        // The path object goes under this object's parent at the world origin, so it does not move
        // with the object that patrols it.
        patrolObj.transform.parent = transform.parent;
        patrolObj.transform.position = Vector3.zero;
        patrolObj.transform.rotation = Quaternion.identity;

        splinePath = patrolObj.GetComponent<Spline>();
        if (splinePath == null)
        {
            Debug.LogError(string.Format("Can't find SplinePath component in {0}! The GameObject will not patrol along the path!", patrolPath));
            enabled = false;
            return;
        }

        splineAnimator = gameObject.AddComponent<SplineAnimator>();
        if (splineAnimator != null)
        {
            splineAnimator.speed = speed;
            splineAnimator.offSet = offset;
            splineAnimator.spline = splinePath;
            // One lap takes 1/speed seconds. A speed of 0 makes this infinite, so the lap never
            // ends.
            totalTime = 1.0f / speed;
        }
        else
        {
            Debug.LogError(string.Format("Can't Add splineAnimator component on {0}! The GameObject will not patrol along the path!", patrolPath));
            enabled = false;
            return;
        }

        cachedRenderers = gameObject.GetComponentsInChildren<Renderer>(true);
        // Negative intervals are clamped to 0.
        this.interval = Mathf.Max(interval, 0.0f);
        passedTime = 0.0f;
    }
}
