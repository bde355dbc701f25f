/*
 * Static helpers for a Unity scene, grouped by concern: hierarchy helpers that attach, search and
 * relayer GameObjects; bounds helpers that merge renderer or mesh bounds; mouse picking that casts
 * a ray from Camera.main through Input.mousePosition against physics layers or a horizontal plane;
 * and camera maths built on one formula, the point where a ray from a position meets the plane y =
 * height. The picking and UI conversion methods read Camera.main on every call, and when it is
 * missing they return a zero vector, with false where they report success. The reflection helpers
 * resolve types and read or write members by name. No state is kept apart from one shared marker
 * position.
 */
using UnityEngine;
using System.Collections.Generic;


internal static class UnityTools
{
    /// <summary>
    /// Add a child game object with specific prefab object.
    /// </summary>
    static public GameObject AddChild(GameObject parent)
    {
        // The new object starts at the scene root, so with a null parent it is returned there with
        // its default transform.
        GameObject go = new GameObject();

        if (parent != null)
        {
            // Local position, rotation and scale are reset after parenting so the child sits
            // exactly on the parent's pivot. It also takes the parent's layer, so layer-masked
            // raycasts and cameras treat it like the parent.
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// Reparents the given object itself rather than a copy, resetting its local transform and
    /// layer to match the parent. If either argument is null nothing changes and prefab is returned
    /// as passed.
    /// </summary>
    static public GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab != null && parent != null)
        {
            Transform t = prefab.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            prefab.layer = parent.layer;
        }
        return prefab;
    }

    /// <summary>
    /// Find a child game object.
    /// </summary>
    static public GameObject FindChild(GameObject go, string path)
    {
        if (go == null || path == null)
            return null;
        // Both separators split the path, so "Body/Head" and "Body.Head" each walk two levels, and
        // a child whose own name contains a dot cannot be reached.
        string[] separaters = new string[] { "/", "." };
        string[] arrTmp = path.Split(separaters, System.StringSplitOptions.None);
        GameObject findGo = go;
        // Each segment is looked up only among the direct children of the previous match, so the
        // first missing segment ends the walk with null.
        for (int i = 0; i < arrTmp.Length; i++)
        {
            Transform trans = findGo.transform.Find(arrTmp[i]);
            if (trans == null)
                return null;
            findGo = trans.gameObject;
        }
        return findGo;
    }

    // Recursively find a child gameObject
    public static GameObject FindRecursive(GameObject go, string name)
    {
        // Direct children are checked before any grandchild, so a match one level down wins over a
        // deeper one. Otherwise the search goes depth first in child index order and stops at the
        // first subtree that yields a match.
        Transform trans = go.transform.Find(name);
        if (trans != null)
            return trans.gameObject;
        GameObject res = null;
        Transform child = go.transform;
        for (int i = 0, imax = child.childCount; i < imax; ++i)
        {
            Transform trChild = child.GetChild(i);
            res = FindRecursive(trChild.gameObject, name);
            if (res != null)
                break;
        }
        return res;
    }

    /// <summary>
    /// Calculate the world bounds of the object.
    /// </summary>
    static public Bounds CalcWorldBound(GameObject go)
    {
        // The first renderer seeds the result rather than being encapsulated into the default
        // Bounds, which would stretch the box to include the world origin. With no renderers the
        // default Bounds, centred at zero with zero size, is returned.
        bool isFirstCalced = true;
        Bounds ret = new Bounds();
        // GetComponentsInChildren includes go itself and, called without arguments, skips inactive
        // children.
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        // Choose the first renderer not NULL.
        foreach (Renderer renderer in renderers)
        {
            if (isFirstCalced)
            {
                isFirstCalced = false;
                ret = renderer.bounds;
            }
            else
                ret.Encapsulate(renderer.bounds);
        }
        return ret;
    }

