/*
 * Shows one NPC prefab at a set spot, but only while the main camera is within showDistance. Start
 * loads the prefab once and hides it. Each Update then compares the camera distance with that
 * range: it loads the prefab if it is near and absent, and switches renderers and the optional
 * function board when the camera crosses the range. Subclasses can override the distance, loading
 * and visibility steps to change where distance is measured and what hiding does.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;

class DynamicNPC : MonoBehaviour
{
    /// <summary>
    /// World position this object moves to when the prefab loads. The base distance check also
    /// measures from here.
    /// </summary>
    public Vector3 position = Vector3.zero;
    public float yRot = 0.0f;
    public float fScale = 1.0f;
    public string npcResource = string.Empty;
    /// <summary>
    /// Three space-separated sizes, for example "1 2 1" for a 1×2×1 box. When this is non-empty it
    /// replaces the capsule collider and the nav mesh obstacle.
    /// </summary>
    public string strBoxColliderSize = string.Empty;
    public float showDistance = 100.0f;
    /// <summary>
    /// The prefab loads only when this value is at most the current quality level cast to int.
    /// </summary>
    public int qualityLevel = 1;
    public int id = 0;
    public bool hasFakeShadow = false;
    public bool hasCollider = true;

    protected GameObject npcObject = null;
    protected Transform cachedCamera = null;
    protected Renderer[] cachedRenderers = null;
    protected bool visible = false;
    /// <summary>
    /// World-bounds height of the loaded prefab plus 0.5. The function board sits this high above
    /// the object.
    /// </summary>
    protected float height = 0.0f;

    //功能板
    protected GameObject functionBoard = null;

    void Start()
    {
        if (Camera.main != null)
        {
            cachedCamera = Camera.main.transform;
        }
        _LoadNPC();
        // Hides the prefab that _LoadNPC has just marked visible, so it first appears when Update
        // finds the camera in range.
        _SetVisibility(false);
        visible = false;
    }

    void Update()
    {
        //cachedCamera已经被Destroy
        if (cachedCamera == null)
        {
            if (Camera.main != null)
            {
                cachedCamera = Camera.main.transform;
            }
            else
            {
                return;
            }
        }

        // Compares squared values, so no square root is needed: a camera 50 units away gives 2500,
        // which is under 10000 for the default range of 100.
        float dist = _GetSqrDist();

        if (dist < showDistance * showDistance)
        {
            //当靠近时，如果NPC不存在则加载NPC
            if (npcObject == null)
            {
                // A failed load leaves npcObject null, so the load is tried again every frame
                // while the camera stays in range.
                _LoadNPC();
            }
            else if (!visible)
            {
                _SetVisibility(true);
            }
        }
        else
        {
            //远离时，如果NPC存在则Visible设为false
            if(npcObject != null && visible)
            {
                _SetVisibility(false);
            }
        }
    }

    protected virtual float _GetSqrDist()
    {
        return (cachedCamera.position - position).sqrMagnitude;
    }

    protected virtual GameObject _LoadNPC()
    {
        // For example, qualityLevel 2 with a current level of 1 returns null and adds nothing.
        if(qualityLevel > (int)QualityManager.Instance().GetQualityLevel())
        {
            return null;
        }
        if(string.IsNullOrEmpty(npcResource))
        {
            return null;
        }

        npcObject = ResourceMgr.SyncLoadResource(npcResource, true, false);
        if(npcObject == null)
        {
            return null;
        }

        gameObject.transform.position = position;
        gameObject.transform.rotation = Quaternion.Euler(0, yRot, 0);
        npcObject.transform.parent = gameObject.transform;
        npcObject.transform.localPosition = Vector3.zero;
        npcObject.transform.localRotation = Quaternion.identity;
        npcObject.transform.localScale = new Vector3(fScale, fScale, fScale);

        if (hasFakeShadow)
        {
            FakeShadow fakeShadow = npcObject.AddComponent<FakeShadow>();
            fakeShadow.m_eShadowType = ShadowPool.SHADOWTYPE.ST_ATTACH_FEET;
            fakeShadow.qualityLevel = QualityLevel.Medium;
            PlanarShadow planarShadow = PlanarShadows.EnableShadowOnGameObject(npcObject, true, QualityLevel.High);
            planarShadow.ShadowColor = new Color(0.2f, 0.2f, 0.2f, 0.4f);
            planarShadow.SHADOW_ATTITUDE_OFFSET = 0.05f;
        }

        if (!string.IsNullOrEmpty(strBoxColliderSize))
        {
            string[] boxSize = strBoxColliderSize.Split(' ');
            if(boxSize != null && boxSize.Length >= 3)
            {
                float sizeX = (float)Convert.ToDouble(boxSize[0], CultureInfo.InvariantCulture);
                float sizeY = (float)Convert.ToDouble(boxSize[1], CultureInfo.InvariantCulture);
                float sizeZ = (float)Convert.ToDouble(boxSize[2], CultureInfo.InvariantCulture);

                BoxCollider boxCollider = npcObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(sizeX, sizeY, sizeZ);

                npcObject.layer = 12;
                npcObject.tag = "NPC";
            }
        }
        else if (hasCollider)
        {
            // The collider sits on the scaled prefab, so its sizes are divided by fScale to stay
            // fixed in world units: with fScale 2 the local radius is 0.2, which is still 0.4 in
            // the world.
            float colliderScale = 1.0f / fScale;
            // radius and height
            // local center
            // 添加动态npc的寻路障碍
            CapsuleCollider capsuleCollider = npcObject.AddComponent<CapsuleCollider>();
            capsuleCollider.radius = 0.4f * colliderScale;
            capsuleCollider.height = 2.5f * colliderScale;
            capsuleCollider.center = colliderScale * new Vector3(0.0f, 0.9f, 0.0f);

            NavMeshObstacle navMeshObstacle = npcObject.AddComponent<NavMeshObstacle>();
            navMeshObstacle.shape = NavMeshObstacleShape.Capsule;
            navMeshObstacle.radius = 0.4f * colliderScale;
            navMeshObstacle.height = 2.5f * colliderScale;
            navMeshObstacle.carving = true;
            // Carving starts only after the obstacle has stayed within 0.1 units of its place for
            // 0.1 seconds.
            navMeshObstacle.carveOnlyStationary = true;
            navMeshObstacle.carvingMoveThreshold = 0.1f;
            navMeshObstacle.carvingTimeToStationary = 0.1f;
            npcObject.layer = 12;
            npcObject.tag = "NPC";
        }

        // set cachedRender
        cachedRenderers = npcObject.GetComponentsInChildren<Renderer>();
        visible = true;

        height = UnityTools.CalcWorldBound(npcObject).size.y + 0.5f;
        // A board added before the prefab existed was placed at height 0. It is raised and shown
        // here.
        if(functionBoard != null)
        {
            functionBoard.transform.localPosition = new Vector3(0.0f, height, 0.0f);
            functionBoard.SetActive(true);
        }

        return npcObject;
    }

    protected virtual void _SetVisibility(bool vis)
    {
        // Update reads this flag so that it switches visibility only when the camera crosses
        // showDistance.
        visible = vis;
        if(cachedRenderers != null)
        {
            for (int i = 0, icnt = cachedRenderers.Length; i < icnt; ++i)
            {
                cachedRenderers[i].enabled = vis;
            }
        }

        if (functionBoard != null)
        {
            functionBoard.SetActive(vis);
        }
    }

    public void AddFunctionBoard(string functionBoardTex)
    {
        if(functionBoardTex != string.Empty)
        {
            functionBoard = ResourceMgr.SyncLoadResource("Scene/FunctionBoard/function_board_prefab", true, true);
            if(functionBoard == null)
            {
                return;
            }

            MeshRenderer renderer = functionBoard.GetComponentInChildren<MeshRenderer>();
            if(renderer != null)
            {
                renderer.material.mainTexture = ResourceMgr.SyncLoadResource<Texture>(functionBoardTex, false, false);
            }

            functionBoard.transform.parent = gameObject.transform;
            // Uses the current height, which stays 0 until the prefab loads.
            functionBoard.transform.localPosition = new Vector3(0.0f, height, 0.0f);
            functionBoard.transform.localRotation = Quaternion.identity;
            functionBoard.transform.localScale = Vector3.one;

            // A board added while the NPC is hidden starts hidden as well.
            if (!visible)
            {
                functionBoard.SetActive(false);
            }
        }
    }

    public void RemoveFunctionBoard()
    {
        if(functionBoard != null)
        {
            GameObject.Destroy(functionBoard);
            functionBoard = null;
        }
    }
}
