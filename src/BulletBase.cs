/*
 * Moves one visual effect from a source point toward a fixed point or a followed Transform along a
 * shape played by an FxCurveAnimation on a separate curve-control object. A setup method
 * (SetBullet, SetTrackingBullet, SetNewTarget or CloneBullet) must run first; it caches the curve
 * and effect transforms, the flight direction and distance, and sets m_bInited. After that, the
 * owner calls Update each frame, which maps the curve object's local position into world space and
 * places the effect there. When the curve animation ends, Update shows the hit effect, schedules
 * its removal, destroys or hides the effect, clears m_bInited and invokes ArrivedCallback.
 */
using UnityEngine;
using System;

[Serializable]
class BulletBase {
    public delegate void OnArrived();

    /// <summary>
    /// Used by the parameterless SetTrackingBullet and set by SetNewTarget; the other setup methods
    /// take the source as a Vector3 instead.
    /// </summary>
    public Transform m_srcTransform;
    public Transform m_targetTransform;
    /// <summary>
    /// Added to the target position whenever a tracking bullet recomputes its direction and
    /// distance.
    /// </summary>
    public Vector3 m_kOffset;
    public GameObject m_kEffect;
    public GameObject m_kCurveControl;
    public GameObject m_kHitEffect;
    public float m_duration;
    /// <summary>
    /// Roll in degrees about the flight axis, applied in Update; MultiBullet randomises it per
    /// bullet so copies fan out around the same line.
    /// </summary>
    public float m_rotAngle;

    /// <summary>
    /// Extra object handed in by the caller and destroyed by Fini; MultiBullet passes a per-bullet
    /// holder here.
    /// </summary>
    GameObject m_kBulletGo = null;

    Vector3 m_src;
    Vector3 m_target;
    /// <summary>
    /// Rotation whose forward axis points from m_src to the target; with m_dist it turns curve
    /// space into world space.
    /// </summary>
    Quaternion m_dirQuat;
    float m_dist;
    bool m_bTrackTarget = false;
    FxCurveAnimation m_kCurveAnimation;
    Transform m_kCachedTransform = null;
    Transform m_kCachedEffectTransform = null;
    /// <summary>
    /// Gate for Update and Fini; true only after a setup found an effect, a curve control and an
    /// FxCurveAnimation, and cleared again on arrival.
    /// </summary>
    bool m_bInited = false;
    /// <summary>
    /// When true, arrival calls Fini; when false, the effect is only hidden so it can be reused, as
    /// BulletThrow does.
    /// </summary>
    bool m_bAutoDestroy = false;
    bool m_bAlignWithMovingDir = true;
    /// <summary>
    /// Non-zero values are sent to the Lua "event_dispatch" call on arrival; zero sends nothing.
    /// </summary>
    int m_buff_id = 0;
    public OnArrived ArrivedCallback;

    // 拷贝一份新的自己
    public BulletBase CloneBullet(Transform root) {
        // The clone flies on the same computed path as this bullet but gets its own instantiated
        // effect, curve control and hit effect, parented under root. It is marked started and
        // auto-destroying, so it cleans itself up on arrival.
        BulletBase nb = new BulletBase();
        nb.m_srcTransform = m_srcTransform;
        nb.m_targetTransform = m_targetTransform;
        nb.m_kOffset = m_kOffset;

        nb.m_kEffect = GameObject.Instantiate(m_kEffect);
        nb.m_kEffect.transform.parent = root;

        nb.m_kCurveControl = GameObject.Instantiate(m_kCurveControl);
        if (m_kHitEffect != null) {
            nb.m_kHitEffect = GameObject.Instantiate(m_kHitEffect);
            nb.m_kHitEffect.SetActive(false);
        }
        nb.m_kCurveControl.transform.parent = root;
        nb.m_duration = m_duration;

        // Copied rather than recomputed, so the clone keeps this bullet's current direction and
        // distance without a setup call.
        nb.m_src = m_src;
        nb.m_target = m_target;
        nb.m_dirQuat = m_dirQuat;
        nb.m_dist = m_dist;
        nb.m_bTrackTarget = m_bTrackTarget;
        nb.m_rotAngle = m_rotAngle;
        nb.m_kCurveAnimation = nb.m_kCurveControl.GetComponent<FxCurveAnimation>();
        nb.m_kCachedTransform = nb.m_kCurveControl.transform;
        nb.m_kCachedTransform.position = Vector3.zero;
        nb.m_kCachedTransform.rotation = Quaternion.identity;
        nb.m_kCachedEffectTransform = nb.m_kEffect.transform;
        // Restarts the copied animation from its beginning so the clone does not inherit the
        // source's progress.
        nb.m_kCurveAnimation.ResetAnimation();
        nb.m_bInited = true;
        nb.m_bAutoDestroy = true;
        nb.m_bAlignWithMovingDir = m_bAlignWithMovingDir;
        return nb;
    }