    /// <summary>
    /// Calculate the local bounds of the object.
    /// </summary>
    static public Bounds CalcLocalBound(GameObject go)
    {
        bool isFirstCalced = true;
        Bounds ret = new Bounds();
        // Mesh bounds are in each mesh's own space and no transform is applied to them, so the
        // merged box describes go's space only when the meshes have no offset, rotation or scale
        // relative to it.
        MeshFilter[] renderers = go.GetComponentsInChildren<MeshFilter>();
        // Choose the first renderer not NULL.
        foreach (MeshFilter renderer in renderers)
        {
            // Filters without a mesh are skipped and cannot seed the result; if none has a mesh,
            // the default Bounds is returned.
            if (renderer.mesh != null)
            {
                if (isFirstCalced)
                {
                    isFirstCalced = false;
                    ret = renderer.mesh.bounds;
                }
                else
                    ret.Encapsulate(renderer.mesh.bounds);
            }
        }
        return ret;
    }

    /// <summary>
    /// Pause or resume the named animation on all the child animations.
    /// </summary>
    public static void PauseAnimation(GameObject go, string name, bool isPause)
    {
        // Every Animation under go, including one on go itself, is affected.
        Animation[] animations = go.GetComponentsInChildren<Animation>();
        for (int i = 0; i < animations.Length; i++)
        {
            // The indexer yields null when that component has no clip with this name, so such
            // components are skipped.
            AnimationState state = animations[i][name];
            if (state != null)
            {
                // Play makes the clip the active state; disabling the state then holds it at its
                // current time, and enabling it lets it run on.
                animations[i].Play(name);
                state.enabled = !isPause;
            }
        }
    }

