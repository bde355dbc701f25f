/*
 * Abstract state keyed by an ID of any type; only the constructor can set the ID.
 */
using UnityEngine;

// 一个状态有Enter/Exit/Update函数
abstract class StateMachineStateBase<STATE_ID_T>
{
	public StateMachineStateBase(STATE_ID_T id)
	{
		ID = id;
	}

	public abstract void Enter();
	public abstract void Exit();
	public abstract STATE_ID_T Update();

	public STATE_ID_T ID { get; private set; }
}
