/*
 * Instantiates every static prop listed in TiledData once, at construction, under a single root
 * that starts inactive. Each instance takes its position, Y rotation and scale from its
 * StaticTileProp entry. After that, the props are shown, hidden, moved or destroyed together
 * through the root.
 */
using UnityEngine;

namespace TiledMap
{
    public class TiledStaticProp
    {
        private GameObject m_kStaticRoot;

        public TiledStaticProp(TiledData tiledData)
        {
            m_kStaticRoot = new GameObject("StaticPropRoot");
            // With no static props the root still exists, so the other methods remain usable.
            if (tiledData.m_kStaticTileProps == null)
            {
                return;
            }

            int count = tiledData.m_kStaticTileProps.Length;
            for (int i = 0; i < count; i++)
            {
                StaticTileProp prop = tiledData.m_kStaticTileProps[i];
                GameObject prefab = tiledData.m_kTiledItems[prop.m_nItemIndex].m_kTilePrefab;
                GameObject instance = Object.Instantiate<GameObject>(prefab, prop.m_pos, Quaternion.Euler(0f, prop.m_fYRot, 0f));
                instance.transform.parent = m_kStaticRoot.transform;
                instance.transform.localScale = prop.m_scale;
            }
            m_kStaticRoot.SetActive(false);
        }

        public void Clear()
        {
            Object.Destroy(m_kStaticRoot);
        }

        public void SetStaticPropActive(bool active)
        {
            m_kStaticRoot.SetActive(active);
        }

        public void SetPosition(Vector3 vPos)
        {
            // Moving the root shifts every instance together, keeping their relative placement.
            m_kStaticRoot.transform.position = vPos;
        }
    }
}
