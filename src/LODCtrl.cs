/*
 * Enables or disables every child renderer depending on whether the object is within `showDist` of
 * the camera tagged MainCamera, checked in LateUpdate. A static switch shared by all instances
 * starts off, so nothing is culled until EnableLOD is called, unless no Game instance exists.
 */
using UnityEngine;

public class LODCtrl : MonoBehaviour
{
    /** 角色的Transform */
    private Transform cachedTransform;
    /** 相机的Transform */
    private Transform cachedCameraTransform;

    /**角色的Renderer */
    private Renderer[] renderers;

    /**视野距离 */
    public float showDist = 10;

    /**记录角色的显示状态 */
    private bool currentState = true;

    /// <summary>
    /// Starts false, so culling stays off by default while a Game instance exists.
    /// </summary>
    private static bool S_ENABLED = false;

    public static void DisableLOD()
    {
        S_ENABLED = false;
    }

    public static void EnableLOD()
    {
        S_ENABLED = true;
    }

    void Start()
    {
        GameObject mainCameraGo = GameObject.FindGameObjectWithTag("MainCamera");
        if (mainCameraGo != null)
        {
            cachedCameraTransform = mainCameraGo.transform;
        }
        
        cachedTransform = transform;

        // Renderers are gathered once; ones added later are never toggled.
        renderers = GetComponentsInChildren<Renderer>();
    }

    void LateUpdate()
    {
        if (!S_ENABLED)
        {
            if (Game.Instance() != null)
            {
                return;
            }
        }

        if (null == cachedCameraTransform)
        {
            return;
        }

        Vector3 V3Vect = cachedTransform.position - cachedCameraTransform.position;
        // Uses squared distances. For example, with showDist 10, an object 12 units away gives 144
        // - 100 > 0, so it is hidden.
        if (V3Vect.sqrMagnitude - showDist * showDist < 0)
        {
            // Renderers change only when visibility flips, so a renderer switched elsewhere keeps
            // that state until the next flip.
            if (currentState == false)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].enabled = true;
                }
            }
            currentState = true;
        }
        else
        {
            if (currentState == true)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].enabled = false;
                }
            }
            currentState = false;
        }
    }

}
