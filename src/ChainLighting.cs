/*
 * Draws a jagged lightning line between two transforms with the attached LineRenderer. After
 * `_delayTime`, Update rebuilds the path every `updateInterval` seconds by recursive random
 * midpoint displacement, and between rebuilds the line stays still. Once `_delayTime + _duration`
 * has passed, the object deactivates itself. The timers are never cleared on enable, so a reused
 * instance must have Reset called before it runs again.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class ChainLighting : MonoBehaviour {

    public float detail = 1f;
    /// <summary>
    /// Starting random offset for the midpoints; it halves at each recursion level until it falls
    /// below `detail`.
    /// </summary>
    public float displacement = 15f;

    public float _delayTime;
    public float _duration = 2f;
    public float updateInterval = 0.1f;
    private float _width_scale = 1f;

    public Transform target;
    public Transform start;
    public float yOffset;

    private LineRenderer _lineRender;
    private List<Vector3> _linePosList;
    private float _elapseTime;
    private float _totalTime;
    private float _startWidth, _endWidth;

    /// <summary>
    /// Scales the base widths captured in Awake, so setting it again replaces the previous scale
    /// instead of compounding it.
    /// </summary>
    public float width_scale
    {
        get
        {
            return _width_scale;
        }
        set
        {
            _width_scale = value;
            if (_lineRender != null)
            {
                _lineRender.startWidth = _startWidth * _width_scale;
                _lineRender.endWidth = _endWidth * _width_scale;
            }
        }
    }

    void Awake()
    {
        _lineRender = GetComponent<LineRenderer>();
        if (_lineRender == null)
        {
            _lineRender = gameObject.AddComponent<LineRenderer>();
        }
        _linePosList = new List<Vector3>();
        _lineRender.positionCount = 0;
        // Base widths are read once from the LineRenderer's own settings; every later width comes
        // from these times `_width_scale`.
        _startWidth = _lineRender.startWidth;
        _endWidth = _lineRender.endWidth;
        _lineRender.startWidth = _startWidth * _width_scale;
        _lineRender.endWidth = _endWidth * _width_scale;
    }

    void Update()
    {
        _totalTime += Time.deltaTime;
        // Times out after delay plus duration and hides the object; `_totalTime` keeps its value,
        // so only Reset makes it draw again.
        if (_totalTime > _duration + _delayTime)
        {
            gameObject.SetActive(false);
            return;
        }
        if (_totalTime <= _delayTime)
            return;
        
        _elapseTime += Time.deltaTime;
        if (_elapseTime <= updateInterval)
            return;
        
        _elapseTime = 0;
        _linePosList.Clear();
        Vector3 startPos = Vector3.zero;
        Vector3 destPos = Vector3.zero;
        // A missing target or start leaves that end at the world origin.
        if (target != null)
        {
            destPos = target.position + Vector3.up * yOffset;
        }
        if (start != null)
        {
            startPos = start.position + Vector3.up * yOffset;
        }
        CollectLinPos(startPos, destPos, displacement);
        // CollectLinPos adds only the start of each segment, so the final end point is appended
        // here.
        _linePosList.Add(destPos);

        _lineRender.positionCount = _linePosList.Count;
        for (int i = 0, c = _linePosList.Count; i < c; i++)
        {
            _lineRender.SetPosition(i, _linePosList[i]);
        }
    }
    
    /// <summary>
    /// Example with displacement 15 and detail 1: the split levels are 15, 7.5, 3.75 and 1.875, and
    /// the call at 0.9375 stops. That gives 2^4 = 16 leaf segments, so 16 starts plus the appended
    /// destination make 17 points.
    /// </summary>
    private void CollectLinPos(Vector3 startPos, Vector3 destPos, float displace)
    {
        if (displace < detail)
        {
            _linePosList.Add(startPos);
        }
        else
        {
            float middleX = (startPos.x + destPos.x) / 2;
            float middleY = (startPos.y + destPos.y) / 2;
            float middleZ = (startPos.z + destPos.z) / 2;

            // Each axis is shifted by up to about half the current displacement in either
            // direction.
            middleX += (float)(Random.value - 0.5) * displace;
            middleY += (float)(Random.value - 0.5) * displace;
            middleZ += (float)(Random.value - 0.5) * displace;

            Vector3 middle = new Vector3(middleX, middleY, middleZ);
            CollectLinPos(startPos, middle, displace / 2);
            CollectLinPos(middle, destPos, displace / 2);
        }
    }

    public void Reset()
    {
        _totalTime = 0;
        _elapseTime = 0;
        if (_lineRender != null)
            _lineRender.positionCount = 0;
    }
}
