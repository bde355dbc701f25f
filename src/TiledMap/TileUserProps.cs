/*
 * Holds one placed map object's tile position, footprint and display parameters, and manages its
 * pooled scene object. Construction and SetPos keep a world-space Bounds in step with the anchor
 * tile, and IsOverlap tests candidate placements against those bounds. LoadData borrows a
 * RunTimeTiledGameObject from a TiledPool, positions it, hooks the shared click handler and
 * optionally notifies Lua. UnLoad unhooks the handler, calls UnLoad on the object and drops the
 * reference, so the two calls must be paired. The owning group writes and compares the frame
 * counter to decide when unloading is allowed.
 */
using UnityEngine;

namespace TiledMap
{
    public class TileUserProps
    {
        public const int S_Z_COUNT = 100000;
        /// <summary>
        /// Cumulative number of successful LoadData calls across all instances; UnLoad does not
        /// decrement it.
        /// </summary>
        public static int COUNT = 0;

        private RunTimeTiledGameObject m_kGo;
        private eTiledItemSize m_eTiledItemSize;
        private Bounds m_bound;
        private ulong m_nID;
        private int m_xIndex;
        private int m_zIndex;
        private int m_nResID;
        private int m_nType;
        private int m_nFrameCounter;
        private bool m_bLoaded;
        private int m_kingdomIndex;
        private int m_level;
        private int m_nFiring;
        private bool m_isDamage;
        private int m_nCsvID;
        /// <summary>
        /// When false, LoadData never attaches a scene object and IsLoaded reports true regardless.
        /// </summary>
        private bool m_hasView = true;
        private bool m_bindNameUI = true;

        public TileUserProps(TiledUserPropData propData)
        {
            m_kGo = null;
            m_xIndex = propData.m_xIndex;
            m_zIndex = propData.m_zIndex;
            m_nResID = propData.m_nResID;
            m_nID = propData.m_nID;
            m_nType = propData.m_nType;
            m_eTiledItemSize = propData.m_eTiledItemSize;
            m_nFrameCounter = 0;
            m_hasView = propData.m_hasView;
            m_kingdomIndex = propData.m_nKingdomIndex;
            m_level = propData.m_level;
            m_nFiring = propData.m_nFiring;
            m_bindNameUI = propData.m_isBindName;
            m_isDamage = propData.m_isDamage;
            m_nCsvID = propData.m_csvId;
            // Bounds are built from the anchor indices; _CreateBounds does the scaling to world
            // units.
            m_bound = _CreateBounds(new Vector3(propData.m_xIndex, 0f, propData.m_zIndex), m_eTiledItemSize);
        }

        /// <summary>
        /// Packs x into the high 32 bits and z's 32-bit pattern into the low 32 bits, so each (x,
        /// z) pair gets its own key. Example: x = 3 and z = 5 give 0x0000000300000005; z = -1
        /// contributes 0xFFFFFFFF through the uint cast.
        /// </summary>
        public static ulong GetUserPropTileIndex(int x, int z)
        {
            ulong index = 0ul;
            index += (ulong)x << 32;
            index += (uint)z;
            return index;
        }

        public GameObject GetGameObject()
        {
            if (m_kGo == null)
            {
                return null;
            }
            return m_kGo.GetGameObject();
        }

        public eTiledItemSize GetItemSize()
        {
            return m_eTiledItemSize;
        }

        public ulong GetID()
        {
            return m_nID;
        }

        public int GetUnitType()
        {
            return m_nType;
        }

        public void GetIndex(out int x, out int z)
        {
            x = m_xIndex;
            z = m_zIndex;
        }

        public void SetPos(int x, int z)
        {
            m_xIndex = x;
            m_zIndex = z;
            // The bounds must be rebuilt here because IsOverlap compares against the stored value,
            // not against the indices.
            m_bound = _CreateBounds(new Vector3(x, 0f, z), m_eTiledItemSize);
        }

        public float GetX()
        {
            // World X of the anchor tile's centre. It does not depend on the footprint size.
            return (m_xIndex + 0.5f) * TiledData.TILE_X_SIZE;
        }

        public float GetZ()
        {
            return (m_zIndex + 0.5f) * TiledData.TILE_Z_SIZE;
        }

        public ulong GetTileIndex()
        {
            return GetUserPropTileIndex(m_xIndex, m_zIndex);
        }

        public bool IsEqual(ulong nID)
        {
            return m_nID == nID;
        }

        public bool IsOverlap(int xIndex, int zIndex, eTiledItemSize itmSize)
        {
            // The candidate footprint becomes bounds in the same way as this prop's own, so both
            // sides use identical sizes and centre offsets.
            return _CreateBounds(new Vector3(xIndex, 0f, zIndex), itmSize).Intersects(m_bound);
        }