    // recursively set the layer mask to all the child game objects.
    static public void SetLayerRecursively(GameObject go, int layer)
    {
        // The layer is set on go before descending depth first, so every object in the subtree
        // ends with the same layer.
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0, imax = t.childCount; i < imax; ++i)
        {
            Transform child = t.GetChild(i);
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Collects each distinct sharedMaterial in array order, returning null for a null or empty
    /// array. Duplicates are found by reference with a linear scan, so the cost grows with the
    /// number of renderers times the number of distinct materials.
    /// </summary>
    public static Material[] FindAllSharedMaterials(Renderer[] renderers)
    {
        if (renderers == null || renderers.Length == 0)
            return null;

        List<Material> ltMaterials = new List<Material>();
        for (int i = 0, imax = renderers.Length; i < imax; ++i)
        {
            // A null entry ends the scan, so renderers after it contribute nothing.
            if (renderers[i] == null)
                break;
            bool isprocess = true;
            // Only sharedMaterial, the first material slot, is read, so other slots of a renderer
            // are not collected.
            var curMtl = renderers[i].sharedMaterial;
            for (int j = 0, jmax = ltMaterials.Count; j < jmax; ++j)
            {
                if (ltMaterials[j] == curMtl)
                {
                    isprocess = false;
                    break;
                }
            }
            if (isprocess)
                ltMaterials.Add(curMtl);
        }
        return ltMaterials.ToArray();
    }

    /// <summary>
    /// Get the current picked navmesh position. (It's not the position of the navmesh sample.)
    /// </summary>
    public static bool GetPickByNavMesh(out Vector3 kPick, EnumDefines.ELayer pickLayer = EnumDefines.ELayer.CityTerrainPick)
    {
        // Without a main camera there is no ray to cast, so the pick fails with a zero vector.
        if (Camera.main == null)
        {
            kPick = Vector3.zero;
            return false;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The enum value is used as a layer index and turned into a one-bit mask. For example,
        // index 9 gives 1 << 9 = 512, so only colliders on that single layer are hit.
        int mask = 1 << (int)pickLayer;
        RaycastHit hit;
        // Hits more than 100 units from the camera are ignored. hit.point is the collider surface
        // point, not a navmesh-sampled position.
        if (Physics.Raycast(ray, out hit, 100f, mask))
        {
            kPick = hit.point;
            return true;
        }
        kPick = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Get the current picked npc and its picked position.
    /// </summary>
    public static bool GetPickByNpc(out Vector3 kPick, out GameObject kNpc)
    {
        if (Camera.main == null)
        {
            kPick = Vector3.zero;
            kNpc = null;
            return false;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Only colliders on layer 12 are tested, giving the mask 1 << 12 = 4096.
        int mask = 1 << 12;
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100f, mask))
        {
            kPick = hit.point;
            // The returned object is the one holding the hit collider, which may be a child of the
            // object the caller treats as the target.
            kNpc = hit.collider.gameObject;
            return true;
        }
        kPick = Vector3.zero;
        kNpc = null;
        return false;
    }

    /// <summary>
    /// Gets the picked game object.
    /// </summary>
    /// <returns>
    /// The picked game object.
    /// </returns>
    /// <param name='layer'>
    /// Layer. cloud layer pick is more precise, just choose that one.
    /// </param>
    public static bool GetPickedGameObject(int layer, out GameObject go)
    {
        if (Camera.main == null)
        {
            go = null;
            return false;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        int mask = 1 << layer;
        RaycastHit hit;
        // This cast reaches 1000 units, ten times the range of the other pick methods.
        if (Physics.Raycast(ray, out hit, 1000f, mask))
        {
            go = hit.collider.gameObject;
            return true;
        }
        go = null;
        return false;
    }

    /// <summary>
    /// Get the current picked vertical plane position.
    /// </summary>
    public static bool GetPickByPlane(out Vector3 kPick, float planeHeight = 0f)
    {
        if (Camera.main == null)
        {
            kPick = Vector3.zero;
            return false;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The plane has normal up and passes through height planeHeight, so it is the horizontal
        // plane y = planeHeight.
        Plane verticalPlane = new Plane(Vector3.up, new Vector3(0f, planeHeight, 0f));
        float dis;
        // Raycast fails when the ray is parallel to the plane or the plane lies behind the ray,
        // for example when the mouse ray aims above the horizon over a plane below the camera.
        if (verticalPlane.Raycast(ray, out dis))
        {
            // dis is the distance along the ray's unit direction, so this is the point where the
            // ray meets the plane.
            kPick = ray.origin + ray.direction * dis;
            return true;
        }
        kPick = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Gets the focal position.
    /// </summary>
    public static Vector3 CalFocalPos(Camera camera, float yPlaneHeight = 0f)
    {
        Vector3 dir_foward = camera.transform.forward;
        Vector3 pos = camera.transform.position;
        // Solves pos.y + t * dir.y = yPlaneHeight for t. A camera at y = 10 with forward (0, -0.5,
        // 0.866) gives t = 20 and the point (x, 0, z + 17.32). A level forward divides by zero and
        // gives non-finite components, and an upward forward gives a point behind the camera.
        return (pos.y - yPlaneHeight) / -dir_foward.y * dir_foward + pos;
    }

    /// <summary>
    /// Calculates the camera intersect size on the fix of y plane.
    /// </summary>
    public static Vector2 CalFrustumIntersectSize(Camera camera, float yPlaneHeight = 0f)
    {
        // Width is measured between the plane points of the rays through the left and right edge
        // middles of the viewport. Height is measured between the bottom-right and top-right
        // corner rays. All four are intersected with the plane y = yPlaneHeight.
        Ray ray = camera.ViewportPointToRay(new Vector3(0, 0.5f, 0));
        Vector3 nearmid = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);
        ray = camera.ViewportPointToRay(new Vector3(1, 0.5f, 0));
        Vector3 farmid = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        ray = camera.ViewportPointToRay(new Vector3(1, 0f, 0));
        Vector3 nearbot = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);
        ray = camera.ViewportPointToRay(new Vector3(1, 1f, 0));
        Vector3 fartop = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        return new Vector2((farmid - nearmid).magnitude, (nearbot - fartop).magnitude);
    }

    /// <summary>
    /// Calculates the intersect plane box with camera's frustum.
    /// </summary>
    public static Bounds CalFrustumIntersectPlaneBox(Camera camera, float yPlaneHeight = 0)
    {
        // Viewport (0,0), (0,1), (1,0) and (1,1) are the bottom-left, top-left, bottom-right and
        // top-right corners, and each corner ray is intersected with the plane.
        Ray ray = camera.ViewportPointToRay(new Vector3(0, 0, 0));
        // Only the ray direction is used, starting from the camera position; for a perspective
        // camera every viewport ray passes through that position, so the plane points are the
        // same.
        Vector3 topleft = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        Bounds retbox = new Bounds();
        // Seeding min and max with the first corner avoids encapsulating the default box at the
        // origin. The result is the axis-aligned box around the four plane points, with zero
        // height because all share y = yPlaneHeight.
        retbox.SetMinMax(topleft, topleft);

        ray = camera.ViewportPointToRay(new Vector3(0, 1, 0));
        retbox.Encapsulate(CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight));

        ray = camera.ViewportPointToRay(new Vector3(1, 0, 0));
        retbox.Encapsulate(CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight));

        ray = camera.ViewportPointToRay(new Vector3(1, 1, 0));
        retbox.Encapsulate(CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight));

        return retbox;
    }

