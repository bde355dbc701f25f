/*
 * A DynamicNPC whose prefab walks a spline path. Loading plays the patrol animation and adds a
 * PathPatrol. Distance is then measured from the moving prefab, and hiding pauses the patrol.
 */
using UnityEngine;

class DynamicPatrolNPC : DynamicNPC
{
    public string npcPatrolPathResource = string.Empty;
    public float patrolOffset = 0.0f;
    public float patrolInterval = 0.0f;
    public float patrolSpeed = 0.1f;
    public string patrolAnimation = string.Empty;
    private PathPatrol pathPatrol = null;

    protected override float _GetSqrDist()
    {
        if (npcObject == null)
        {
            if (pathPatrol == null)
            {
                // pathPatrol is set only by a load, so before the first load the distance comes
                // from the configured position.
                return base._GetSqrDist();
            }
            else
            {
                // Otherwise the distance is taken from the first node of the spline.
                return (cachedCamera.position - pathPatrol.GetPathPos()).sqrMagnitude;
            }
        }
        else
        {
            return (cachedCamera.position - npcObject.transform.position).sqrMagnitude;
        }
    }

    protected override GameObject _LoadNPC()
    {
        GameObject go = base._LoadNPC();
        if (go != null)
        {
            AnimationQueuer animQueuer = go.GetComponentInChildren<AnimationQueuer>();
            if (animQueuer != null)
            {
                animQueuer.enabled = false;
            }

            Animation anim = go.GetComponentInChildren<Animation>();
            // No animation is played when patrolAnimation is empty.
            if (anim != null && patrolAnimation != string.Empty)
            {
                anim.Play(patrolAnimation);
            }

            pathPatrol = go.AddComponent<PathPatrol>();
            if (pathPatrol != null)
            {
                pathPatrol.SetPath(npcPatrolPathResource, patrolSpeed, patrolOffset, patrolInterval);
            }
        }

        return go;
    }

    protected override void _SetVisibility(bool vis)
    {
        base._SetVisibility(vis);

        if (pathPatrol != null)
        {
            // A hidden NPC stops moving along its path and carries on when it is shown again.
            pathPatrol.SetPaused(!vis);
        }
    }
}
