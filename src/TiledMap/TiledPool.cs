/*
 * Creates and recycles scene objects for the tiled map. It keeps two pools, both of which reuse
 * entries marked hidden before creating new ones. One pool holds TiledData items keyed by item
 * index, placed under a tile or prop node. The other holds placed props keyed by resource ID.
 * Resource paths and board settings must be registered through the Add methods before props are
 * requested, because GetUserProp and LoadUserProp resolve everything through those maps. Every
 * created object sits under one root, so ClearPool removes them all with a single Destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TiledMap
{
    public class TiledPool
    {
        /// <summary>
        /// Settings for the board passed to SetPicBoard; registered by id and looked up by a prop's
        /// csv ID.
        /// </summary>
        public class BoardInfo
        {
            public int m_id;
            public string m_strPath;
            public float m_fHight;
            public Vector3 m_kScale;
            public string m_strBGPath;
            public Vector3 m_kBGPos;
            public Vector3 m_kBGScale;
        }

        private GameObject m_kPoolRoot;
        private GameObject m_kTileRootNode;
        private GameObject m_kPropRootNode;
        /// <summary>
        /// Counts objects created by Get, both first instantiations and clones; props from
        /// GetUserProp are not counted.
        /// </summary>
        private int m_nLoadCount;
        private Dictionary<int, List<RunTimeTiledGameObject>> m_kObjPool = new Dictionary<int, List<RunTimeTiledGameObject>>();
        private Dictionary<int, List<RunTimeTiledGameObject>> m_kUserPropPool = new Dictionary<int, List<RunTimeTiledGameObject>>();
        /// <summary>
        /// Maps IDs to resource paths. It is used both for prop resources and for the firing
        /// resource looked up by nFiring.
        /// </summary>
        private Dictionary<int, string> m_kResourcesMap = new Dictionary<int, string>();
        private Dictionary<int, BoardInfo> m_kBoardResourcesMap = new Dictionary<int, BoardInfo>();

        public TiledPool()
        {
            // The tile and prop nodes are children of this root, so ClearPool's single Destroy
            // removes every pooled object.
            m_kPoolRoot = new GameObject("Dynamic_Root");
            m_kTileRootNode = new GameObject("TileRoot");
            m_kTileRootNode.transform.parent = m_kPoolRoot.transform;
            m_kPropRootNode = new GameObject("UserPropRoot");
            m_kPropRootNode.transform.parent = m_kPoolRoot.transform;
        }

        public void AddUserPropResMap(int id, string resPath)
        {
            // Dictionary.Add throws on a repeated ID, so each ID can be registered only once
            // between ClearUserPropResMap calls; AddPicBoardResMap follows the same rule.
            m_kResourcesMap.Add(id, resPath);
        }

        public void AddPicBoardResMap(int id, string resPath, float fHight, string strBgBoardTex, Vector3 kBGPos, Vector3 kScale, Vector3 kBGScale)
        {
            BoardInfo info = new BoardInfo();
            info.m_id = id;
            info.m_strPath = resPath;
            info.m_strBGPath = strBgBoardTex;
            info.m_fHight = fHight;
            info.m_kScale = kScale;
            info.m_kBGPos = kBGPos;
            info.m_kBGScale = kBGScale;
            m_kBoardResourcesMap.Add(id, info);
        }

        public void ClearUserPropResMap()
        {
            // Only the lookup maps are cleared; objects already pooled stay alive and stay in
            // their pools.
            m_kResourcesMap.Clear();
            m_kBoardResourcesMap.Clear();
        }

        public bool GetUserPropRes(int id, out string res)
        {
            if (m_kResourcesMap.TryGetValue(id, out res))
            {
                return true;
            }
            return false;
        }

        public void ClearLoadCount()
        {
            m_nLoadCount = 0;
        }

        public int GetLoadCount()
        {
            return m_nLoadCount;
        }

        public void ClearPool()
        {
            // Destroying the root also destroys the tile and prop nodes and every pooled object
            // beneath them. The resource maps are kept.
            Object.Destroy(m_kPoolRoot);
            m_kPoolRoot = null;
            m_kObjPool.Clear();
            m_kUserPropPool.Clear();
        }

        public RunTimeTiledGameObject GetUserProp(int propResID, ulong id, int iType, eTiledItemSize itemSize, int kingdomIndex, int level, int nFiring, bool isDamage, int csv_id)
        {
            List<RunTimeTiledGameObject> pool = null;
            string firingRes = string.Empty;
            // A positive nFiring selects a second path from the same map. If that ID is not
            // registered, TryGetValue sets firingRes to null.
            if (nFiring > 0)
            {
                m_kResourcesMap.TryGetValue(nFiring, out firingRes);
            }

            string boardPath = string.Empty;
            string boardBgPath = string.Empty;
            float boardHeight = 0f;
            Vector3 bgPos = Vector3.zero;
            Vector3 boardScale = Vector3.one;
            Vector3 bgScale = Vector3.one;
            BoardInfo boardInfo;
            // Without board info, the defaults are an empty board path, zero height, zero
            // background position and unit scales.
            if (csv_id > 0 && m_kBoardResourcesMap.TryGetValue(csv_id, out boardInfo))
            {
                boardPath = boardInfo.m_strPath;
                boardBgPath = boardInfo.m_strBGPath;
                boardHeight = boardInfo.m_fHight;
                bgPos = boardInfo.m_kBGPos;
                boardScale = boardInfo.m_kScale;
                bgScale = boardInfo.m_kBGScale;
            }

            // Three outcomes follow: reuse a hidden pooled object, add a freshly loaded object to
            // the existing pool, or create the pool with its first object.
            if (m_kUserPropPool.TryGetValue(propResID, out pool))
            {
                // An existing but empty pool returns null instead of loading a new object.
                if (pool == null || pool.Count == 0)
                {
                    Debug.Log("Get User Prop Failed! User Prop resource: " + propResID);
                    return null;
                }

                for (int i = 0; i < pool.Count; i++)
                {
                    // Hidden marks a free entry. Un-hiding it claims the entry, so the next caller
                    // skips it.
                    if (pool[i].IsHidden())
                    {
                        pool[i].SetHiddenState(false);
                        // Renamed so the reused object carries the new type and ID, in the same
                        // format LoadUserProp uses.
                        pool[i].GetGameObject().name = iType.ToString() + "_ID_" + id.ToString();
                        // On reuse, kingdom, fire, damage, level and board settings are applied
                        // again, the same set a newly loaded object receives below.
                        if (pool[i].GetKingdomController() != null)
                        {
                            pool[i].GetKingdomController().OnKingdomUILoad(kingdomIndex);
                            pool[i].GetKingdomController().FireBuilding(nFiring > 0, firingRes);
                            pool[i].GetKingdomController().SetDamage(isDamage);
                        }
                        TiledpropLevelSetter pooledSetter = pool[i].GetLevelSetter();
                        if (pooledSetter != null)
                        {
                            pooledSetter.SetNameLevel(level);
                        }
                        pool[i].SetPicBoard(boardPath, boardHeight, boardBgPath, bgPos, boardScale, bgScale);
                        return pool[i];
                    }
                }

                // With no free entry, a new instance is loaded from the resource rather than
                // cloned. It is then configured and appended, so it can be reused once hidden.
                GameObject extraObj = LoadUserProp(propResID, id, iType);
                if (extraObj == null)
                {
                    return null;
                }
                extraObj.transform.parent = m_kPropRootNode.transform;
                RunTimeTiledGameObject extraProp = new RunTimeTiledGameObject(extraObj, itemSize, eTiledItemType.eTile_Props);
                if (extraProp.GetKingdomController() != null)
                {
                    extraProp.GetKingdomController().OnKingdomUILoad(kingdomIndex);
                    extraProp.GetKingdomController().FireBuilding(nFiring > 0, firingRes);
                    extraProp.GetKingdomController().SetDamage(isDamage);
                }
                TiledpropLevelSetter extraSetter = extraProp.GetLevelSetter();
                if (extraSetter != null)
                {
                    extraSetter.SetNameLevel(level);
                }
                extraProp.SetPicBoard(boardPath, boardHeight, boardBgPath, bgPos, boardScale, bgScale);
                pool.Add(extraProp);
                return extraProp;
            }

            // First request for this resource ID: the pool is created around the new object and
            // registered under propResID.
            GameObject newObj = LoadUserProp(propResID, id, iType);
            if (newObj == null)
            {
                return null;
            }
            newObj.transform.parent = m_kPropRootNode.transform;
            pool = new List<RunTimeTiledGameObject>();
            RunTimeTiledGameObject newProp = new RunTimeTiledGameObject(newObj, itemSize, eTiledItemType.eTile_Props);
            if (newProp.GetKingdomController() != null)
            {
                newProp.GetKingdomController().OnKingdomUILoad(kingdomIndex);
                newProp.GetKingdomController().FireBuilding(nFiring > 0, firingRes);
                newProp.GetKingdomController().SetDamage(isDamage);
            }
            newProp.SetPicBoard(boardPath, boardHeight, boardBgPath, bgPos, boardScale, bgScale);
            TiledpropLevelSetter newSetter = newProp.GetLevelSetter();
            if (newSetter != null)
            {
                newSetter.SetNameLevel(level);
            }
            pool.Add(newProp);
            m_kUserPropPool.Add(propResID, pool);
            return newProp;
        }

        public GameObject LoadUserProp(int propResID, ulong id, int iType)
        {
            string resPath;
            // The ID must first be registered through AddUserPropResMap; otherwise an error is
            // logged and null is returned.
            if (!m_kResourcesMap.TryGetValue(propResID, out resPath))
            {
                Debug.LogError("Can't find Userprop Resource Path with ID " + propResID);
                return null;
            }

            GameObject obj = ResourceMgr.SyncLoadResource(resPath, true, true);
            if (obj == null)
            {
                Debug.LogError(" UserProp Instanstiate Failed. Resource ID: " + propResID);
                return null;
            }

            // Names the object with the same type and ID format that GetUserProp applies on reuse.
            obj.name = iType.ToString() + "_ID_" + id.ToString();
            obj.layer = LayerMask.NameToLayer("NPC");
            // Objects whose prefab has no Collider get a sphere collider, so every prop returned
            // here has one.
            if (obj.GetComponent<Collider>() == null)
            {
                SphereCollider collider = obj.AddComponent<SphereCollider>();
                collider.radius = 0.5f;
            }
            return obj;
        }

        public RunTimeTiledGameObject Get(int itemIndex, bool isTiledNode, TiledData kTiledData)
        {
            // An index of -1 returns null before any pool or TiledData lookup.
            if (itemIndex == -1)
            {
                return null;
            }

            List<RunTimeTiledGameObject> pool = null;
            if (m_kObjPool.TryGetValue(itemIndex, out pool))
            {
                if (pool == null || pool.Count == 0)
                {
                    Debug.Log("Get Prefab Instance Failed! Item Index " + itemIndex);
                    return null;
                }

                for (int i = 0; i < pool.Count; i++)
                {
                    if (pool[i].IsHidden())
                    {
                        pool[i].SetHiddenState(false);
                        return pool[i];
                    }
                }

                // The clone's parent follows this call's isTiledNode, not the parent of the entry
                // being cloned.
                GameObject parent = null;
                if (isTiledNode)
                {
                    parent = m_kTileRootNode;
                }
                else
                {
                    parent = m_kPropRootNode;
                }
                // The extra instance comes from CloneObj on the first pooled entry; TiledData is
                // not consulted on this path.
                RunTimeTiledGameObject clone = pool[0].CloneObj(parent);
                m_nLoadCount++;
                pool.Add(clone);
                return clone;
            }

            pool = new List<RunTimeTiledGameObject>();
            // First use of this index: the prefab comes from TiledData, and the item's size and
            // type are copied into the runtime wrapper.
            GameObject prefab = kTiledData.m_kTiledItems[itemIndex].m_kTilePrefab;
            if (prefab == null)
            {
                Debug.Log(" Tile Resource Lost. Item index = " + itemIndex);
                return null;
            }

            GameObject instance = Object.Instantiate<GameObject>(prefab);
            if (isTiledNode)
            {
                instance.transform.parent = m_kTileRootNode.transform;
            }
            else
            {
                instance.transform.parent = m_kPropRootNode.transform;
            }
            RunTimeTiledGameObject tiledObj = new RunTimeTiledGameObject(instance, kTiledData.m_kTiledItems[itemIndex].m_eTileSize, kTiledData.m_kTiledItems[itemIndex].m_eTileType);
            m_nLoadCount++;
            pool.Add(tiledObj);
            m_kObjPool.Add(itemIndex, pool);
            return tiledObj;
        }

        public void RemoveUnUsedObjs()
        {
        }
    }
}
