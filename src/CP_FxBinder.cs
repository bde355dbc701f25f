/*
 * Keeps this object attached to a target transform by copying the target's rotation plus an Euler
 * offset chosen by EDirection, and placing it m_fDistance away along a direction picked by
 * EPosition. SetTarget stores the target and options. Update then repositions every frame through
 * ManualUpdate, unless manual mode is on, in which case the caller must call ManualUpdate itself.
 * ManualUpdate reads the target transform, so SetTarget must have assigned one before the first
 * update.
 */
using UnityEngine;

public class CP_FxBinder : MonoBehaviour
{
    Transform m_kTrans = null;
    bool m_bManual = false;
    EPosition m_ePos = EPosition.None;
    EDirection m_eDir = EDirection.None;
    float m_fDistance = 0.0f;

    /// <summary>
    /// Clears the placement state. A target, distance and placement only take effect once SetTarget
    /// is called.
    /// </summary>
    void Awake()
    {
        m_kTrans = null;
        m_fDistance = 0.0f;
        m_eDir = EDirection.None;
        m_ePos = EPosition.None;
    }

	void Update ()
    {
        // In manual mode the per-frame follow is skipped, and ManualUpdate is expected to be
        // driven from outside.
        if (m_bManual)
        {
            return;
        }

        ManualUpdate();
	}

    /// <summary>
    /// Returns an Euler offset that is added to the target's Euler angles. Forward and Backward
    /// turn -90 and 90 degrees about Y, and Left and Right turn about X. Up, Down, None and any
    /// other value add nothing.
    /// </summary>
    Vector3 getDirection(EDirection eDir) 
    {
        switch (eDir)
        {
            case EDirection.Forward:
                return new Vector3(0, -90, 0);
            case EDirection.Backward:
                return new Vector3(0, 90, 0);
            case EDirection.Left:
                return new Vector3(-90, 0, 0);
            case EDirection.Right:
                return new Vector3(90, 0, 0);
            case EDirection.Up:
                return Vector3.zero;
            case EDirection.Down:
            default:
                return Vector3.zero;
        }
        
    }

    /// <summary>
    /// Maps Front, Up and Right to +10, Back, Down and Left to -10, and None to 0.
    /// </summary>
    float getRelativeDistance(EPosition ePos) {
        float fDis = 10.0f;
        float fMulti = 0;

        switch (ePos)
        {
            case EPosition.None:
                fMulti = 0;
                break;
            case EPosition.Front:
            case EPosition.Up:
            case EPosition.Right:
                fMulti = 1;
                break;
            case EPosition.Back:
            case EPosition.Down:
            case EPosition.Left:
                fMulti = -1;
                break;
            default:
                return 0;
        }
        return fMulti * fDis;
    }

    /// <summary>
    /// Returns a unit direction in the target's frame. Front rotates the target's back vector by
    /// 180 degrees, which gives its forward vector. Back, Up and Down keep angle 0, so all three
    /// give the target's back vector. None gives zero, which leaves the object on the target's
    /// position.
    /// </summary>
    Vector3 getRelativePos(EPosition ePos, Vector3 forward)
    {
        float angle = 0;
        switch (ePos)
        {
            case EPosition.None:
                return Vector3.zero;
            case EPosition.Front:
                angle = 180.0f;
                break;
            case EPosition.Back:
                angle = 0.0f;
                break;
            case EPosition.Up:
                break;
            case EPosition.Down:
                break;
            case EPosition.Left:
                angle = 90.0f;
                break;
            case EPosition.Right:
                angle = -90.0f;
                break;
            default:
                return Vector3.zero;
        }

        // The angle turns the target's back about its up axis: 90 to its left, -90 to its right.
        return Quaternion.AngleAxis(angle, m_kTrans.up) * (m_kTrans.forward * -1);
    
    }

    public void ManualUpdate()
    {
        // The target's rotation is rebuilt from its Euler angles plus the offset, so the offset is
        // applied in Euler space and not as a separate quaternion.
        transform.rotation = Quaternion.Euler(m_kTrans.rotation.eulerAngles + getDirection(m_eDir));
        // Example: a target at the origin facing +Z, with Front and distance 2, gives (0,0,2).
        // Back with the same distance gives (0,0,-2).
        transform.position = m_kTrans.position + getRelativePos(m_ePos, m_kTrans.forward) * m_fDistance;
    }

    /// <summary>
    /// bManual true stops Update from following the target. Distance scales the unit direction from
    /// getRelativePos.
    /// </summary>
    public void SetTarget(Transform trans, float fDistance, bool bManual = false, EPosition ePos = EPosition.None, EDirection eDir = EDirection.None)
    {
        m_kTrans = trans;
        m_fDistance = fDistance;
        m_bManual = bManual;
        m_ePos = ePos;
        m_eDir = eDir;
    }
}

public enum EPosition
{
    None,           
    Front,      // 正前方
    Back,       // 正后方
    Up,         // 上方
    Down,       // 下方
    Left,       // 左方
    Right,      // 右方
}

public enum EDirection
{
    None,
    Forward,        // 正前方
    Backward,       // 正后方
    Up,             // 上
    Down,           // 下
    Left,           // 左
    Right,          // 右
}
