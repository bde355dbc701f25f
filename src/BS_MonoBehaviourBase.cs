using UnityEngine;

// Base of the CP_ components: OnAwake caches the GameObject and Transform; _mStarted tells
// whether the subclass's Start has run.
public class BS_MonoBehaviourBase : MonoBehaviour
{
    protected GameObject _mGo;
    protected Transform _mTrans;
    protected bool _mStarted;

    protected void OnAwake()
    {
        _mGo = gameObject;
        _mTrans = transform;
    }
}
