/*
 * Indexes placed props twice, by packed anchor tile and by prop ID, and keeps both dictionaries in
 * step on add and remove. Tile-based calls load and unload a prop's object, with a frame stamp
 * deciding whether an unload is allowed. ID-based calls look up a prop's object, position or
 * instance. HasOverlapProps checks a candidate footprint against the bounds of nearby props before
 * a placement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TiledMap
{
    internal class TiledUserPropsGroup
    {
        /// <summary>
        /// Keyed by GetUserPropTileIndex of the anchor tile, so at most one prop can be anchored on
        /// each tile.
        /// </summary>
        private Dictionary<ulong, TileUserProps> m_kTileUserProps = new Dictionary<ulong, TileUserProps>();
        /// <summary>
        /// Keyed by prop ID, and holding the same instances as the tile dictionary.
        /// </summary>
        private Dictionary<ulong, TileUserProps> m_kTileIDUserProps = new Dictionary<ulong, TileUserProps>();

        public void LoadUserProps(ulong tileIndex, TiledPool dataPool, int frameCount)
        {
            TileUserProps props;
            if (m_kTileUserProps.TryGetValue(tileIndex, out props))
            {
                props.LoadData(dataPool);
                // Stamped even when LoadData does nothing, so the unload guard tracks the latest
                // request.
                props.SetFrameCounter(frameCount);
            }
        }

        public void UnLoadUserProps(ulong tileIndex, TiledPool dataPool, int frameCount)
        {
            TileUserProps props;
            // Unloads only for a strictly later frame. Example: after a load with frameCount 10,
            // an unload call with 10 keeps the object and one with 11 releases it.
            if (m_kTileUserProps.TryGetValue(tileIndex, out props) && frameCount > props.GetFrameCounter())
            {
                props.UnLoad();
            }
        }

        public TileUserProps GetUserProps(ulong tileIndex)
        {
            TileUserProps props;
            if (m_kTileUserProps.TryGetValue(tileIndex, out props))
            {
                return props;
            }
            return null;
        }

        public GameObject GetUserPropObj(ulong id)
        {
            TileUserProps props;
            if (m_kTileIDUserProps.TryGetValue(id, out props))
            {
                return props.GetGameObject();
            }
            return null;
        }

        public Vector3 GetUserPropObjPosition(ulong id)
        {
            TileUserProps props;
            if (m_kTileIDUserProps.TryGetValue(id, out props))
            {
                return new Vector3(props.GetX(), 0f, props.GetZ());
            }
            // An unknown ID gives a fixed far-off vector instead of failing.
            return new Vector3(10000f, 10000f, 10000f);
        }

        public TileUserProps GetUserProp(ulong id)
        {
            TileUserProps props;
            if (m_kTileIDUserProps.TryGetValue(id, out props))
            {
                return props;
            }
            return null;
        }

        public bool IsTheSameProp(ulong nId, ulong tileIndex)
        {
            TileUserProps props;
            if (m_kTileUserProps.TryGetValue(tileIndex, out props) && props.IsEqual(nId))
            {
                return true;
            }
            return false;
        }

        public void ClearProps()
        {
            m_kTileUserProps.Clear();
            m_kTileIDUserProps.Clear();
        }

        public bool ContainUserProps(ulong tileIndex)
        {
            return m_kTileUserProps.ContainsKey(tileIndex);
        }

        public void AddUserProps(TiledUserPropData propData)
        {
            ulong tileIndex = TileUserProps.GetUserPropTileIndex(propData.m_xIndex, propData.m_zIndex);
            // An occupied tile is never replaced. The same ID only recomputes its bounds at the
            // unchanged coordinates, and a different ID is ignored.
            if (m_kTileUserProps.ContainsKey(tileIndex))
            {
                TileUserProps existing = m_kTileUserProps[tileIndex];
                if (existing.GetID() == propData.m_nID)
                {
                    m_kTileUserProps[tileIndex].SetPos(propData.m_xIndex, propData.m_zIndex);
                }
                return;
            }

            TileUserProps props = new TileUserProps(propData);
            m_kTileUserProps.Add(tileIndex, props);
            // Dictionary.Add throws if this ID is already anchored at another tile.
            m_kTileIDUserProps.Add(propData.m_nID, props);
        }

        public bool RemoveUserProps(ulong propID, bool removeObj)
        {
            TileUserProps props;
            // Both entries are removed together. With removeObj false, any loaded object stays in
            // the scene but is no longer tracked here.
            if (m_kTileIDUserProps.TryGetValue(propID, out props) && props.IsEqual(propID))
            {
                if (removeObj)
                {
                    props.UnLoad();
                }
                m_kTileUserProps.Remove(props.GetTileIndex());
                m_kTileIDUserProps.Remove(propID);
                return true;
            }
            return false;
        }

        public bool HasOverlapProps(int xIndex, int zIndex, eTiledItemSize itmSize, ulong propID = 0UL)
        {
            // A prop with the given ID that is already anchored on the target tile is not reported
            // as overlapping itself; a propID of 0 skips this check.
            if (propID != 0ul && IsTheSameProp(propID, TileUserProps.GetUserPropTileIndex(xIndex, zIndex)))
            {
                return false;
            }

            // The scan starts two tiles back because a 3x3 prop anchored up to two tiles lower can
            // still reach the candidate. It extends forward by the candidate's size minus one.
            // Example: a 2x2 at (10, 10) scans x and z from 8 to 11, sixteen tiles.
            int minX = xIndex - 2;
            int minZ = zIndex - 2;
            int maxX = xIndex;
            int maxZ = zIndex;
            if (itmSize == eTiledItemSize.eSize_2X2)
            {
                maxX = xIndex + 1;
                maxZ = zIndex + 1;
            }
            else if (itmSize == eTiledItemSize.eSize_3X3)
            {
                maxX = xIndex + 2;
                maxZ = zIndex + 2;
            }

            for (int x = minX; x <= maxX; x++)
            {
                for (int z = minZ; z <= maxZ; z++)
                {
                    ulong tileIndex = TileUserProps.GetUserPropTileIndex(x, z);
                    if (m_kTileUserProps.ContainsKey(tileIndex))
                    {
                        TileUserProps props = m_kTileUserProps[tileIndex];
                        // Anchors found in the window are confirmed with a bounds test, since a
                        // nearby anchor does not always mean an overlap.
                        if (props.IsOverlap(xIndex, zIndex, itmSize))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