    /// <summary>
    /// Calculates the intersect corners with camera's frustum.
    /// </summary>
    public static Vector3[] CalFrustumIntersectCorners(Camera camera, float yPlaneHeight = 0)
    {
        // Corners are stored in the order the box method visits them: 0 bottom-left, 1 top-left, 2
        // bottom-right and 3 top-right in viewport terms.
        Vector3[] frustumCorners = new Vector3[4];

        Ray ray = camera.ViewportPointToRay(new Vector3(0, 0, 0));
        frustumCorners[0] = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        ray = camera.ViewportPointToRay(new Vector3(0, 1, 0));
        frustumCorners[1] = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        ray = camera.ViewportPointToRay(new Vector3(1, 0, 0));
        frustumCorners[2] = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        ray = camera.ViewportPointToRay(new Vector3(1, 1, 0));
        frustumCorners[3] = CalInsectionPosition(camera.transform.position, ray.direction, yPlaneHeight);

        return frustumCorners;
    }

    /// <summary>
    /// Gets the insection position in particular y plane.
    /// </summary>
    public static Vector3 CalInsectionPosition(Vector3 pos, Vector3 dir, float yPlaneHeight = 0f)
    {
        // With t = (pos.y - yPlaneHeight) / -dir.y, pos + t * dir lies on the plane. dir need not
        // be unit length because t scales with it, and dir.y = 0 divides by zero.
        return (pos.y - yPlaneHeight) / -dir.y * dir + pos;
    }

    /// <summary>
    /// Gets the focal position by specify the position, rotation and particular y plane.
    /// </summary>
    public static Vector3 CalFocalPos(Vector3 pos, Vector3 eulerRot, float yPlaneHeight = 0f)
    {
        // Forward comes from rotating Vector3.forward by the Euler angles. A pitch of 30 degrees
        // gives forward y = -0.5, so a position 10 above the plane yields a focal point 20 units
        // along forward.
        Vector3 dir_foward = (Quaternion.Euler(eulerRot) * Vector3.forward);
        return (pos.y - yPlaneHeight) / -dir_foward.y * dir_foward + pos;
    }
    
    /// <summary>
    /// Calculates the camera position by a focal position and planeoffset.
    /// </summary>
    public static Vector3 CalPosByFocalPos(Transform trans , Vector3 focalPos, float planeOffset)
    {
        Vector3 CamDir = trans.forward;
        // Inverts CalFocalPos. With forward y = -0.5 and planeOffset = 10 the factor is -20, so
        // the result lies 20 units back along forward and 10 above the focal point; a level
        // forward divides by zero.
        return focalPos + planeOffset / CamDir.y * CamDir;
    }

    /// <summary>
    /// Calculates the camera position by a focal position and planeoffset.
    /// </summary>
    public static Vector3 CalPosByFocalPos(Vector3 eulerRot, Vector3 focalPos, float planeOffset)
    {
        // Same as the Transform overload, but forward is taken from Euler angles, so a position
        // can be computed for a rotation no transform has yet.
        Vector3 CamDir = (Quaternion.Euler(eulerRot) * Vector3.forward);
        return focalPos + planeOffset / CamDir.y * CamDir;
    }

