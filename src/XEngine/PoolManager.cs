/*
 * Keeps named object pools: one shared PoolManager maps each name to a SpawnPool component on its
 * own GameObject, and an optional callback per name runs when that pool is first made. A pool
 * keeps free instances on a stack and preloads some at start. On spawn it reuses the most recently
 * freed instance or instantiates a new copy of its template. PoolOption carries the counts and
 * callbacks; a callback that is set runs in place of the default SetActive call. Deleting a pool
 * destroys its instances and its GameObject and removes the name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace XEngine
{
    public class PoolManager
    {
        public delegate void OnCreatedDelegate(SpawnPool pool);

        private PoolManager(){}

        public static PoolManager Instance()
        {
            if (_instance == null)
            {
                _instance = new PoolManager();
            }
            return _instance;
        }

        public void AddPoolCreatedDelegate(string strPoolName, OnCreatedDelegate pDelegate)
        {
            if (string.IsNullOrEmpty(strPoolName) || pDelegate == null)
            {
                return;
            }
            // Each name holds one callback; a later registration replaces the earlier one.
            _arCreatedDelegates[strPoolName] = pDelegate;
        }

        public void RemovePoolCreatedDelegate(string strPoolName)
        {
            if (string.IsNullOrEmpty(strPoolName))
            {
                return;
            }
           _arCreatedDelegates.Remove(strPoolName);
        }

        public SpawnPool Create(string strPoolName, string strPath,string strRes, PoolOption pOption = null, bool bDontDestory = false)
        {
            return _Create(strPoolName, ResourceMgr.SyncLoadResource(System.IO.Path.Combine(strPath, strRes), false, false), pOption == null ? _pDefaultOption : pOption, bDontDestory);
        }

        public SpawnPool Create(string strPoolName, GameObject pObject, PoolOption pOption = null, bool bDontDestory = false)
        {
            return _Create(strPoolName, pObject, pOption == null ? _pDefaultOption : pOption, bDontDestory);
        }

        public void Delete(string strPoolName)
        {
            // An empty or unknown name is ignored.
            if(string.IsNullOrEmpty(strPoolName) || !_arPool.ContainsKey(strPoolName)){
                return;
            }

            _arPool[strPoolName].Dispose();
            _arPool.Remove(strPoolName);
        }

        public void Delete(SpawnPool pPool)
        {
            if (pPool == null)
            {
                return;
            }
            Delete(pPool.GetName());
        }

        public GameObject Spawn(string strPoolName, Vector3 pos, Quaternion rot,GameObject pParent)
        {
            // An unknown pool name returns null rather than throwing.
            SpawnPool pPool = _arPool.ContainsKey(strPoolName) ? _arPool[strPoolName] : null;
            if(pPool == null){
                return null;
            }
            return pPool.Spawn(pos, rot, pParent);
        }

        public void Despawn(string strPoolName, GameObject pInstance)
        {
            if (string.IsNullOrEmpty(strPoolName) || pInstance == null)
            {
                return;
            }

            // Unlike Spawn, an unknown pool name here throws KeyNotFoundException from the
            // dictionary index.
            _arPool[strPoolName].Despawn(pInstance);
        }

        /// <summary>
        /// Each pool's instances are destroyed and the names are dropped. Because Clear is called
        /// instead of Dispose, the pool GameObjects themselves are not destroyed here.
        /// </summary>
        public void Clear()
        {
            foreach (var item in _arPool.Values)
            {
                item.Clear();
            }
            _arPool.Clear();
        }

        private SpawnPool _Create(string strPoolName, GameObject pObject, PoolOption pOption, bool bDontDestory)
        {
            if (string.IsNullOrEmpty(strPoolName) || pObject == null)
            {
                Debug.LogError("Create Memory Pool Failed ");
                return null;
            }

            // If the name is already taken, the existing pool comes back unchanged: the new
            // template, options and flag are ignored, and the created callback does not run again.
            SpawnPool pPool = _arPool.ContainsKey(strPoolName) ? _arPool[strPoolName] : null;
            if (pPool == null)
            {
                GameObject pGO = new GameObject(strPoolName);
                pPool = pGO.AddComponent<SpawnPool>();
                pPool.Initialize(strPoolName, pOption, pObject, bDontDestory);
                _arPool.Add(strPoolName, pPool);

                // The callback runs after the pool is stored, so it can look the pool up by name.
                _InvokeCreatePoolEvent(strPoolName, pPool);
            }

            return pPool;
        }

        private void _InvokeCreatePoolEvent(string strPoolName,SpawnPool pPool)
        {
            if (!_arCreatedDelegates.ContainsKey(strPoolName))
            {
                return;
            }

            _arCreatedDelegates[strPoolName](pPool);
        }

        // Without options a pool preloads nothing and has no limit.
        private PoolOption _pDefaultOption = new PoolOption(0, 0, false);

        private static PoolManager _instance = null;

        private Dictionary<string, SpawnPool> _arPool = new Dictionary<string, SpawnPool>();

        private Dictionary<string, OnCreatedDelegate> _arCreatedDelegates = new Dictionary<string, OnCreatedDelegate>();
    }

    public class SpawnPool : MonoBehaviour
    {
        /// <summary>
        /// Sets the flag before calling Delete, so that Dispose, reached through
        /// PoolManager.Delete, skips destroying the group object a second time.
        /// </summary>
        public void OnDestroy()
        {
            if (_bWaitDestory)
            {
                return;
            }

            _bWaitDestory = true;
            PoolManager.Instance().Delete(_strName);
        }

        public void Initialize(string strPoolName,PoolOption pOption, GameObject pObject,bool bDontDestory)
        {
            if(pOption == null || pObject == null)
            {
                // Null options or a null template throw instead of leaving a half-set pool.
                throw new NotImplementedException("Initialize Failed");
            }
            _option = pOption;
            _pObject = pObject;
            _strName = strPoolName;
            // The pool's own GameObject is the default parent for spawned and preloaded instances.
            _pGroup = gameObject;

            if (bDontDestory && _pGroup)
            {
                DontDestroyOnLoad(_pGroup);
            }

            // A preload amount of zero or below creates nothing up front.
            if(_option.preloadAmount <= 0){
                return;
            }
            _preLoad();
        }

        public string GetName()
        {
            return _strName;
        }

        public void Clear()
        {
            foreach (var go in _free)
            {
                Destroy(go);
            }
            _free.Clear();

            foreach (var go in _used)
            {
                Destroy(go);
            }
            _used.Clear();
        }

        /// <summary>
        /// Because of the flag, a second Dispose only clears instances again; the group object is
        /// destroyed once.
        /// </summary>
        public void Dispose()
        {
            Clear();
            if (_bWaitDestory)
            {
                return;
            }
            _bWaitDestory = true;
            Destroy(_pGroup);
        }

        public GameObject Spawn(Vector3 pos, Quaternion rot, GameObject pParent = null)
        {
            return _Spawn(pos, rot, pParent);
        }

        public GameObject Spawn(GameObject pParent = null)
        {
            return _Spawn(Vector3.zero, Quaternion.identity, pParent);
        }

        public void Despawn(GameObject pInstance)
        {
            if (pInstance == null || !_used.Contains(pInstance))
            {
                return;
            }

            // A despawn callback replaces deactivation, so when one is set the instance stays
            // active and the callback alone must hide it.
            if (_option.despawnDelegate != null)
            {
                _option.despawnDelegate(pInstance);
            }
            else
            {
                pInstance.SetActive(false);
            }

            _used.Remove(pInstance);
            // The free list is a stack, so the instance freed last is the next one Spawn hands
            // out.
            _free.Push(pInstance);
        }

        private GameObject _Spawn(Vector3 pos, Quaternion rot, GameObject pParent)
        {
            // With limitInstances off, limitAmount is not checked at all.
            if (_option.limitInstances && _used.Count >= _option.limitAmount)
            {
                Debug.LogError("Spawn Failed Not Free Item");
                return null;
            }

            // An empty stack means a fresh copy of the template is instantiated.
            GameObject go = _free.Count <= 0 ? _SpawnInstance() : _free.Pop();

		    var pTransformParent = (pParent == null) ? _pGroup : pParent;
		    go.transform.parent = pTransformParent.transform;
		    go.transform.position = pos;
		    go.transform.rotation = rot;
		    // Position and rotation are set in world space and scale resets to one, so a reused
		    // instance does not keep the transform it had before.
		    go.transform.localScale = Vector3.one;

		    _used.Add(go);
		    if(_option.spawnDelegate != null){
			    _option.spawnDelegate(go);
		    }else{
			    go.SetActive(true);
		    }
		    return go;
        }

        private GameObject _SpawnInstance()
        {
            return Instantiate(_pObject);
        }

        /// <summary>
        /// Preloaded instances go straight onto the free stack under the pool object, hidden by the
        /// preload callback or by deactivation.
        /// </summary>
        private void _preLoad()
        {
            for (int i = 0; i < _option.preloadAmount; i++)
            {
                var pGo = _SpawnInstance();
                _free.Push(pGo);
                pGo.transform.parent = gameObject.transform;
                pGo.transform.position = Vector3.zero;
                pGo.transform.rotation = Quaternion.identity;
                pGo.transform.localScale = Vector3.one;
                if (_option.preloadDelegate != null)
                {
                    _option.preloadDelegate(pGo); 
                }
                else
                {
                    pGo.SetActive(false);
                }
            }
        }

        private GameObject _pGroup = null;

        private PoolOption _option = null;

        private GameObject _pObject = null;

        private string _strName = null;

        private bool _bWaitDestory = false;

        private Stack<GameObject> _free = new Stack<GameObject>();

        private List<GameObject>_used = new List<GameObject>();
    }

    /// <summary>
    /// The counts are fixed at construction; the three callbacks stay public and can be swapped
    /// later.
    /// </summary>
    public class PoolOption
    {
        public readonly int preloadAmount;

        public readonly bool limitInstances;

        public readonly int limitAmount;

        public Action<GameObject> spawnDelegate = null;

        public Action<GameObject> despawnDelegate = null;

        public Action<GameObject> preloadDelegate = null;

        public PoolOption(int iPreloadAmount,int iLimitAmount,bool bLimitInstances, Action<GameObject>pSpawnDelegate = null,Action<GameObject>pDespawnDelegate = null, Action<GameObject>pPreloadDelegate = null)
        {
            preloadAmount = iPreloadAmount;
            limitAmount = iLimitAmount;
            limitInstances = bLimitInstances;

            spawnDelegate = pSpawnDelegate;
            despawnDelegate = pDespawnDelegate;
            preloadDelegate = pPreloadDelegate;
        }
    }
}
