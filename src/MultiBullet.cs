/*
 * Fires a random number of BulletBase projectiles along the same path, each spawned after a
 * staggered random delay, with a randomly scaled flight time and a random roll angle. SetBullet or
 * SetTrackingBullet stores the settings, draws the count and the cumulative delays, and creates a
 * root object. Update then advances a local clock, creates every bullet whose delay has passed,
 * and drives all created bullets.
 */
using UnityEngine;
using System.Collections.Generic;

class MultiBullet : MonoBehaviour {
    public float m_randomDelayMin; // 子弹发射（随机时间）最小
    public float m_randomDelayMax; // 子弹发射（随机时间）最大
    public float m_randomDurationRatioMin = 1; // 飞行时间相比于原始数据的比例
    public float m_randomDurationRatioMax = 1; // 飞行时间相比于原始数据的比例
    public float m_randomRotMin; // 子弹方向角度（随机）最小
    public float m_randomRotMax; // 子弹方向角度（随机）最大
    public int m_randomCountMin = 1; // 子弹数量（随机）最小
    public int m_randomCountMax = 1; // 子弹数量（随机）最大

    /// <summary>
    /// Bullets stay in this list after arrival; their own Update ignores them once they have
    /// stopped.
    /// </summary>
    List<BulletBase> m_bulletInstances = new List<BulletBase>();

    Transform m_srcTransform;
    Transform m_targetTransform;
    string m_strEffect;
    string m_strCurveControl;
    string m_strHitEffect;
    float m_duration;
    float m_rotAngle;
    float m_height;
    
    Vector3 m_src;
    Vector3 m_target;
    bool m_bTrackTarget;
    bool m_bAutoDestroy;
    bool m_bAlignWithMovingDir = true;

    /// <summary>
    /// Index of the first delay not yet used to spawn a bullet.
    /// </summary>
    int m_delayStartIndex = 0;
    int m_totalCount;
    int m_currentCount;
    float m_elapseTime;

    GameObject m_kRoot = null;

    List<float> m_delays = new List<float>();

    /// <summary>
    /// Each bullet gets its own holder under the root, passed as bulletGo so that Fini removes it
    /// when autoDestroy is set. Buff id 0 means no Lua event fires on arrival.
    /// </summary>
    private void _GenerateBullet(int count) {
        for (int i = 0; i < count; i++) {
            GameObject go = new GameObject("bullet");
            go.transform.parent = m_kRoot.transform;

            BulletBase bullet = new BulletBase();

            if (m_bTrackTarget) {
                bullet.SetTrackingBullet(m_src, m_targetTransform, Random.Range(m_randomDurationRatioMin, m_randomDurationRatioMax) * m_duration, m_height, m_strEffect, m_strCurveControl, m_strHitEffect, go, m_bAutoDestroy, 0, m_bAlignWithMovingDir);
            } else {
                bullet.SetBullet(m_src, m_target, Random.Range(m_randomDurationRatioMin, m_randomDurationRatioMax) * m_duration, m_height, m_strEffect, m_strCurveControl, m_strHitEffect, go, m_bAutoDestroy, 0, m_bAlignWithMovingDir);
            }
            // Assigned after setup; BulletBase reads it only in Update, so the roll still applies
            // to the whole flight.
            bullet.m_rotAngle = Random.Range(m_randomRotMin, m_randomRotMax);
            m_bulletInstances.Add(bullet);
        }
        m_currentCount += count;
    }

    public void SetTrackingBullet(Vector3 src, Transform target, float duration, float height, string effect, string curveResource, string hitResource,
                                  float delayMin, float delayMax, float rotMin, float rotMax, float durRatioMin, float durRatioMax, int countMin, int countMax, bool autoDestroy, bool alignWithMovingDir) {
        // SetBullet clears m_bTrackTarget, so tracking must be switched on after it, not before.
        SetBullet(src, target.position, duration, height, effect, curveResource, hitResource,
                  delayMin, delayMax, rotMin, rotMax, durRatioMin, durRatioMax, countMin, countMax, autoDestroy, alignWithMovingDir);
        m_bTrackTarget = true;
        m_targetTransform = target;
    }

    public void SetBullet(Vector3 src, Vector3 target, float duration, float height, string effect, string curveResource, string hitResource,
                          float delayMin, float delayMax, float rotMin, float rotMax, float durRatioMin, float durRatioMax, int countMin, int countMax, bool autoDestroy, bool alignWithMovingDir) {
        m_src = src;
        m_target = target;
        m_duration = duration;
        m_height = height;
        m_strEffect = effect;
        m_strCurveControl = curveResource;
        m_strHitEffect = hitResource;
        m_bAutoDestroy = autoDestroy;
        m_bAlignWithMovingDir = alignWithMovingDir;

        m_randomDelayMin = delayMin;
        m_randomDelayMax = delayMax;
        m_randomRotMin = rotMin;
        m_randomRotMax = rotMax;
        m_randomDurationRatioMin = durRatioMin;
        m_randomDurationRatioMax = durRatioMax;
        m_randomCountMin = countMin;
        m_randomCountMax = countMax;
        m_bTrackTarget = false;

        m_elapseTime = 0;
        m_currentCount = 1;
        // Unity's integer Random.Range excludes its maximum, hence the +1: a minimum of 1 and a
        // maximum of 3 gives 1, 2 or 3 bullets.
        m_totalCount = Random.Range(m_randomCountMin, m_randomCountMax + 1);

        m_delays = new List<float>();
        for (int i = 0; i < m_totalCount; i++) {
            if (i == 0) {
                m_delays.Add(0);
            } else {
                // Delays add up, so each bullet waits a random extra time after the previous one.
                // For example, steps of 0.2 and 0.3 give delays 0, 0.2 and 0.5.
                m_delays.Add(m_delays[i - 1] + Random.Range(m_randomDelayMin, m_randomDelayMax));
            }
        }

        m_kRoot = new GameObject("MultiBullet");
        m_kRoot.transform.position = Vector3.zero;
        m_kRoot.transform.rotation = Quaternion.identity;
    }

    void Update() {
        // Stays idle until a setup call has drawn a positive count.
        if (m_totalCount <= 0) {
            return;
        }

        m_elapseTime += Time.deltaTime;

        int nextStartIndex = m_delays.Count;

        // Finds the first delay not yet reached. With delays 0, 0.2 and 0.5 and a clock of 0.3,
        // this is index 2, so two bullets are spawned on that frame.
        for (int i = m_delayStartIndex; i < m_delays.Count; i++) {
            if (m_elapseTime < m_delays[i]) {
                nextStartIndex = i;
                break;
            }
        }

        if (nextStartIndex > m_delayStartIndex) {
            _GenerateBullet(nextStartIndex - m_delayStartIndex);
            m_delayStartIndex = nextStartIndex;
        }

        for (int i = 0, c = m_bulletInstances.Count; i < c; i++) {
            // The count is taken before the loop, so this frame updates only bullets that already
            // exist.
            m_bulletInstances[i].Update();
        }
    }
}
