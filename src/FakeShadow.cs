/*
 * Keeps one slot in the shared ShadowPool that Game provides. Start gets the pool and takes a slot
 * id, where -1 means no slot is held. Every frame Update first resets the UVs if the pool's
 * material type has changed. It then sends either the four stored corner points (atlas material)
 * or the transform position and radius (other material). Show and Hide take and release the slot;
 * CharacterLODCtrl and the quality level both drive them.
 */
using UnityEngine;

public class FakeShadow : QualitySetterBehavior
{    
    private int m_nShadowID = -1;

    private Transform m_playerTransform;

    public ShadowPool.SHADOWTYPE m_eShadowType = ShadowPool.SHADOWTYPE.ST_ATTACH_GROUND_ZERO;
    public float m_radius = 0.7f;

    public ShadowPool m_kShadowPool;
    private EMILITYPE m_miliType;
    
    /// <summary>
    /// 左下角 右下角 右上角 左上角
    /// </summary>
    private Vector3 m_ld;
    /// <summary>
    /// 左下角 右下角 右上角 左上角
    /// </summary>
    private Vector3 m_rd;
    /// <summary>
    /// 左下角 右下角 右上角 左上角
    /// </summary>
    private Vector3 m_ru;
    /// <summary>
    /// 左下角 右下角 右上角 左上角
    /// </summary>
    private Vector3 m_lu;

    private ShadowPool.ShadowMaterial m_prevMtl;

    public QualityLevel qualityLevel = QualityLevel.Low;

    /// <summary>
    /// A current quality ranked above `qualityLevel` releases the slot and disables the component,
    /// which stops Update; any other level re-enables it and takes a slot.
    /// </summary>
    public override void UseQualityLevel(QualityLevel currentQuality)
    {
        if (currentQuality > qualityLevel)
        {
            HideShadow();
            this.enabled = false;
            return;
        }

        this.enabled = true;
        ShowShadow();
    }

    /// <summary>
    /// 设置车的四个轮子的坐标
    /// </summary>
    /// <param name="ld"></param>
    /// <param name="rd"></param>
    /// <param name="ru"></param>
    /// <param name="lu"></param>
    public void SetPositions(Vector3 ld, Vector3 rd, Vector3 ru, Vector3 lu)
    {
        // Stored here and used only while the pool uses SM_ATLAS; each frame passes them in the
        // order ld, rd, ru, lu.
        m_ld = ld;
        m_rd = rd;
        m_ru = ru;
        m_lu = lu;
    }

    /// <summary>
    /// 设置阴影的半径
    /// </summary>
    /// <param name="radius">半径值</param>
    public void SetRadius(float radius)
    {
        m_radius = radius;
    }

    public void SetMiliType(EMILITYPE miliType)
    {
        // Values above 3 are folded down by 3, so 4→1, 5→2 and 6→3, while 0–3 stay unchanged.
        m_miliType = (EMILITYPE)((int)miliType > 3 ? (int)miliType - 3 : (int)miliType);
        // Runs Start early when no slot is held, so the pool and a slot id exist before ResetUV.
        if(m_nShadowID == -1)
            Start();
        if (m_kShadowPool != null)
        {
            m_kShadowPool.ResetUV((int)m_miliType, m_nShadowID);
        }
    }

    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_kShadowPool != null)
        {
            // UVs are reset before the position update, so both happen in the same frame.
            OnShadowMtlChange();
            if (m_kShadowPool.m_eMtlType == ShadowPool.ShadowMaterial.SM_ATLAS)
            {
                m_kShadowPool.UpdateShadowPosition(m_nShadowID, m_ld, m_rd, m_ru, m_lu, m_eShadowType);
            }
            else if (m_kShadowPool.m_eMtlType == ShadowPool.ShadowMaterial.SM_PRISSILE)
            {
                m_kShadowPool.UpdateShadowPosition(m_nShadowID, m_playerTransform.position, m_eShadowType, m_radius);
            }
        }
    }

    public override void Start() 
    {
        m_playerTransform = gameObject.transform;
        m_kShadowPool = Game.Instance().GetShadowPool();
        if (m_kShadowPool != null)
        {
            m_prevMtl = m_kShadowPool.m_eMtlType;
            // The guard keeps a second Start call (after SetMiliType already ran it) from taking
            // another slot.
            if(m_nShadowID == -1)
                m_nShadowID = m_kShadowPool.ApplyShadow((int)m_miliType);
        }
        base.Start();
    }



    /// <summary>
    /// 监听阴影材质的改变 如果改变 reset uv
    /// </summary>
    void OnShadowMtlChange()
    {
        if (m_kShadowPool != null)
        {
            if (m_kShadowPool.m_eMtlType != m_prevMtl)
            {
                m_kShadowPool.ResetUV((int)m_miliType, m_nShadowID);
                m_prevMtl = m_kShadowPool.m_eMtlType;
            }
        }

    }

    public void ShowShadow()
    {
        if (m_kShadowPool != null)
        {
            // Repeated calls keep the same slot; a new one is taken only after HideShadow or
            // OnDestroy has set the id back to -1.
            if (m_nShadowID == -1)
                m_nShadowID = m_kShadowPool.ApplyShadow((int)m_miliType);
        }
    }

    public void HideShadow()
    {
        if (m_kShadowPool != null)
        {
            m_kShadowPool.ReleaseShadow(m_nShadowID);
            m_nShadowID = -1;
        }
    }


    /// <summary>
    /// 当物体销毁时,登记回阴影列表
    /// </summary>
    void OnDestroy()
    {
        if (m_kShadowPool != null)
        {
            m_kShadowPool.ReleaseShadow(m_nShadowID);
            m_nShadowID = -1;
        }
    }

    /// <summary>
    /// 当Shadow池销毁时,把池指针置null,防止销毁团队界面时,阴影池已经销毁了,Shadow还要使用
    /// </summary>
    void OnShadowPoolDestroy()
    {
        // After this runs, every pool-dependent method does nothing, because each one checks
        // `m_kShadowPool` first.
        m_kShadowPool = null;
    }
}
