/*
 * A single page-indicator dot that shows one of three sprite names, for normal, selected and
 * hovered. Hovering shows the hover sprite. Leaving hover restores whichever of normal or selected
 * was last set, because Refresh records only those two states.
 */
using UnityEngine;

public class CP_Point : BS_MonoBehaviourBase 
{
    public string normalName = "Black";
    public string selectName = "White";
    public string hovertName = "Red";

    public UISprite mSprite;
    EPointState _mLastPointState;

    void Awake()
    {
        OnAwake();
        HandleEvents(true);

        // Uses the sprite on this object, or adds one if none exists.
        if (mSprite == null) mSprite = _mGo.GetComponent<UISprite>();
        if (mSprite == null) mSprite = _mGo.AddComponent<UISprite>();
    }

    void Start()
    {
        // A collider is needed for NGUI hover events. It is sized from the sprite and then kept in
        // step with it by autoResizeBoxCollider.
        BoxCollider boxCollider = _mGo.GetComponent<BoxCollider>();
        if (boxCollider == null) boxCollider = _mGo.AddComponent<BoxCollider>();
        if (boxCollider != null)
        {
            boxCollider.size = mSprite.localSize;
            mSprite.autoResizeBoxCollider = true;

            UIEventListener.Get(_mGo).onHover += delegate(GameObject targetGo, bool isOver)
            {
                // Leaving hover goes back to the last normal or selected state, not always to
                // normal.
                EPointState tS = isOver ? EPointState.OnHover : _mLastPointState;
                Refresh(tS);
            };
        }
        
    }

    void OnDestroy()
    {
        HandleEvents(false);
    }

    void HandleEvents(bool toAdd)
    {
    
    }

    public void SetDisplay(bool visible)
    {
        // Clones made from a hidden template start inactive, and Awake does not run until they are
        // activated. So this calls OnAwake itself when _mGo is still null.
        if (_mGo == null)
        {
            OnAwake();
        }
        T_GameObjectHelper.Show(_mGo, visible);
    }

    public void Refresh(EPointState state)
    {
        if (mSprite != null)
        {
            switch (state)
            {
                case EPointState.OnNormal:
                    OnNormalState();
                    _mLastPointState = state;
                    break;
                case EPointState.OnSelect:
                    OnSelectState();
                    _mLastPointState = state;
                    break;
                // Hover changes only the sprite and leaves _mLastPointState unchanged.
                case EPointState.OnHover:
                    OnHoverState();
                    break;
                default:
                    break;
            }
        }
    }

    public void OnHoverState()
    {
        mSprite.spriteName = hovertName;
    }
    public void OnSelectState() 
    {
        mSprite.spriteName = selectName;
    }
    public void OnNormalState()
    {
        mSprite.spriteName = normalName;
    }


    public enum EPointState
    {
        OnNormal,
        OnSelect,
        OnHover,
    }
}
