/*
 * Waits delayTime seconds after the component is enabled, or after SetIndex, and then calls the
 * Lua function event_dispatch once with 1 and the stored index. _isDone stops any repeat until the
 * timer restarts.
 */
using UnityEngine;

public class CP_FxHelper : MonoBehaviour 
{
    public float delayTime;
    float _startTime;
    bool _isDone;

    int _fxIndex;

    public void SetIndex(int index)
    {
        _fxIndex = index;
        // Restarts the timer, so setting an index also restarts the countdown.
        OnEnable();
    }

    void Awake()
	{
	}

	void OnEnable() 
    {
        _startTime = Time.time;
        _isDone = false;
	}

    void Update()
    {
        if (_isDone)
        {
            return;
        }

        if (Time.time - _startTime >= delayTime)
        {
            _isDone = true;
            ScriptMgr.Instance().CallLua("event_dispatch", 1, _fxIndex);
        }
    }

};
