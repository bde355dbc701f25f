/*
 * Shows or hides a character each frame in LateUpdate. The character is visible only when it is
 * within `showDist` of the camera tagged MainCamera and more than one unit horizontally from
 * `bornPos`. Visibility covers the child renderers, the UINameManage component and the FakeShadow
 * slot. A static switch turns the check on or off for every instance at once.
 */
using UnityEngine;

public class CharacterLODCtrl : MonoBehaviour
{
    /**是否启用LOD */
    private static bool S_ENABLED = true;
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
    
    /** 出生点 */
    public Vector3 bornPos;
    
	/** 出身位置隐藏开关 */
	public bool hideInBornPos = true;
    
    private UINameManage nameComponent;
	
    private FakeShadow fakeShadow;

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

        // Renderers are gathered once at Start, so renderers added later are never toggled.
        renderers = GetComponentsInChildren<Renderer>();

        nameComponent = GetComponent<UINameManage>();
		
		fakeShadow = GetComponent<FakeShadow>();
    }

    void LateUpdate()
    {
        // While disabled, the check is skipped only when a Game instance exists; without one,
        // culling still runs.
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

		Vector3 v3Position = cachedTransform.position - cachedCameraTransform.position;
		Vector3 v3CurPos = cachedTransform.position - bornPos;
        v3CurPos.y = 0;
		// (2,2,2) has squared length 12, which is above 1, so the born-position test always passes
		// when hiding there is turned off.
		if (hideInBornPos == false)
			v3CurPos = Vector3.one * 2f;
        // Compares squared lengths to avoid a square root. For example, with showDist 10, a camera
        // 9 units away gives 81 - 100 < 0, so the character is visible if it is also more than 1
        // unit from its born point.
        if (v3Position.sqrMagnitude - showDist * showDist < 0 && v3CurPos.sqrMagnitude > 1f)
        {
            // Renderers are toggled only on a change of state, while the name component and the
            // shadow are set every frame.
            if (currentState == false)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].enabled = true;
                }
            }
            // The name component is looked up again on every frame in which it is still missing.
            if (nameComponent == null)
            {
                nameComponent = GetComponent<UINameManage>();
            }
            if (nameComponent != null)
            {
                nameComponent.enabled = true;
            }

            if (fakeShadow != null)
            {
                fakeShadow.ShowShadow();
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
            if (nameComponent == null)
            {
                nameComponent = GetComponent<UINameManage>();
            }
            if (nameComponent != null)
            {
                nameComponent.enabled = false;
            }

            if (fakeShadow != null)
            {
                fakeShadow.HideShadow();
            }
            currentState = false;
        }
    }
}
