/*
 * Keeps floating city labels and attack flags taken from two object pools, each registered under a
 * numeric id along with the world position it marks. Callers create an item and get back an id,
 * which they then use to refresh, fetch or remove that item. Every frame, while both the main and
 * the UI camera exist, each item is moved to the UI-space point for its world position and scaled
 * by its camera distance. If either camera is missing, all items are dropped and both pools are
 * deleted.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a spawned UI object, and the pool it came from, with the world position it follows; pos
/// stays in world space and is converted again on every refresh.
/// </summary>
public class CityUI
{
    public GameObject pUI = null;
    public Vector3 pos = new Vector3();
    public string strPool = null;

    public CityUI(GameObject ui,Vector3 vpos)
    {
        pUI = ui;
        pos = vpos;
    }
}

public class CityUIManager : MonoBehaviour
{
    public float m_fSqrtDistance = 20.0f;
    public float m_fHight = 0.7f;
    /// <summary>
    /// On the first call this creates a GameObject carrying the manager; Unity runs Awake during
    /// AddComponent, so the pools exist before this returns.
    /// </summary>
    public static CityUIManager Instance()
    {
        if (CityUIManager._instance == null)
        {
            GameObject obj = new GameObject();
            obj.name = "CityUIManager";
            CityUIManager._instance = obj.AddComponent<CityUIManager>();
        }
        return CityUIManager._instance;
    }

    private CityUIManager(){}

    public void Awake()
    {
        this._used = new Dictionary<long, CityUI>();
        _CreatePools();
    }

    // Clear deletes the pools: the next create makes them again.
    private void _CreatePools()
    {
        _bPools = true;
        // Both pools preload 10 instances and cap use at 20. For the label pool the layer
        // callbacks replace the pool's default SetActive calls, so labels are shown by moving them
        // to the NewUI layer and hidden by moving them to Invisible, and they stay active
        // throughout.
        XEngine.PoolManager.Instance().Create(POOL_NAME, "UI/Prefab/CrossServerBattle", "UI_Cross_Server_Battle_City_Name", new XEngine.PoolOption(10, 20, true,
        (GameObject pObject) =>
        {
            UnityTools.SetLayerRecursively(pObject, LayerMask.NameToLayer("NewUI"));
        }, 
        (GameObject pObject) =>
        {
            UnityTools.SetLayerRecursively(pObject, LayerMask.NameToLayer("Invisible"));
        }, 
        (GameObject pObject) =>
        {
            UnityTools.SetLayerRecursively(pObject, LayerMask.NameToLayer("Invisible"));
        }), false);

        XEngine.PoolManager.Instance().Create(ATTACK_FLAG_POOL_NAME, "UI/Prefab", "UI_SelectFlag_Prefab", new XEngine.PoolOption(10, 20, true), false);
    }

    public void Update()
    {
        if (Camera.main == null || Game.Instance().UiCamera == null)
        {
            Clear();
            return;
        }

        _Refresh();
    }

    public void OnDestroy()
    {
        Clear();
    }

    public long CreateItem(GameObject Parent,Vector3 pos)
    {
        return _Create(POOL_NAME, Parent, pos);
    }

    public long CreateAttackItem(GameObject Parent, Vector3 pos)
    {
        return _Create(ATTACK_FLAG_POOL_NAME, Parent, pos);
    }

    private long _Create(string strPoolName,GameObject Parent, Vector3 pos)
    {
        if (!_bPools)
        {
            _CreatePools();
        }
        Vector3 convertedPos = UnityTools.GetUIPosition(pos);
        // The z of 1 keeps every item at the same UI depth; x and y come from the converted world
        // position.
        GameObject pItem = XEngine.PoolManager.Instance().Spawn(strPoolName, new Vector3(convertedPos.x, convertedPos.y, 1.0f), Quaternion.identity, Parent);

        if (pItem == null)
        {
            return 0;
        }

        // Because the counter is pre-incremented, the first id is 1, so 0 never names a live item
        // and can serve as the failure value above.
        _GUID++;
        _used.Add(_GUID, new CityUI(pItem, pos) { strPool = strPoolName });
        return _GUID;
    }

    public void DeleteItem(long iGUID)
    {
        if (!_used.ContainsKey(iGUID))
        {
            return;
        }
        XEngine.PoolManager.Instance().Despawn(POOL_NAME, _used[iGUID].pUI);
        _used.Remove(iGUID);
    }

    public void DeleteAttackFlagItem(long iGUID)
    {
        if (!_used.ContainsKey(iGUID))
        {
            return;
        }
        XEngine.PoolManager.Instance().Despawn(ATTACK_FLAG_POOL_NAME, _used[iGUID].pUI);
        _used.Remove(iGUID);
    }

    public GameObject GetItem(long iGUID)
    {
        if (!_used.ContainsKey(iGUID))
        {
            return null;
        }

        return _used[iGUID].pUI;
    }

    public void Clear()
    {
        _used.Clear();
        _bPools = false;
        XEngine.PoolManager.Instance().Delete(POOL_NAME);
        XEngine.PoolManager.Instance().Delete(ATTACK_FLAG_POOL_NAME);
    }

    public void Refresh(long iGUID)
    {
        if (!_used.ContainsKey(iGUID))
        {
            return;
        }

        // Assumes the item carries a UIScript component.
        _used[iGUID].pUI.GetComponent<UIScript>().Refresh();
    }

    public void SetItemVisible(long iGUID,bool bVisible)
    {
        if (!_used.ContainsKey(iGUID))
        {
            return;
        }

        if (bVisible)
        {
            return;
        }

        XEngine.PoolManager.Instance().Despawn(_used[iGUID].strPool, _used[iGUID].pUI);
        _used.Remove(iGUID);
    }

    private void _Refresh()
    {
        foreach (CityUI item in _used.Values)
        {
            Vector3 convertedPos = UnityTools.GetUIPosition(item.pos);
            item.pUI.transform.position = new Vector3(convertedPos.x, convertedPos.y, 1.0f);

            // The scale is the camera's distance to the focal point for m_fHight divided by its
            // distance to the city. With the focal point 10 away and the city 20 away, the scale
            // is 0.5, so nearer cities draw larger.
            Vector3 v1 = (item.pos - Camera.main.transform.position);
            Vector3 v2 = (UnityTools.CalFocalPos(Camera.main, m_fHight) - Camera.main.transform.position);
            
            float ratio = v2.magnitude / v1.magnitude;

            item.pUI.transform.localScale = new Vector3(ratio, ratio,1);
        }
    }

    private static CityUIManager _instance = null;

    private Dictionary<long,CityUI> _used = null;

    private const string POOL_NAME = "CityUIPool";
    private const string ATTACK_FLAG_POOL_NAME = "CityAttackFlagPool";

    private long _GUID = 0;
    private bool _bPools = false;
}
