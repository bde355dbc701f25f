/*
 * Broadcasts one configurable message, with argument 0, when an NGUI drag starts, and another when
 * the drag ends.
 */
using UnityEngine;


public class UIDragItem : UIDragDropItem
{
	public MessageName m_iMsgIDDragStart;
	public MessageName m_iMsgIDDragEnd;
	
	protected override void OnDragStart()
	{
		MessageHelper.Broadcast(m_iMsgIDDragStart, 0);
	}

	protected override void OnDragEnd()
	{
		MessageHelper.Broadcast(m_iMsgIDDragEnd);
	}
}