        /// <summary>
        /// Only the three listed footprints get a size; any other value yields a zero-size Bounds
        /// at the origin. The centre moves by half a tile for each extra tile: 1x1 uses the anchor
        /// scaled by tile size, 2x2 uses anchor + 0.5 and 3x3 uses anchor + 1.
        /// </summary>
        private Bounds _CreateBounds(Vector3 minIndex, eTiledItemSize itmSize)
        {
            Vector3 size = Vector3.zero;
            Vector3 center = Vector3.zero;
            if (itmSize == eTiledItemSize.eSize_1X1)
            {
                size = new Vector3(1.8f, 1f, 1.8f);
                center = new Vector3(minIndex.x * TiledData.TILE_X_SIZE, 0f, minIndex.z * TiledData.TILE_Z_SIZE);
            }
            else if (itmSize == eTiledItemSize.eSize_2X2)
            {
                size = new Vector3(3.6f, 1f, 3.6f);
                center = new Vector3((minIndex.x + 0.5f) * TiledData.TILE_X_SIZE, 0f, (minIndex.z + 0.5f) * TiledData.TILE_Z_SIZE);
            }
            else if (itmSize == eTiledItemSize.eSize_3X3)
            {
                size = new Vector3(5.4f, 1f, 5.4f);
                center = new Vector3((minIndex.x + 1f) * TiledData.TILE_X_SIZE, 0f, (minIndex.z + 1f) * TiledData.TILE_Z_SIZE);
            }
            return new Bounds(center, size);
        }

        public void LoadData(TiledPool tiledPool)
        {
            // Calls have no effect while an object is attached or when the prop has no view, so
            // repeated load requests do not fetch twice.
            if (m_kGo == null && m_hasView)
            {
                m_kGo = tiledPool.GetUserProp(m_nResID, m_nID, m_nType, m_eTiledItemSize, m_kingdomIndex, m_level, m_nFiring, m_isDamage, m_nCsvID);
                if (m_kGo == null)
                {
                    // A failed pool fetch leaves m_bLoaded false, so a later LoadData call tries
                    // again.
                    return;
                }
                // The offset is half the footprint in tiles, which places the object at the
                // footprint centre. Example: a 2x2 prop at (4, 6) goes to (5 * TILE_X_SIZE, 0, 7 *
                // TILE_Z_SIZE).
                float offset = 0f;
                if (m_eTiledItemSize == eTiledItemSize.eSize_1X1)
                {
                    offset = 0.5f;
                }
                else if (m_eTiledItemSize == eTiledItemSize.eSize_2X2)
                {
                    offset = 1f;
                }
                else if (m_eTiledItemSize == eTiledItemSize.eSize_3X3)
                {
                    offset = 1.5f;
                }
                m_kGo.SetPosition(new Vector3((m_xIndex + offset) * TiledData.TILE_X_SIZE, 0f, (m_zIndex + offset) * TiledData.TILE_Z_SIZE));
                // Pooled objects are reused, so this += must be balanced by the -= in UnLoad, or
                // the handler would fire more than once per click.
                UIEventListener.Get(m_kGo.GetGameObject()).onClick += TiledManager.OnClickDelegate;
                if (TiledManager.s_bHasLuaCallBack && m_bindNameUI)
                {
                    // Passes the prop's type and ID to the Lua function registered on
                    // TiledManager; props with m_bindNameUI false are skipped.
                    Singleton<ScriptMgr>.Instance().CallLua("CallSystem", new object[] { TiledManager.s_callbackSystem, TiledManager.s_callbackFunction, GetUnitType(), GetID() });
                }
                COUNT++;
                m_bLoaded = true;
            }
        }

        public void UnLoad()
        {
            if (m_kGo != null && m_hasView)
            {
                // Removed before m_kGo.UnLoad, so a later user of the same pooled object does not
                // inherit this subscription.
                UIEventListener.Get(m_kGo.GetGameObject()).onClick -= TiledManager.OnClickDelegate;
                m_kGo.UnLoad();
                m_kGo = null;
                m_bLoaded = false;
            }
        }

        public bool IsLoaded()
        {
            // Props without a view report loaded, since LoadData never attaches an object to them.
            if (!m_hasView)
            {
                return true;
            }
            return m_bLoaded;
        }

        /// <summary>
        /// Set by the group on each load request; UnLoadUserProps unloads only when its frame is
        /// later than this value.
        /// </summary>
        public void SetFrameCounter(int frameCounter)
        {
            m_nFrameCounter = frameCounter;
        }

        public int GetFrameCounter()
        {
            return m_nFrameCounter;
        }
    }
}
