/*
 * A pooled map object (a tile item or a user prop's view) and the objects one loaded tile holds.
 * Hiding an object gives it back to TiledPool, which hands hidden objects out again.
 */
using UnityEngine;

namespace TiledMap
{
    /// <summary>
    /// Pairs a GameObject with its item size and type. The hidden flag and the object's active
    /// state are changed together only through SetHiddenState.
    /// </summary>
    public class RunTimeTiledGameObject
    {
        private GameObject m_kGo;
        private eTiledItemSize m_eSize;
        private eTiledItemType m_eType;
        private bool m_bHidden = false;
        private FiefKingdomControl m_kKingdomCtrl;
        private TiledpropLevelSetter m_kLevelSetter;

        public RunTimeTiledGameObject(GameObject go, eTiledItemSize size, eTiledItemType type)
        {
            m_kGo = go;
            m_eSize = size;
            m_eType = type;
            // Both components are looked up once, inactive children included, so an object that
            // starts hidden still finds them; either may be null if the prefab lacks it.
            m_kKingdomCtrl = go.GetComponentInChildren<FiefKingdomControl>(true);
            m_kLevelSetter = go.GetComponentInChildren<TiledpropLevelSetter>(true);
        }

        public GameObject GetGameObject()
        {
            return m_kGo;
        }

        public bool IsHidden()
        {
            return m_bHidden;
        }

        public void SetHiddenState(bool bHidden)
        {
            // Hidden always means inactive: the flag and SetActive are set from the same value.
            m_bHidden = bHidden;
            m_kGo.SetActive(!bHidden);
        }

        // 回收到池中
        public void UnLoad()
        {
            // Unloading only hides the object; it is not destroyed, so the pool can hand it out
            // again.
            SetHiddenState(true);
        }

        public void SetPosition(Vector3 pos)
        {
            m_kGo.transform.position = pos;
        }

        public void SetTransform(Vector3 pos, float fYRot, Vector3 scale)
        {
            m_kGo.transform.position = pos;
            m_kGo.transform.rotation = Quaternion.Euler(0f, fYRot, 0f);
            m_kGo.transform.localScale = scale;
        }

        public FiefKingdomControl GetKingdomController()
        {
            return m_kKingdomCtrl;
        }

        public TiledpropLevelSetter GetLevelSetter()
        {
            return m_kLevelSetter;
        }

        // 图片板: the prefab's "PicBoard" child shows the picture at the height, "PicBoardBg" its
        // background; no picture hides both
        public void SetPicBoard(string strPath, float fHight, string strBgPath, Vector3 kBGPos, Vector3 kScale, Vector3 kBGScale)
        {
            _SetBoard("PicBoard", strPath, new Vector3(0f, fHight, 0f), kScale);
            // When strPath is null or empty the background receives null as well, so it hides
            // together with the picture.
            _SetBoard("PicBoardBg", string.IsNullOrEmpty(strPath) ? null : strBgPath, kBGPos, kBGScale);
        }

        private void _SetBoard(string name, string strTex, Vector3 pos, Vector3 scale)
        {
            // Transform.Find with a plain name looks only at direct children; a prefab without the
            // named child is left untouched.
            Transform board = m_kGo.transform.Find(name);
            if (board == null)
            {
                return;
            }
            // An empty or null texture path deactivates the board and skips the rest.
            board.gameObject.SetActive(!string.IsNullOrEmpty(strTex));
            if (!string.IsNullOrEmpty(strTex))
            {
                board.localPosition = pos;
                board.localScale = scale;
                // The texture is loaded synchronously on every call. Reading .material gives this
                // renderer its own copy of the material, so other objects that share it keep their
                // texture.
                board.GetComponent<Renderer>().material.mainTexture = ResourceMgr.SyncLoadResource<Texture>(strTex);
            }
        }

        public RunTimeTiledGameObject CloneObj(GameObject parent)
        {
            // The clone copies the source's active state, yet its hidden flag starts as false,
            // because it is built by the constructor.
            GameObject go = Object.Instantiate<GameObject>(m_kGo);
            go.transform.parent = parent.transform;
            return new RunTimeTiledGameObject(go, m_eSize, m_eType);
        }
    }

    /// <summary>
    /// The objects of one loaded tile, plus the pass number that last touched it.
    /// </summary>
    public class RunTimeTiledNode
    {
        private RunTimeTiledGameObject[] m_kObjs;
        private int m_nFrameCounter;
        private bool m_bLoaded;

        public RunTimeTiledNode(RunTimeTiledGameObject[] objs, int frameCounter)
        {
            // A node counts as loaded as soon as it is built, since SetObjs sets the flag.
            SetObjs(objs);
            m_nFrameCounter = frameCounter;
        }

        public bool IsLoaded()
        {
            return m_bLoaded;
        }

        public void SetFrameCounter(int frameCounter)
        {
            m_nFrameCounter = frameCounter;
        }

        public int GetFrameCounter()
        {
            return m_nFrameCounter;
        }

        public void SetObjs(RunTimeTiledGameObject[] objs)
        {
            m_kObjs = objs;
            m_bLoaded = true;
        }

        public void UnLoadNode()
        {
            // Each object is hidden and so handed back to the pool. The array is then dropped and
            // the node counts as unloaded until SetObjs gives it objects again.
            for (int i = 0; i < m_kObjs.Length; ++i)
            {
                m_kObjs[i].UnLoad();
            }
            m_kObjs = null;
            m_bLoaded = false;
        }
    }
}
