/*
 * Draws chain lightning that jumps from a start Transform through a list of targets, one jump
 * every jump_interval seconds. SetParams must be called first; it runs only once per instance and
 * loads two copies of the lightning prefab, so two consecutive arcs can be visible together.
 * SetPath then queues targets and enables the object. Update consumes one target per jump, drawing
 * the arc with whichever copy is idle, and deactivates the object once the queue is empty and both
 * copies have finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainControl : MonoBehaviour {
    private float _delayTime = 0f;//设置初次传递闪电的延时时间

    public float jump_interval = 0.5f;        //每次跳跃时间间隔
    private float detail = 1f;         //分节可视化粒度
    /// <summary>
    /// Never changed by SetParams; it is the starting value that the chain manager may adjust per
    /// jump from the jump length.
    /// </summary>
    private float displacement = 7.5f;      //分形偏移量
    private float _duration = 2f;   //闪电存在时间
    private float updateInterval = 0.1f;  //闪电刷新间隔
    private float yOffset = 5f;       //定义Y方向偏移
    private float width_scale = 1f;
    /// <summary>
    /// Non-empty after the first SetParams, which makes later SetParams calls return without
    /// changing anything.
    /// </summary>
    public string res_path { get; set; }

    /// <summary>
    /// When true, targets are taken in list order; otherwise the nearest remaining target is chosen
    /// at each jump.
    /// </summary>
    private bool jump_by_index = false;

    private Transform start;
    private float _last_jump_time = 0f;
    private List<Transform> paths = new List<Transform>();
    private FxControl[] fxs = new FxControl[2];

    /// <summary>
    /// Does nothing unless both prefab copies loaded. Targets are appended to any still queued, not
    /// swapped in.
    /// </summary>
    public void SetPath(Transform start, List<Transform> paths) {
        if (fxs[0] == null || fxs[1] == null) {
            return;
        }
        this.start = start;
        if (paths != null) {
            this.paths.AddRange(paths);
        }
        gameObject.SetActive(true);
    }

    public void SetParams(string resPath, float jump_time, float detail, float delay, float duration, float interval, float offset_y, float width_scale, bool jump_by_index) {
        // Checks the property before it is assigned, so only the first call loads prefabs and
        // copies the settings.
        if (!string.IsNullOrEmpty(res_path)) {
            return;
        }
        this.jump_interval = jump_time;
        this.detail = detail;
        _delayTime = delay;
        _duration = duration;
        updateInterval = interval;
        yOffset = offset_y;
        this.width_scale = width_scale;
        this.jump_by_index = jump_by_index;
        res_path = resPath;
        // These settings are copied into each ChainLighting as the copies load, so they must be
        // assigned above first; width_scale is instead passed on every jump through FxControl.Set.
        fxs[0] = InitFxControl(resPath);
        fxs[1] = InitFxControl(resPath);
    }

    public bool Idle() {
        return paths.Count == 0;
    }

    void Update() {
        if (Game.Instance().GetBattlefield().GetChainManager() == null) {
            return;
        }
        if (paths.Count > 0) {
            // With jump_interval 0.5, a jump at time 2.0 allows the next only after 2.5; a fresh
            // instance jumps at once because _last_jump_time starts at 0.
            if (_last_jump_time + jump_interval < Time.time) {
                _last_jump_time = Time.time;
                int idx = 0;
                if (!jump_by_index) {
                    float minSqrDist = float.MaxValue;
                    // Squared distances are compared to avoid square roots. With the current start
                    // at the origin and targets at distances 5 and 3, the one at 3 is chosen.
                    for (int i = 0; i < paths.Count; i++) {
                        float sqrDist = (paths[i].position - start.position).sqrMagnitude;
                        if (sqrDist < minSqrDist) {
                            minSqrDist = sqrDist;
                            idx = i;
                        }
                    }
                }
                // Uses the first copy that is not showing; if both are busy, no arc is drawn but
                // the target is still consumed below.
                for (int i = 0; i < 2; i++) {
                    if (!fxs[i].IsActive()) {
                        float displace = displacement;
                        float width = width_scale;
                        // The chain manager may replace the displacement and width, given the
                        // resource path and the jump length.
                        Game.Instance().GetBattlefield().GetChainManager().GetRecaculateValue(res_path, (start.position - paths[idx].position).magnitude, ref displace, ref width);
                        fxs[i].Set(start, paths[idx], displace, width);
                        fxs[i].SetActive();
                        break;
                    }
                }
                // The reached target becomes the origin of the next jump and leaves the queue.
                start = paths[idx];
                paths.RemoveAt(idx);
            }
        } else {
            bool all_false = true;
            for (int i = 0; i < 2; i++) {
                if (fxs[i].IsActive()) {
                    all_false = false;
                    break;
                }
            }
            if (all_false) {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Groups every ChainLighting found in one loaded prefab so they are configured, started and
    /// checked for activity together.
    /// </summary>
    private class FxControl {
        public GameObject go;
        public List<ChainLighting> chains = new List<ChainLighting>();

        public void Set(Transform start, Transform target, float displacement, float width_scale) {
            foreach (var c in chains) {
                c.start = start;
                c.target = target;
                c.displacement = displacement;
                c.width_scale = width_scale;
            }
        }

        /// <summary>
        /// Counts as busy while any of its chains is still active; the chains turn themselves off
        /// when they finish.
        /// </summary>
        public bool IsActive() {
            foreach (var c in chains) {
                if (c.gameObject.activeSelf) {
                    return true;
                }
            }
            return false;
        }

        public void SetActive() {
            foreach (var c in chains) {
                c.Reset();
                c.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Returns null when the prefab fails to load, and SetPath then ignores all paths. Chains start
    /// inactive under this object and receive the timing and shape settings current at the time of
    /// the call.
    /// </summary>
    private FxControl InitFxControl(string resPath) {
        GameObject go = ResourceMgr.SyncLoadResource(resPath, true, true);
        if (go == null) {
            return null;
        }
        go.transform.parent = transform;
        FxControl fxControl = new FxControl();
        fxControl.go = go;
        foreach (var chain in go.GetComponentsInChildren<ChainLighting>(true)) {
            chain.gameObject.SetActive(false);
            fxControl.chains.Add(chain);
            chain.detail = detail;
            chain._delayTime = _delayTime;
            chain._duration = _duration;
            chain.updateInterval = updateInterval;
            chain.yOffset = yOffset;
        }
        return fxControl;
    }
}
