/*
 * A battle bullet on its own GameObject: shows the fire effect at the start, flies the bullet
 * effect in an arc of the given height to a point or a followed Transform in `during` seconds,
 * shows the hit effect there (its camera shake only when asked) and then destroys itself.
 */
using UnityEngine;

/// <summary>
/// Flies one projectile from a source point to a fixed point or a moving Transform. The caller sets
/// it up with SetBullet or SetTrackingBullet, which places the object, spawns the fire effect at
/// the source and spawns the bullet effect as a child. Update then moves it each frame along a
/// straight lerp plus a parabolic lift. When the flight time is used up, Update spawns the hit
/// effect at the last target point and destroys the GameObject.
/// </summary>
public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Start and end of the flight; m_kDst is refreshed from m_kTarget every frame while a target
    /// is set.
    /// </summary>
    private Vector3 m_kSrc;
    private Vector3 m_kDst;
    private Transform m_kTarget;
    private float m_fHeight;
    private float m_fDuring;
    private float m_fTime;
    private string m_strHit;
    private bool m_bShake;
    private bool m_bAlignWithMovingDir;
    /// <summary>
    /// Cleared on landing so that Update does nothing more before Destroy takes effect.
    /// </summary>
    private bool m_bFlying;

    /// <summary>
    /// Also resets the clock, so calling it again restarts the flight from src.
    /// </summary>
    public void SetBullet(Vector3 src, Vector3 dst, float height, float during, string fire, string hit, string bullet, bool shake, int style, bool alignWithMovingDir)
    {
        m_kSrc = src;
        m_kDst = dst;
        m_fHeight = height;
        m_fDuring = during;
        m_strHit = hit;
        m_bShake = shake;
        m_bAlignWithMovingDir = alignWithMovingDir;
        m_fTime = 0;
        m_bFlying = true;
        transform.position = src;
        // The fire effect is left unparented, so it stays at the source and outlives the bullet;
        // the bullet effect is parented so it moves and dies with it.
        _LoadEffect(fire, src, false);
        _LoadEffect(bullet, src, true);
    }

    public void SetTrackingBullet(Vector3 src, Transform target, float height, float during, string fire, string hit, string bullet, bool shake, int style, bool alignWithMovingDir)
    {
        m_kTarget = target;
        // The target's current position seeds the destination; Update keeps following it
        // afterwards.
        SetBullet(src, target.position, height, during, fire, hit, bullet, shake, style, alignWithMovingDir);
    }

    private GameObject _LoadEffect(string strPath, Vector3 kPos, bool bAttach)
    {
        if (string.IsNullOrEmpty(strPath))
        {
            return null;
        }
        GameObject kGo = ResourceMgr.SyncLoadResource(strPath, true, true);
        if (kGo != null)
        {
            kGo.transform.position = kPos;
            if (bAttach)
            {
                kGo.transform.parent = transform;
            }
        }
        return kGo;
    }

    void Update()
    {
        if (!m_bFlying)
        {
            return;
        }
        if (m_kTarget != null)
        {
            m_kDst = m_kTarget.position;
        }
        m_fTime += Time.deltaTime;
        // A non-positive duration gives t = 1 on the first frame, so the bullet lands at once.
        float t = m_fDuring > 0 ? Mathf.Clamp01(m_fTime / m_fDuring) : 1f;
        // The lift 4·h·t·(1−t) is zero at both ends and peaks at h at mid-flight: with height 2, t
        // = 0.5 gives 2 and t = 0.25 gives 1.5.
        Vector3 kPos = Vector3.Lerp(m_kSrc, m_kDst, t) + Vector3.up * (m_fHeight * 4f * t * (1f - t));
        // LookRotation needs a non-zero direction, so the turn is skipped when the position has
        // not moved.
        if (m_bAlignWithMovingDir && kPos != transform.position)
        {
            transform.rotation = Quaternion.LookRotation(kPos - transform.position);
        }
        transform.position = kPos;
        if (t >= 1f)
        {
            m_bFlying = false;
            // The hit effect is not parented, so it survives the Destroy below.
            GameObject kHit = _LoadEffect(m_strHit, m_kDst, false);
            if (kHit != null && !m_bShake)
            {
                // Passing true also reaches inactive children, so a shake that starts later is
                // turned off too.
                foreach (FxShakeCamera kShake in kHit.GetComponentsInChildren<FxShakeCamera>(true))
                {
                    kShake.enabled = false;
                }
            }
            Destroy(gameObject);
        }
    }
}
