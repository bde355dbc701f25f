/*
 * Lets particle effects fade out before they are removed. The static Destroy and Hide methods
 * reuse or add this component on the target and set it to stop after an optional delay. Once that
 * delay has passed, Update stops emission on every child ParticleSystem one time. It then waits
 * each frame until no particles remain, and finally destroys the GameObject or removes itself and
 * deactivates the object. When UseControl is false the statics do nothing and return false.
 */
using UnityEngine;

/// <summary>
/// 查到5m里还能显示的，会延迟停止播放粒子让已经出现的正常消失
/// </summary>
public class ParticleControl : MonoBehaviour
{
    public static bool UseControl = true;

    private ParticleSystem[] _CachedSystem;
    
    /// <summary>
    /// Systems are found lazily on first use, so child systems added after that are not handled.
    /// </summary>
    private ParticleSystem[] systems
    {
        get
        {
            if (_CachedSystem == null)
            {
                _CachedSystem = GetComponentsInChildren<ParticleSystem>();
            }
            return _CachedSystem;
        }
    }

    private bool need_destroy = false; //销毁

    private bool need_stop_emitting = false; //停止发射

    private bool emitting_stopped = false;  //停止中

    private float enable_time = 0;

    void Update()
    {
        // Nothing happens before the requested delay, or before Destroy or Hide has been called.
        if (enable_time > Time.time)
        {
            return;
        }

        if (need_stop_emitting)
        {
            if (!emitting_stopped)
            {
                emitting_stopped = true;

                for (int i = 0; i < systems.Length; i++)
                {
                    bool have_big = false;

                    // Only up to the first 10 particles of each system are inspected.
                    ParticleSystem.Particle[] particle_list = new ParticleSystem.Particle[10];
                    int count = systems[i].GetParticles(particle_list);
                    for (int j = 0; j < count; j++)
                    {
                        ParticleSystem.Particle particle = particle_list[j];
                        // A system with a sampled particle that still has over 5 seconds to live
                        // is cleared at once, children included. Other systems only stop emitting
                        // and let their particles die out.
                        if (particle.remainingLifetime > 5)
                        {
                            have_big = true;
                        }
                    }

                    if (have_big)
                    {
                        systems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    }
                    else
                    {
                        systems[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
                    }
                }
            }

            // Returns while any system still has live particles, and checks again next frame.
            for (int i = 0; i < systems.Length; i++)
            {
                if (systems[i].particleCount > 0)
                {
                    return;
                }
            }

            if (need_destroy)
            {
                Object.Destroy(this.gameObject);
            }
            else
            {
                // Only this component is removed and the object is deactivated, so a later Hide or
                // Destroy adds a fresh component.
                Destroy(this);
                this.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 停止发射后一段时间内销毁
    /// </summary>
    public static bool Destroy(GameObject go, float delay_time = 0)
    {
        if (!UseControl)
        {
            return false;
        }

        ParticleControl control = go.GetComponent<ParticleControl>();
        if (control == null)
        {
            control = go.AddComponent<ParticleControl>();
        }
        // Calling Destroy or Hide again resets the flags and restarts the delay, so the latest
        // call decides between destroy and hide.
        control.need_destroy = true;
        control.need_stop_emitting = true;
        control.emitting_stopped = false;
        // For example, `delay_time` 2 called at 10 s means stopping begins on the first frame at
        // or after 12 s.
        control.enable_time = Time.time + delay_time;
        return true;
    }

    /// <summary>
    /// 停止发射后一段时间内隐藏
    /// </summary>
    public static bool Hide(GameObject go, float delay_time = 0)
    {
        if (!UseControl)
        {
            return false;
        }

        ParticleControl control = go.GetComponent<ParticleControl>();
        if (control == null)
        {
            control = go.AddComponent<ParticleControl>();
        }
        control.need_destroy = false;
        control.need_stop_emitting = true;
        control.emitting_stopped = false;
        control.enable_time = Time.time + delay_time;
        return true;
    }
}
