/*
 * Loads one 40×40-tile chunk of the map and streams its tile objects in view. Cull turns a world
 * position into a tile index and sweeps blocks of 4×2 tiles outward, left and right, in two-row
 * bands going forward and back. It tests each block against the frustum and loads its tiles, or
 * unloads them in remove mode, plus one block past the edge of the frustum. Each loaded tile is
 * stamped with the frame that last touched it, so an unload pass skips tiles refreshed in that
 * same frame. Objects come from the shared TiledPool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using TiledMap;
using Dijkstra;

namespace TiledMap
{
    // 由tiled编辑的地块

    // tiled地块
    internal class TiledChunk
    {
        // chunk
        private int m_nID = -1;

        // 配置信息
        private TiledData m_kTiledData = null;

        // chunk包围盒
        private Bounds m_kBounds;

        // 运行时节点对象
        private Dictionary<int, RunTimeTiledNode> m_kRunTimeNodes;

        // 用户属性组
        private TiledUserPropsGroup m_kTileUserpropGroup;

        // 物件池
        private TiledPool m_kTiledPool;

        // 静态物件
        private TiledStaticProp m_kTiledStaticProp;

        // 偏移位置
        private Vector3 m_vTileOffset = new Vector3();

        /// <summary>
        /// Frame number of the current Cull. It is stamped on every node that the Cull loads or
        /// finds already loaded.
        /// </summary>
        private int m_nFrameCounter = 0;

        // 可见性
        private bool m_bVisible = false;

        /// <summary>
        /// Must succeed before Cull, which reads the data and node dictionary set here. If it
        /// fails, only the id changes.
        /// </summary>
        public bool LoadChunk(int id, string strTileFile, TiledPool tiledPool, TiledUserPropsGroup tileUserProp)
        {
            m_nID = id;

            TiledData tileData = Resources.Load(strTileFile) as TiledData;
            if (tileData == null)
            {
                Debug.LogError("Load Tile File Failed! " + strTileFile);
                return false;
            }
            if(tileData.m_kStaticTileProps != null)
            {
                m_kTiledStaticProp = new TiledStaticProp(tileData);
            }

            m_kTiledData = tileData;
            m_kTiledPool = tiledPool;
            m_kRunTimeNodes = new Dictionary<int, RunTimeTiledNode>();
            m_kTileUserpropGroup = tileUserProp;

            return true;
        }

        public void UnLoadChunk()
        {
            // The loaded tiles give their objects back to the pool. Cull cannot run again until
            // LoadChunk succeeds, because the node dictionary is gone.
            if (m_kRunTimeNodes != null)
            {
                foreach (RunTimeTiledNode node in m_kRunTimeNodes.Values)
                {
                    if (node.IsLoaded())
                    {
                        node.UnLoadNode();
                    }
                }
            }
            m_kRunTimeNodes = null;
            m_kTiledData = null;
            if (m_kTiledStaticProp != null)
            {
                m_kTiledStaticProp.Clear();
            }
        }

        public TiledData GetTiledData()
        {
            return m_kTiledData;
        }

        public void Cull(Plane[] frustumPlanes, Vector3 position, bool maskRemove, bool onlyUserProp, int frameCount, int maxZOffset)
        {
            m_nFrameCounter = frameCount;

            // Turns the position into a tile index relative to the chunk offset: x 13 with offset
            // 0 and 2-unit tiles gives column 6.
            int xStart = Mathf.FloorToInt((position.x - m_vTileOffset.x) / TiledData.TILE_X_SIZE);
            int zStart = Mathf.FloorToInt((position.z - m_vTileOffset.z) / TiledData.TILE_Z_SIZE);

            int zOffset = 0;
            int allCount = 0;
            // Blocks are 4 tiles wide and 2 deep. Each half-scan covers at most 15 blocks, which
            // is 60 columns.
            const int xStep = 4;
            const int zStep = 2;
            const int maxIteration = 15;

            TileUserProps.COUNT = 0;
            // Forward bands start at the camera row: first rows zStart to zStart+1, then +2 to +3,
            // while the offset stays below maxZOffset. The do-while runs at least one band even
            // when maxZOffset is 0 or less.
            do
            {
                allCount += _ScanlineHalfCull(frustumPlanes, xStart, zStart + zOffset, maskRemove, onlyUserProp, false, xStep, zStep, maxIteration);
                allCount += _ScanlineHalfCull(frustumPlanes, xStart, zStart + zOffset, maskRemove, onlyUserProp, true, xStep, zStep, maxIteration);
                zOffset += zStep;
            } while (zOffset < maxZOffset);
            // Backward bands start at offset 1, covering rows zStart-1 to zStart, then -3 to -2,
            // so no row is skipped.
            zOffset = 1;
            do
            {
                allCount += _ScanlineHalfCull(frustumPlanes, xStart, zStart - zOffset, maskRemove, onlyUserProp, false, xStep, zStep, maxIteration);
                allCount += _ScanlineHalfCull(frustumPlanes, xStart, zStart - zOffset, maskRemove, onlyUserProp, true, xStep, zStep, maxIteration);
                zOffset += zStep;
            } while (zOffset < maxZOffset);

            // IsVisible reports true only between SetPosition and the next Cull.
            m_bVisible = false;
        }

        private bool IsBoxIntersectFrustum(Plane[] frustumPlanes, float xPos, float zPos, int xScale, int zScale)
        {
            // The box is flat, 0.1 high at y 0, and spans xScale × zScale tiles with its minimum
            // corner at (xPos, zPos).
            Vector3 boxSize = new Vector3(TiledData.TILE_X_SIZE * xScale, 0.1f, TiledData.TILE_Z_SIZE * zScale);

            // 得到场景包围盒
            Bounds bounds = new Bounds(new Vector3(xPos, 0.0f, zPos) + boxSize / 2.0f, boxSize);

            // 视锥剔除测试
            return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);
        }

        /// <summary>
        /// Scans one band of rows sideways from xStart and returns how many tile slots it visited,
        /// including slots outside the chunk.
        /// </summary>
        private int _ScanlineHalfCull(Plane[] frustumPlanes, int xStart, int zStart, bool maskRemove, bool onlyUserProp, bool isLeft, int xStep = 4, int zStep = 2, int maxIteration = 15)
        {
            int iterationCount = 0;
            // World z where the band starts, half a tile before its first row.
            float zPos = (zStart - 0.5f) * TiledData.TILE_Z_SIZE + m_vTileOffset.z;
            // The left scan starts one block to the left of xStart, so the two halves never cover
            // the same columns.
            int iterationSize = isLeft ? xStep : 0;
            int iterationTimes = 0;
            int xSign = isLeft ? -1 : 1;
            int scanLength = 0;
            while (true)
            {
                int xScanPos = xStart + iterationSize * xSign;
                int zScanPos = zStart;

                // Scanning stops one block past the chunk edge: at column 44 going right, or below
                // -4 going left.
                if (!isLeft && xScanPos >= TiledData.TILE_X_COUNT + xStep)
                {
                    break;
                }
                if (isLeft && xScanPos < -xStep)
                {
                    break;
                }

                // Example: column 6 with offset 0 gives xPos 11, so the block spans x 11 to 19.
                float xPos = (xScanPos - 0.5f) * TiledData.TILE_X_SIZE + m_vTileOffset.x;
                if (IsBoxIntersectFrustum(frustumPlanes, xPos, zPos, xStep, zStep))
                {
                    for (int i = 0; i < xStep; ++i)
                    {
                        for (int j = 0; j < zStep; ++j)
                        {
                            if (maskRemove)
                            {
                                _UnloadTiledNodes(xScanPos + i, zScanPos + j);
                            }
                            else
                            {
                                _LoadTiledNodes(xScanPos + i, zScanPos + j);
                            }
                            ++iterationCount;
                        }
                    }
                }
                else
                {
                    // 如果当前行没在视锥里面，仍然把该行加载进来
                    // 以保证asyncload物件时不会出现凭空消失
                    ++scanLength;
                    // scanLength is never reset, so the first block outside the frustum is still
                    // processed and the second one ends the scan.
                    if (scanLength > 1)
                    {
                        break;
                    }

                    for (int i = 0; i < xStep; ++i)
                    {
                        for (int j = 0; j < zStep; ++j)
                        {
                            if (maskRemove)
                            {
                                _UnloadTiledNodes(xScanPos + i, zScanPos + j);
                            }
                            else
                            {
                                _LoadTiledNodes(xScanPos + i, zScanPos + j);
                            }
                            ++iterationCount;
                        }
                    }
                }

                iterationSize += xStep;
                iterationTimes += 1;

                if (iterationTimes >= maxIteration)
                {
                    break;
                }
            }

            return iterationCount;
        }

        private void _LoadTiledNodes(int x, int z)
        {
            if(x < 0 || x >= TiledData.TILE_X_COUNT || z < 0 || z >= TiledData.TILE_Z_COUNT)
            {
                return;
            }

            // The key is x*40+z, so tile (3, 5) gets 125.
            int nKey = x * TiledData.TILE_X_COUNT + z;
            RunTimeTiledNode running = null;
            bool bCached = m_kRunTimeNodes.TryGetValue(nKey, out running);
            // A tile that is already loaded only gets its frame refreshed, so an unload pass in
            // the same frame keeps it.
            if (bCached && running.IsLoaded())
            {
                running.SetFrameCounter(m_nFrameCounter);
                return;
            }

            TiledNode node = m_kTiledData.GetTiledNode(x, z);
            if (node != null && node.m_nTiledItemIndex.Count > 0)
            {
                // A known tile that is unloaded is not reloaded while the user props group reports
                // an overlap at its map-wide tile. For example, offset x 80 and x 3 give column
                // 43.
                if (bCached && m_kTileUserpropGroup.HasOverlapProps(
                    (int)(m_vTileOffset.x / TiledData.TILE_X_SIZE + x),
                    (int)(m_vTileOffset.z / TiledData.TILE_Z_SIZE + z), 
                    eTiledItemSize.eSize_1X1, 0))
                {
                    return;
                }

                List<RunTimeTiledGameObject> runtimeObjs = new List<RunTimeTiledGameObject>();
                for (int i = 0; i < node.m_nTiledItemIndex.Count; ++i)
                {
                    // The node's indices point into m_kTileProps, and each prop's item index picks
                    // the pooled object.
                    TileProp prop = m_kTiledData.m_kTileProps[node.m_nTiledItemIndex[i]];

                    RunTimeTiledGameObject runtimeObj = m_kTiledPool.Get(prop.m_nItemIndex, true, m_kTiledData);
                    if (runtimeObj != null)
                    {
                        // Prop positions are local to the chunk and are shifted by the chunk
                        // offset.
                        runtimeObj.SetTransform(prop.m_pos + m_vTileOffset, prop.m_fYRot, prop.m_scale);
                        runtimeObjs.Add(runtimeObj);
                    }
                }
                // A known tile reuses its entry with the new objects and the current frame.
                if (bCached)
                {
                    running.SetObjs(runtimeObjs.ToArray());
                    running.SetFrameCounter(m_nFrameCounter);
                }
                else
                {
                    m_kRunTimeNodes.Add(nKey, new RunTimeTiledNode(runtimeObjs.ToArray(), m_nFrameCounter));
                }
            }
        }

        private void _UnloadTiledNodes(int x, int z)
        {
            int nKey = x * TiledData.TILE_X_COUNT + z;
            RunTimeTiledNode running = null;
            bool bCached = m_kRunTimeNodes.TryGetValue(nKey, out running);
            if (bCached && running.IsLoaded())
            {
                // 曾经加载过该物件，且不是当前帧被裁剪出去
                if (running.GetFrameCounter() < m_nFrameCounter)
                {
                    running.UnLoadNode();
                }
            }
        }

        // 获取tile的包围盒
        public Bounds GetBounds()
        {
            return m_kBounds;
        }

        // 设置tile的位置和偏移值
        public void SetPosition(Vector3 pos)
        {
            // Cull uses this offset for every index and position, so it is set before culling.
            m_vTileOffset = pos;
            m_kBounds = new Bounds(new Vector3(1.0f, 0.0f, 1.0f), new Vector3(TiledData.TILE_X_SIZE, 0.0f, TiledData.TILE_Z_SIZE));
            m_kBounds.center = m_kBounds.center + m_vTileOffset;

            // static props
            if(m_kTiledStaticProp != null)
            {
                m_kTiledStaticProp.SetStaticPropActive(true);
                m_kTiledStaticProp.SetPosition(pos);
            }

            m_bVisible = true;
        }

        public bool IsVisible()
        {
            return m_bVisible;
        }

        // 是否被非动态物件占据
        public bool IsOccupied(int x, int z)
        {
            if (x >= TiledData.TILE_X_COUNT || x < 0 || z >= TiledData.TILE_Z_COUNT || z < 0)
            {
                // Tiles outside the chunk count as occupied. Inside the chunk, the node's
                // m_UnReplacable flag decides.
                return true;
            }
            return m_kTiledData.m_kTiledNodes[x * TiledData.TILE_X_COUNT + z].m_UnReplacable;
        }
    }
}