    public void Update() {
        if (m_bInited == false) {
            return;
        }

        // A tracking bullet keeps m_src fixed but re-aims and re-measures to the moving target
        // every frame, so the curve stretches to follow it.
        if (m_bTrackTarget && m_targetTransform != null) {
            m_dirQuat = Quaternion.LookRotation(((m_targetTransform.position + m_kOffset) - m_src).normalized);
            m_dist = ((m_targetTransform.position + m_kOffset) - m_src).magnitude;
        }

        Vector3 curvePos = m_kCachedTransform.position;
        // Only z is scaled by the distance; x and y stay in curve units. For example, a curve
        // position of (1, 2, 0.5) with m_dist 10 becomes (1, 2, 5), that is, halfway along a
        // 10-unit flight, 1 unit sideways and 2 units up before rotation.
        curvePos.z *= m_dist;
        // Rotations apply right to left: the curve object's own rotation first, then the roll of
        // m_rotAngle about forward, then m_dirQuat to point the local forward axis at the target.
        Vector3 curPos = m_dirQuat * Quaternion.AngleAxis(m_rotAngle, Vector3.forward) * m_kCachedTransform.rotation * curvePos;

        if (m_bAlignWithMovingDir) {
            // Computed before the effect is moved, so this is the step from last frame's position
            // to the new one.
            Vector3 moveDir = m_src + curPos - m_kCachedEffectTransform.position;
            // A zero step, as on a paused or stalled frame, is skipped because LookRotation needs
            // a non-zero direction.
            if (moveDir != Vector3.zero) {
                m_kCachedEffectTransform.rotation = Quaternion.LookRotation(moveDir);
            }
        }
        m_kCachedEffectTransform.position = m_src + curPos;

        if (m_kCurveAnimation.IsEndAnimation()) {
            if (m_kHitEffect != null) {
                m_kHitEffect.transform.position = m_kEffect.transform.position;
                m_kHitEffect.SetActive(true);
                HideSelfAfterTime hideSelf = m_kHitEffect.GetComponent<HideSelfAfterTime>();
                // Default lifetime of the hit effect when it carries no HideSelfAfterTime.
                float timeToHide = 3f;
                if (hideSelf != null) {
                    timeToHide = hideSelf.timeToHide;
                    // Its delay is kept and the component is removed, so the hit effect is removed
                    // only by the destruction scheduled below.
                    GameObject.Destroy(hideSelf);
                }
                DestroySelfAfterTime destroySelf = m_kHitEffect.GetComponent<DestroySelfAfterTime>();
                // Short-circuits: when the hit effect already has a DestroySelfAfterTime,
                // ParticleControl.Destroy is not called. A DestroySelfAfterTime is added only when
                // none exists and ParticleControl.Destroy returns false.
                if (destroySelf == null && !ParticleControl.Destroy(m_kHitEffect, timeToHide)) {
                    destroySelf = m_kHitEffect.AddComponent<DestroySelfAfterTime>();
                    destroySelf._timeToHide = timeToHide;
                }
                // Nested inside the hit-effect branch, so a bullet without a hit effect never
                // dispatches its buff id.
                if(m_buff_id != 0)
                {
                    Singleton<ScriptMgr>.Instance().CallLua("event_dispatch", 1, m_buff_id);
                }
            }
            if (m_bAutoDestroy) {
                // Fini must run before m_bInited is cleared below, because it does nothing once
                // that flag is false.
                Fini();
            } else if (!ParticleControl.Hide(m_kEffect, 0f)) {
                m_kEffect.SetActive(false);
            }
            // Cleared before the callback, so a callback that restarts the bullet, as BulletThrow
            // does through SetNewTarget, leaves it running.
            m_bInited = false;
            if (ArrivedCallback != null) {
                ArrivedCallback();
            }
        }
    }




    /// <summary>
    /// Acts only on a started bullet. The effect is destroyed directly, and the field nulled, only
    /// when ParticleControl.Destroy returns false. The curve control is left alone when its
    /// animation has m_bAutoDestruct set.
    /// </summary>
    public void Fini() {
        if (m_bInited) {
            if (m_kEffect != null && !ParticleControl.Destroy(m_kEffect, 0f)) {
                GameObject.Destroy(m_kEffect);
                m_kEffect = null;
            }
            if (m_kCurveControl != null && m_kCurveAnimation != null && !m_kCurveAnimation.m_bAutoDestruct) {
                GameObject.Destroy(m_kCurveControl);
            }
            if (m_kBulletGo != null) {
                GameObject.Destroy(m_kBulletGo);
                m_kBulletGo = null;
            }
        }
    }

