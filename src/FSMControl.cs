/*
 * The units' state machine. A state answers CheckTransitions with the ID to go to; the machine
 * switches (Exit, then Enter) only to a state it holds, so an ID it lacks keeps the current state.
 */
using System.Collections.Generic;

public class FSMState
{
    protected StateID m_eID;
    protected FSMControl m_kControl;

    public FSMState(StateID eID, FSMControl kControl)
    {
        m_eID = eID;
        m_kControl = kControl;
    }

    public StateID GetID()
    {
        return m_eID;
    }

    public virtual StateID CheckTransitions()
    {
        return m_eID;
    }

    public virtual void Enter()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void Update(float fDelta)
    {
    }
}

public class FSMMachine
{
    private Dictionary<StateID, FSMState> m_kStates = new Dictionary<StateID, FSMState>();
    private FSMState m_kCurrentState;

    public void AddState(FSMState kState)
    {
        m_kStates[kState.GetID()] = kState;
    }

    // The machine starts in its default state.
    public void SetDefaultState(FSMState kState)
    {
        if (m_kCurrentState == null)
        {
            m_kCurrentState = kState;
            m_kCurrentState.Enter();
        }
    }

    public StateID GetCurrentStateID()
    {
        return m_kCurrentState != null ? m_kCurrentState.GetID() : StateID.UNIT_SID_NULL;
    }

    public void Update(float fDelta)
    {
        if (m_kCurrentState == null)
        {
            return;
        }

        FSMState kNext;
        StateID eNext = m_kCurrentState.CheckTransitions();
        if (eNext != m_kCurrentState.GetID() && m_kStates.TryGetValue(eNext, out kNext))
        {
            m_kCurrentState.Exit();
            m_kCurrentState = kNext;
            m_kCurrentState.Enter();
        }
        m_kCurrentState.Update(fDelta);
    }
}

public class FSMControl
{
    protected FSMMachine m_kMachine = new FSMMachine();

    public StateID GetCurrentStateID()
    {
        return m_kMachine.GetCurrentStateID();
    }
}
