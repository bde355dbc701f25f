/*
 * Shows a projectile that rides on a "Dummy" child of this object and is thrown at m_kTarget when
 * an AnimationEventBroadcaster event fires. Start loads the trail, hit and curve prefabs once and
 * gives them to a BulletBase that never auto-destroys. Update switches between three states:
 * following the dummy, flying through BulletBase.Update, or waiting m_kHideTime after arrival
 * before snapping back to the dummy. OnAnimationThrowEnd and OnArrive only set flags and a timer
 * that Update reads.
 */
using LuaInterface;
using System;
using UnityEngine;

public class BulletThrow : MonoBehaviour {
    public String m_kTrailFxPath; //子弹
    public String m_kHitFxPath; //命中特效
    public String m_kCurvePath; //轨道控制
    public Transform m_kTarget;
    public Vector3 m_kOffset = Vector3.zero;
    public float m_kFlyTime; //飞行时间
    public float m_kHideTime = 0.3f; //命中之后子弹消失时间
    public float m_kFlyHeight; //飞行高度

    private GameObject m_kTrailFx; //动态生成的子弹特效
    private GameObject m_kHitFx = null; //动态生产的命中特效
    private GameObject m_kCurve = null; //临时生产的
    private Transform m_kTrans; //本物体Transform
    private Transform m_kDummyNode = null; //本物体的飞行点


    /// <summary>
    /// True while the trail rides on the dummy; OnAnimationThrowEnd clears it to start the flight.
    /// </summary>
    private bool m_bFollowing = true;
    private BulletBase m_kBullet = new BulletBase();
    private AnimationEventBroadcaster m_kBroadcaster = null; //动画回调
    /// <summary>
    /// Time.time at which a hidden trail reappears on the dummy; 0 means no return is pending.
    /// </summary>
    private float m_fActiveTime = 0f;
    /// <summary>
    /// Makes the flight retarget exactly once per throw, on the first flying frame.
    /// </summary>
    private bool m_bOnce = false;

    void Start() {
        m_kTrailFx = ResourceMgr.LoadResource<GameObject>(m_kTrailFxPath, true, false, null, null); //加载动态生成的子弹特效
        m_kHitFx = ResourceMgr.LoadResource<GameObject>(m_kHitFxPath, true, false, null, null); //加载动态生产的命中特效
        m_kCurve = ResourceMgr.LoadResource<GameObject>(m_kCurvePath, true, false, null, null); //加载临时生产的

        m_kTrailFx.SetActive(false);
        m_kHitFx.SetActive(false);

        GameObject dummy = UnityTools.FindRecursive(this.gameObject, "Dummy");
        if (dummy != null)
            m_kDummyNode = dummy.transform;

        m_kTrans = this.transform;

        m_kBullet.ArrivedCallback += OnArrive;

        m_kBroadcaster = this.GetComponentInChildren<AnimationEventBroadcaster>(true);

        if (m_kBroadcaster != null)
            m_kBroadcaster.events += OnAnimationThrowEnd;

        if (m_kTarget != null)
            m_kTrans.LookAt(m_kTarget);

        if (m_kDummyNode == null)
            return;

        // This only prepares the bullet's objects, aiming at this object's own transform. The real
        // flight is aimed later by SetNewTarget from the dummy to m_kTarget.
        m_kBullet.SetTrackingBullet(m_kDummyNode.position, m_kTrans, m_kFlyTime, m_kFlyHeight, m_kTrailFx, m_kCurve, m_kHitFx, null, false, 0, true, m_kOffset);
    }

    void Update() {

        if (m_kDummyNode == null || m_kTrailFx == null)
            return;

        // Return after a hit. For example, arriving at time 5.0 with m_kHideTime 0.3 sets the
        // timer to 5.3, and the first frame after 5.3 puts the trail back on the dummy and resumes
        // following.
        if (m_fActiveTime > 0 && Time.time > m_fActiveTime) {
            m_fActiveTime = 0f;
            m_kTrailFx.transform.position = m_kDummyNode.position;
            if (m_kTrailFx.activeSelf == false) {
                m_kTrailFx.SetActive(true);
            }
            m_bFollowing = true;
            if (m_kTarget != null)
                m_kTrans.LookAt(m_kTarget);
        } else if (m_bFollowing == true) {
            m_kTrailFx.transform.position = m_kDummyNode.position;
            if (m_kTrailFx.activeSelf == false) {
                m_kTrailFx.SetActive(true);
            }
        } else {
            // Flying state; this also runs while waiting after arrival, when BulletBase.Update
            // returns early because its bullet has stopped.
            if (m_kTarget != null) {
                if (m_bOnce == true) {
                    m_bOnce = false;
                    m_kBullet.SetNewTarget(m_kDummyNode, m_kTarget);
                }
                m_kBullet.Update();
            }
        }
    }

    void OnDestroy() {
        if (m_kBroadcaster != null) {
            m_kBroadcaster.events -= OnAnimationThrowEnd;
        }

        if (m_kTrailFx)
            GameObject.Destroy(m_kTrailFx);
        if (m_kHitFx != null)
            GameObject.Destroy(m_kHitFx);
        if (m_kCurve != null)
            GameObject.Destroy(m_kCurve);
    }

    //动作播放结束之后, 子弹启动飞行
    void OnAnimationThrowEnd() {
        // Cancels any pending return so a new throw is not overridden by an earlier arrival's
        // timer.
        m_fActiveTime = 0;
        m_bFollowing = false;
        m_bOnce = true;
    }

    //飞行结束之后命中特效进行显示, 子弹隐藏
    void OnArrive() {
        // The bullet was set up with autoDestroy false, so its effects are only hidden and this
        // component still owns them until OnDestroy.
        m_fActiveTime = Time.time + m_kHideTime;
        m_kTrailFx.SetActive(false);
    }

    public void SetTarget(Transform tar) {
        if (tar != m_kTarget) {
            m_kTarget = tar;
        }
    }
    //再封装两个接口主要提供给lua使用
    public void Pause() {
        m_kBullet.Pause();
    }
    public void Resume() {
        m_kBullet.Resume();
    }
}