    /// <summary>
    /// Relies on the serialized m_srcTransform, m_targetTransform, m_kEffect and m_kCurveControl
    /// already being set. It neither resets the curve animation nor applies a height scale.
    /// </summary>
    public void SetTrackingBullet() {
        m_dirQuat = Quaternion.LookRotation(((m_targetTransform.position + m_kOffset) - m_srcTransform.position).normalized);
        m_dist = ((m_targetTransform.position + m_kOffset) - m_srcTransform.position).magnitude;
        m_bTrackTarget = true;

        m_kEffect.transform.position = m_srcTransform.position;
        m_kEffect.transform.rotation = m_dirQuat;
        m_kCachedEffectTransform = m_kEffect.transform;
        m_src = m_srcTransform.position;

        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;
        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
        m_bInited = true;
        m_bTrackTarget = true;
        m_kCurveAnimation.m_fDurationTime = m_duration;
    }

    /// <summary>
    /// Loads the three prefabs, then delegates with a zero offset. A missing effect or curve
    /// control aborts with nothing started, and an effect that did load is destroyed if the curve
    /// fails. A missing hit resource only logs, and the bullet flies without a hit effect.
    /// </summary>
    public void SetTrackingBullet(Vector3 src, Transform target, float duration, float height, string effectResource, string curveResource, string hitResource, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir) {

        GameObject effect = ResourceMgr.SyncLoadResource(effectResource,true,true);

        if (effect == null) {
            Debug.LogError("Failed to Load Bullet Effect " + effectResource);
            return;
        }

        GameObject curveControl = ResourceMgr.SyncLoadResource(curveResource,true,true);

        if (curveControl == null) {
            Debug.LogError("Failed to Load Bullet Curve Control " + curveResource);
            GameObject.Destroy(effect);
            return;
        }

        GameObject hit = null;
        if (hitResource != string.Empty && hitResource != null) {
            hit = ResourceMgr.SyncLoadResource(hitResource,true,true);
            if (hit == null) {
                Debug.LogError("Failed to Load Hit Effect " + hitResource);
            }
        }

        SetTrackingBullet(src, target, duration, height, effect, curveControl, hit, bulletGo, autoDestroy, buff_id, alignWithMovingDir,Vector3.zero);
    }

    /// <summary>
    /// Same loading and failure rules as the tracking loader, but the target is a fixed point.
    /// </summary>
    public void SetBullet(Vector3 src, Vector3 target, float duration, float height, string effectResource, string curveResource, string hitResource, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir) {

        GameObject effect = ResourceMgr.SyncLoadResource(effectResource,true,true);

        if (effect == null) {
            Debug.LogError("Failed to Load Bullet Effect " + effectResource);
            return;
        }

        GameObject curveControl = ResourceMgr.SyncLoadResource(curveResource,true,true);

        if (curveControl == null) {
            Debug.LogError("Failed to Load Bullet Curve Control " + curveResource);
            GameObject.Destroy(effect);
            return;
        }

        GameObject hit = null;
        if (hitResource != string.Empty && hitResource != null) {
            hit = ResourceMgr.SyncLoadResource(hitResource,true,true);
            if (hit == null) {
                Debug.LogError("Failed to Load Hit Effect " + hitResource);
            }
        }
        SetBullet(src, target, duration, height, effect, curveControl, hit, bulletGo, autoDestroy, buff_id, alignWithMovingDir);
    }

