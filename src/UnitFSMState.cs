/*
 * The plain unit states the soldier, fixed-NPC and commander states build on. Each plays its
 * clip on entry; the transitions are left to the subclasses (the base keeps the state).
 */
using UnityEngine;

public class UnitFSMStateIdle : FSMState
{
    public UnitFSMStateIdle(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override void Enter()
    {
        ((Unit)m_kControl).Idle();
    }
}

public class UnitFSMStateMove : FSMState
{
    public UnitFSMStateMove(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override void Enter()
    {
        ((Unit)m_kControl).PlayAnim("run");
    }
}

public class UnitFSMStateAttack : FSMState
{
    public UnitFSMStateAttack(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override void Enter()
    {
        ((Unit)m_kControl).PlayAnim("attack");
    }
}

public class UnitFSMStateDeath : FSMState
{
    public UnitFSMStateDeath(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override void Enter()
    {
        Unit kUnit = (Unit)m_kControl;
        kUnit.PlayAnim("die", false, true);
        kUnit.SetVel(Vector3.zero);
    }
}

public class UnitFSMStateWin : FSMState
{
    public UnitFSMStateWin(StateID eID, FSMControl kControl) : base(eID, kControl)
    {
    }

    public override void Enter()
    {
        ((Unit)m_kControl).Idle();
    }
}
