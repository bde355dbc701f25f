/*
 * Serializable data that describes one map chunk: an item catalog, per-tile nodes, placed and
 * static props, and fog values. It is held by the TiledData asset that TiledChunk loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TiledMap
{
    public class TiledConfig : MonoBehaviour
    {
        public eTiledItemSize m_eSize;
        public eTiledItemType m_eTileType;
    }

    /// <summary>
    /// 子物体
    /// </summary>
    [Serializable]
    public class TiledItem
    {
        /// <summary>
        /// 地块预设
        /// </summary>
        public GameObject m_kTilePrefab;

        /// <summary>
        /// 地块类型
        /// </summary>
        public eTiledItemType m_eTileType;

        /// <summary>
        /// 地块大小
        /// </summary>
        public eTiledItemSize m_eTileSize;
    }

    /// <summary>
    /// 地块
    /// </summary>
    [Serializable]
    public class TiledNode
    {
        /// <summary>
        /// 地块
        /// </summary>
        public List<int> m_nTiledItemIndex = null;

        /// <summary>
        /// 不可替代的，坐标放一个物件时，不会剔除tile
        /// </summary>
        public bool m_UnReplacable = false;
    }

    /// <summary>
    /// 物件属性
    /// </summary>
    [Serializable]
    public class TileProp
    {
        /// <summary>
        /// 物件id
        /// </summary>
        public int m_nItemIndex;

        /// <summary>
        /// 物件坐标
        /// </summary>
        public Vector3 m_pos;

        /// <summary>
        /// 物件y轴旋转
        /// </summary>
        public float m_fYRot;

        /// <summary>
        /// 物件缩放
        /// </summary>
        public Vector3 m_scale = Vector3.one;
    }

    /// <summary>
    /// 静态物体属性
    /// </summary>
    [Serializable]
    public class StaticTileProp
    {
        /// <summary>
        /// 可合并的静态物体id
        /// </summary>
        public int m_nItemIndex;

        /// <summary>
        /// 物件坐标
        /// </summary>
        public Vector3 m_pos;

        /// <summary>
        /// 物件y轴旋转
        /// </summary>
        public float m_fYRot;

        /// <summary>
        /// 物件缩放
        /// </summary>
        public Vector3 m_scale = Vector3.one;
    }

    /// <summary>
    /// Holds one set of fog values whose names and types match Unity's RenderSettings fog
    /// properties.
    /// </summary>
    [Serializable]
    public class FogSetting
    {
        public bool fogEnabled;
        public Color fogColor;
        public float fogDensity;
        public float fogEndDistance;
        public FogMode fogMode;
        public float fogStartDistance;
    }

    /// <summary>
    /// 配置表
    /// </summary>
    [Serializable]
    public class TiledData : ScriptableObject
    {
        /// <summary>
        /// A chunk is 40×40 tiles, and its nodes are stored per tile in one flat array.
        /// </summary>
        public const int TILE_X_COUNT = 40;
        public const int TILE_Z_COUNT = 40;
        public const float TILE_X_SIZE = 2.0f;
        public const float TILE_Z_SIZE = 2.0f;
        /// <summary>
        /// Chunk size in world units: 40 tiles × 2 units gives 80 on each axis.
        /// </summary>
        public const float TILE_X_CHUNK_SIZE = TILE_X_COUNT * TILE_X_SIZE;
        public const float TILE_Z_CHUNK_SIZE = TILE_Z_COUNT * TILE_Z_SIZE;

        /// <summary>
        /// 地块
        /// </summary>
        public TiledItem[] m_kTiledItems = null;

        /// <summary>
        /// 地块节点
        /// </summary>
        public TiledNode[] m_kTiledNodes = null;

        /// <summary>
        /// 物件属性
        /// </summary>
        public TileProp[] m_kTileProps = null;

        /// <summary>
        /// When this is non-null, TiledChunk.LoadChunk builds a static-prop object from it.
        /// </summary>
        public StaticTileProp[] m_kStaticTileProps = null;

        /// <summary>
        /// 获取地块节点
        /// </summary>
        public TiledNode GetTiledNode(int xIndex, int zIndex)
        {
            // Returns null when there is no node array or an index falls outside 0 to 39.
            if(m_kTiledNodes == null || xIndex < 0 || zIndex < 0 || xIndex >= TILE_X_COUNT || zIndex >= TILE_Z_COUNT)
            {
                return null;
            }

            // The flat index is x*40+z, so (0, 39) is 39 and (1, 0) is 40.
            return m_kTiledNodes[xIndex * TILE_X_COUNT + zIndex];
        }

        /// <summary>
        /// 加载地块
        /// </summary>
        public void LoadTile(int xIndex, int zIndex)
        {
            TiledNode node = GetTiledNode(xIndex, zIndex);
            if (node == null)
            {
                return;
            }
            // Here the node's indices select entries in m_kTiledItems. One prefab is created per
            // index at the tile's position, its index times the tile size.
            for (int i = 0; i < node.m_nTiledItemIndex.Count; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(m_kTiledItems[node.m_nTiledItemIndex[i]].m_kTilePrefab);
                go.transform.position = new Vector3(xIndex * TILE_X_SIZE, 0.0f, zIndex * TILE_Z_SIZE);
            }
        }
    }
}