    /// <summary>
    /// Fields are assigned before the null checks, so an early return leaves a half-configured
    /// bullet with m_bInited unchanged or false, and Update ignores it.
    /// </summary>
    public void SetTrackingBullet(Vector3 src, Transform target, float duration, float height, GameObject effect, GameObject curveControl, GameObject hit, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir, Vector3 offset) {
        m_src = src;
        m_targetTransform = target;
        m_kOffset = offset;
        m_dirQuat = Quaternion.LookRotation((m_targetTransform.position - src).normalized);
        m_dist = (m_targetTransform.position - src).magnitude;
        m_bTrackTarget = true;
        m_duration = duration;
        m_kEffect = effect;
        m_bAutoDestroy = autoDestroy;
        m_kBulletGo = bulletGo;
        m_buff_id = buff_id;
        m_bAlignWithMovingDir = alignWithMovingDir;

        if (m_kEffect == null) {
            Debug.LogError("Bullet is Null");
            return;
        }

        m_kCachedEffectTransform = m_kEffect.transform;

        m_kEffect.transform.position = src;
        m_kEffect.transform.rotation = m_dirQuat;
        // The tracking path shows the effect immediately; the fixed-target overload leaves its
        // active state untouched.
        m_kEffect.SetActive(true);

        m_kHitEffect = hit;
        if (m_kHitEffect != null) {
            // The hit effect stays hidden until the curve animation ends in Update.
            m_kHitEffect.SetActive(false);
        }

        m_kCurveControl = curveControl;
        if (m_kCurveControl == null) {
            Debug.LogError("BulletControl is Null");
            return;
        }
        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;
        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
        if (m_kCurveAnimation == null) {
            m_bInited = false;
            return;
        }

        // The curve named "height" is scaled by the height argument, so the same curve prefab
        // gives higher or lower arcs.
        FxCurveAnimation.NcInfoCurve curveinfo = m_kCurveAnimation.GetCurveInfo("height");

        if (curveinfo != null) {
            curveinfo.m_fValueScale = height;
        }

        // The curve animation's length sets the flight time, since arrival is detected from
        // IsEndAnimation.
        m_kCurveAnimation.m_fDurationTime = duration;
        m_bInited = true;
    }

    public void SetBullet(Vector3 src, Vector3 target, float duration, float height, GameObject effect, GameObject curveControl, GameObject hit, GameObject bulletGo, bool autoDestroy, int buff_id, bool alignWithMovingDir) {
        m_src = src;
        m_target = target;
        m_dirQuat = Quaternion.LookRotation((target - src).normalized);
        m_dist = (target - src).magnitude;
        // Direction and distance are fixed here and never recomputed during flight.
        m_bTrackTarget = false;
        m_duration = duration;
        m_kEffect = effect;
        m_kBulletGo = bulletGo;
        m_bAutoDestroy = autoDestroy;
        m_buff_id = buff_id;
        m_bAlignWithMovingDir = alignWithMovingDir;

        if (m_kEffect == null) {
            Debug.LogError("Bullet is Null");
            return;
        }

        m_kCachedEffectTransform = m_kEffect.transform;

        m_kEffect.transform.position = src;
        m_kEffect.transform.rotation = m_dirQuat;

        m_kHitEffect = hit;
        if (m_kHitEffect != null) {
            m_kHitEffect.SetActive(false);
        }

        m_kCurveControl = curveControl;

        if (m_kCurveControl == null) {
            Debug.LogError("BulletControl is Null");
            return;
        }
        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;
        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();

        if (m_kCurveAnimation == null) {
            m_bInited = false;
            return;
        }

        FxCurveAnimation.NcInfoCurve curveinfo = m_kCurveAnimation.GetCurveInfo("height");
        if (curveinfo != null) {
            curveinfo.m_fValueScale = height;
        }

        m_kCurveAnimation.m_fDurationTime = duration;
        m_bInited = true;
    }

    /// <summary>
    /// Before any setup, m_kCurveAnimation is null and Pause and Resume do nothing.
    /// </summary>
    public void Pause() {
        if (m_kCurveAnimation != null) {
            m_kCurveAnimation.PauseAnimation();
        }
    }

    public void Resume() {
        if (m_kCurveAnimation != null) {
            m_kCurveAnimation.ResumeAnimation();
        }
    }

    /// <summary>
    /// Restarts a bullet that was set up earlier from src toward target, including the offset. It
    /// re-reads the curve animation, resets it to its start and hides the hit effect again. This
    /// lets one bullet be thrown repeatedly without reloading its objects.
    /// </summary>
    public void SetNewTarget(Transform src, Transform target) {
        m_targetTransform = target;
        m_srcTransform = src;
        m_dirQuat = Quaternion.LookRotation(((target.position + m_kOffset) - src.position).normalized);
        m_dist = ((target.position + m_kOffset) - src.position).magnitude;

        m_kEffect.transform.position = src.position;
        m_kEffect.transform.rotation = m_dirQuat;
         m_kCachedEffectTransform = m_kEffect.transform;
        m_src = src.position;
        m_kCachedTransform = m_kCurveControl.transform;
        m_kCachedTransform.position = Vector3.zero;
        m_kCachedTransform.rotation = Quaternion.identity;
        m_kCurveAnimation = m_kCurveControl.GetComponent<FxCurveAnimation>();
        m_kCurveAnimation.ResetAnimation();
        m_bInited = true;
        m_bTrackTarget = true;
        m_kCurveAnimation.m_fDurationTime = m_duration;

        if (m_kHitEffect != null) {
            m_kHitEffect.SetActive(false);
        }
    }
}