    /// <summary>
    /// Given the specified world position value, calculate a world position relative to the specified camera.
    /// </summary>
    static public Vector3 GetUIPosition(Vector3 world_pos)
    {
        // The main camera must exist and be enabled, and a UI camera must be set. Otherwise the
        // zero vector is returned, which callers cannot tell apart from a real result at the
        // origin.
        if (Camera.main != null && Camera.main.enabled && Game.Instance().UiCamera != null)
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(world_pos);
            // Zeroing the screen depth places the result at zero distance from the UI camera
            // rather than at the world point's depth.
            pos.z = 0;
            return Game.Instance().UiCamera.ScreenToWorldPoint(pos);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Given the specified world position value, calculate a world position relative to the specified camera.
    /// </summary>
    static public Vector3 GetViewportPosition(Vector3 world_pos)
    {
        if (Camera.main != null && Camera.main.enabled)
        {
            // The result's x and y run from 0 to 1 across the view, and z is the distance in world
            // units in front of the camera. The zero fallback is also a valid viewport value.
            return Camera.main.WorldToViewportPoint(world_pos);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Given the specified world position value, calculate a world position relative to the specified camera.
    /// </summary>
    static public Vector3 GetClampedUIPosition(Vector3 world_pos, Rect viewportRectBound)
    {
        // Converts only when the main camera is enabled and NGUI's UICamera.currentCamera is set.
        if (Camera.main != null && Camera.main.enabled && UICamera.currentCamera != null)
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(world_pos);
            pos.z = 0;

            Vector3 viewportPos = UICamera.currentCamera.ScreenToViewportPoint(pos);
            // Clamping in viewport space keeps the point inside the given fraction of the screen:
            // with a rect from 0.1 to 0.9 on both axes, a viewport x of 1.2 becomes 0.9.
            viewportPos.x = Mathf.Clamp(viewportPos.x, viewportRectBound.xMin, viewportRectBound.xMax);
            viewportPos.y = Mathf.Clamp(viewportPos.y, viewportRectBound.yMin, viewportRectBound.yMax);
            return UICamera.currentCamera.ViewportToWorldPoint(viewportPos);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Calcs the relative postion from child to parent. if parent and child not in the same hierarchy, return values is the child's world position.
    /// </summary>
    static public Vector3 CalcRelativePostion(Transform parent, Transform child)
    {
        if (parent == child)
            return Vector3.zero;

        Vector3 pos = child.localPosition;
        Transform trans = child;
        while (trans != parent)
        {
            trans = trans.parent;
            if (trans == null || trans == parent)
                break;
            // Each step maps pos into the next parent's space by scaling with that transform's
            // localScale and adding its localPosition; rotation is not applied. The given parent's
            // own scale and offset are left out: child (1,0,0) under a transform with scale 2 at
            // local (3,0,0) gives (1,0,0) relative to that transform and (5,0,0) relative to its
            // parent. If parent is not an ancestor, the walk ends at the root.
            pos = Vector3.Scale(trans.localScale, pos) + trans.localPosition;
        }
        return pos;
    }

    /// <summary>
    /// Gets the random position from particular target.
    /// </summary>
    private static Vector3 GetRandomPositionFromPoint(Vector3 pointPos, Vector3 orientation, float angle, float radius, float fValidNpcInteractDistance = 1.8f)
    {
        // A negative angle is made positive, so -60 and 60 both give an offset between -30 and 30.
        if (angle < 0)
            angle *= -1;

        float fAngle = Random.Range(-angle / 2, angle / 2);
        // With the default 1.8, the radius falls between 0.7 and 1.7.
        float fRadius = Random.Range(0.7f, fValidNpcInteractDistance-0.1f);

        Vector3 result = Vector3.zero;
        Vector2 vAxis = new Vector2(orientation.x, orientation.z);
        // Vector2.Angle gives 0 to 180 degrees, so headings with negative z are mirrored into 180
        // to 360: orientation (0, 0, -1) gives 90 and then 270.
        float fCurAngle = Vector2.Angle(Vector2.right, vAxis);
        if (vAxis.y < 0)
        {
            fCurAngle = 360 - fCurAngle;
        }
        float fResultAngle = fCurAngle + fAngle;

        // Only x and z are set from the heading plus the random offset; result.y is always 0
        // whatever pointPos.y is.
        result.x = pointPos.x + fRadius * Mathf.Sin(fResultAngle);
        result.z = pointPos.z + fRadius * Mathf.Cos(fResultAngle);
        return result;
    }

    /// <summary>
    /// Gets the random position around unity transform.
    /// </summary>
    public static Vector3 GetRandomPositionAroundTarget(Transform target, float fValidNpcInteractDistance = 1.8f)
    {
        // In target space, the forward component is 0.5 to 1. The sideways component is the
        // difference of two independent 0 to 1 samples, so it runs from -1 to 1 and clusters near
        // 0. The point therefore lies in front of the target.
        Vector3 direction = target.TransformDirection(Random.Range(0.5f, 1f) * Vector3.forward + Random.Range(0f, 1f) * Vector3.left + Random.Range(0f, 1f) * Vector3.right);
        // The direction is not normalised, so the final distance is its length times a factor of
        // 0.7 to 1.7 with the default; length 1 and factor 1.2 place the point 1.2 away. y changes
        // only if the target is tilted.
        return target.position + direction * Random.Range(0.7f, fValidNpcInteractDistance-0.1f);
    }

    /// <summary>
    /// Gets the horizontal distance between two specify unity vector..
    /// </summary>
    public static float GetHorizontalDistance(Vector3 from, Vector3 to)
    {
        // Dropping y before taking the length gives the distance on the ground plane: from (0,5,0)
        // to (3,0,4) it is 5.
        Vector3 kTempV = from - to;
        kTempV.y = 0;
        return kTempV.magnitude;
    }

    /// 让srcTrans朝向targetTrans，会修改srcTrans的局部旋转值
    /// 运用于让已知位置的角色转向一定位置
    public static void AdjustSrcOrientationToTargart(Transform srcTran, Transform targetTrans)
    {
        // Only the horizontal offset is used, so height differences never tilt the result.
        Vector3 kDirection = targetTrans.position - srcTran.position;
        Vector2 vDir2d = new Vector2(kDirection.x, kDirection.z);
        float fAngle = Vector2.Angle(Vector2.up, vDir2d);
        if (Vector2.up.x * vDir2d.y - Vector2.up.y * vDir2d.x < 0)
            fAngle = 360 - fAngle;

        // The angle from +z is 0 to 180, and the sign test flips it to 180 to 360 when the target
        // lies toward +x. The final 360 minus the angle gives a clockwise yaw: a target at +x goes
        // 90, 270, 90; one at -x goes 90, 270; one straight ahead gives 360, the same as 0.
        fAngle = 360 - fAngle;

        // Pitch and roll are kept. The yaw is written as a local angle, so it matches the world
        // direction only when the parent adds no yaw.
        srcTran.localEulerAngles = new Vector3(srcTran.localEulerAngles.x, fAngle, srcTran.localEulerAngles.z);
    }


    /// <summary>
    /// Gets the system type by name.
    /// </summary>
    public static System.Type GetTypeByName(string TypeName)
    {
        // Type.GetType with a plain name searches only the calling assembly and mscorlib, so types
        // from other assemblies reach the assembly lookup below.
        System.Type type = System.Type.GetType(TypeName);
        if (type != null)
        {
            return type;
        }
        // If not found, load the assembly named after the first part of the type name.
        int dotIndex = TypeName.IndexOf(".");
        if (dotIndex < 0)
        {
            return null;
        }
        // Only the text before the first dot is taken, so "UnityEngine.GameObject" tries the
        // assembly UnityEngine. A type whose assembly is named differently from its leading
        // segment is not found, and a null assembly ends with null.
        string sub = TypeName.Substring(0, dotIndex);
        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadWithPartialName(sub);
        if (assembly == null)
        {
            return null;
        }
        return assembly.GetType(TypeName);
    }

    /// <summary>
    /// 如果是根节点，则直接返回
    /// 如果是子项，则以.字符分割，分割出来的项直接是子节点名字
    /// 根节点只有系统类型，例如 GameObject 或 System.Action，如果不是系统类型则是Plugin拷贝过去的env类型或unknow类型.
    /// 例如System.Action.GCHandle可获得System.Action内部类
    /// </summary>
    public static System.Type GetType(string fullName)
    {
        // A name that resolves directly is returned without splitting.
        System.Type ret = System.Type.GetType(fullName);
        if(ret != null)
        {
            return ret;
        }

        string[] fileds = fullName.Split('.');
        if(fileds == null || fileds.Length == 0)
        {
            return null;
        }

        // Type.GetType expects '+' for nested types, so dotted nested names are resolved step by
        // step. Leading segments are joined until they name a type (the namespace and the outer
        // type), and each later segment is looked up with GetNestedType, which by default finds
        // public nested types only.
        string outer = fileds[0];
        int first = 1;
        ret = System.Type.GetType(outer);
        while(ret == null && first < fileds.Length - 1)
        {
            outer += "." + fileds[first++];
            ret = System.Type.GetType(outer);
        }
        for(int i = first; i < fileds.Length; ++i)
        {
            // The error is logged only when a segment before the last is missing. A missing final
            // nested type, or a single-segment name that fails, returns null without logging.
            if(ret == null)
            {
                Debug.LogError("Fail to find type:" + fullName);
                return null;
            }

            ret = ret.GetNestedType(fileds[i]);
        }

        return ret;
    }

    /// <summary>
    /// Gets the cLR indexer(GetXXX).
    /// </summary>
    public static object GetProperty(object go, string fieldName)
    {
        // Among these flags, Public with NonPublic and Static with Instance admit every property.
        // IgnoreCase makes the name case-insensitive. DeclaredOnly limits the search to members
        // declared on go's runtime type itself, so inherited properties are not found.
        System.Reflection.PropertyInfo pi = go.GetType().GetProperty(fieldName
            , System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static
            | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Default 
            | System.Reflection.BindingFlags.DeclaredOnly
            | System.Reflection.BindingFlags.ExactBinding
            | System.Reflection.BindingFlags.FlattenHierarchy
            | System.Reflection.BindingFlags.GetField
            | System.Reflection.BindingFlags.GetProperty
            | System.Reflection.BindingFlags.IgnoreCase
            | System.Reflection.BindingFlags.InvokeMethod              
            | System.Reflection.BindingFlags.CreateInstance
            | System.Reflection.BindingFlags.SuppressChangeType
            | System.Reflection.BindingFlags.OptionalParamBinding
            | System.Reflection.BindingFlags.PutDispProperty
            | System.Reflection.BindingFlags.PutRefDispProperty
            | System.Reflection.BindingFlags.SetField
            | System.Reflection.BindingFlags.SetProperty
            | System.Reflection.BindingFlags.Public
            );
        if (pi != null)
        {
            // The null index list reads an ordinary property; for a static property, reflection
            // ignores the go argument.
            return pi.GetValue(go, null);
        }
        else
        {
            // Null is returned both when no property matches and when the property's value is
            // null.
            return null;
        }
    }

    /// <summary>
    /// Sets the cLR indexer(SetXXX).
    /// </summary>
    public static bool SetProperty(GameObject go, string fieldName,  object value)
    {
        // The flags are the same as in GetProperty, but the lookup runs on a GameObject, so only
        // properties declared on the GameObject type itself can match.
        System.Reflection.PropertyInfo pi = go.GetType().GetProperty(fieldName
            , System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static
            | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Default
            | System.Reflection.BindingFlags.DeclaredOnly
            | System.Reflection.BindingFlags.ExactBinding
            | System.Reflection.BindingFlags.FlattenHierarchy
            | System.Reflection.BindingFlags.GetField
            | System.Reflection.BindingFlags.GetProperty
            | System.Reflection.BindingFlags.IgnoreCase
            | System.Reflection.BindingFlags.InvokeMethod
            | System.Reflection.BindingFlags.CreateInstance
            | System.Reflection.BindingFlags.SuppressChangeType
            | System.Reflection.BindingFlags.OptionalParamBinding
            | System.Reflection.BindingFlags.PutDispProperty
            | System.Reflection.BindingFlags.PutRefDispProperty
            | System.Reflection.BindingFlags.SetField
            | System.Reflection.BindingFlags.SetProperty
            | System.Reflection.BindingFlags.Public
            );
        if (pi != null)
        {
            // value must already be assignable to the property's type; reflection does not convert
            // it.
            pi.SetValue(go, value, null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets the cLR field declared in script.
    /// </summary>
    public static object GetField(object go, string fieldName)
    {
        // With the same flags, names are case-insensitive, and only fields declared on go's
        // runtime type match, including private and static ones.
        System.Reflection.FieldInfo fi = go.GetType().GetField(fieldName
            , System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static
            | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Default
            | System.Reflection.BindingFlags.DeclaredOnly
            | System.Reflection.BindingFlags.ExactBinding
            | System.Reflection.BindingFlags.FlattenHierarchy
            | System.Reflection.BindingFlags.GetField
            | System.Reflection.BindingFlags.GetProperty
            | System.Reflection.BindingFlags.IgnoreCase
            | System.Reflection.BindingFlags.InvokeMethod
            | System.Reflection.BindingFlags.CreateInstance
            | System.Reflection.BindingFlags.SuppressChangeType
            | System.Reflection.BindingFlags.OptionalParamBinding
            | System.Reflection.BindingFlags.PutDispProperty
            | System.Reflection.BindingFlags.PutRefDispProperty
            | System.Reflection.BindingFlags.SetField
            | System.Reflection.BindingFlags.SetProperty
            | System.Reflection.BindingFlags.Public
            );
        if(fi != null)
        {
            return fi.GetValue(go);
        }
        else
        {
            // A null result means either that no field matched or that the field holds null.
            return null;
        }
    }

    /// <summary>
    /// Sets the cLR field declared in script.
    /// </summary>
    public static bool SetField(GameObject go, string fieldName, object value)
    {
        // As with SetProperty, the target is a GameObject, so only fields declared on that type
        // can match.
        System.Reflection.FieldInfo fi = go.GetType().GetField(fieldName
            , System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static
            | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Default
            | System.Reflection.BindingFlags.DeclaredOnly
            | System.Reflection.BindingFlags.ExactBinding
            | System.Reflection.BindingFlags.FlattenHierarchy
            | System.Reflection.BindingFlags.GetField
            | System.Reflection.BindingFlags.GetProperty
            | System.Reflection.BindingFlags.IgnoreCase
            | System.Reflection.BindingFlags.InvokeMethod
            | System.Reflection.BindingFlags.CreateInstance
            | System.Reflection.BindingFlags.SuppressChangeType
            | System.Reflection.BindingFlags.OptionalParamBinding
            | System.Reflection.BindingFlags.PutDispProperty
            | System.Reflection.BindingFlags.PutRefDispProperty
            | System.Reflection.BindingFlags.SetField
            | System.Reflection.BindingFlags.SetProperty
            | System.Reflection.BindingFlags.Public
            );
        if (fi != null)
        {
            // For a static field, reflection ignores the go argument and the value is stored for
            // the whole type.
            fi.SetValue(go, value);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A shared marker position at height 100000, distinct from the zero vector the pick and
    /// conversion methods return on failure. Because it is a static field, every caller sees the
    /// same value.
    /// </summary>
    public static Vector3 S_INVALID_POS = new Vector3(0, 100000, 0);
}
