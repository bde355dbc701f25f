using UnityEngine;

// Base of the components that take a render queue from the UICustomWidget above them
// (UICustomWidget hands the panel's queue on through SetRenderQueueBase).
public abstract class RenderQueueSetter : MonoBehaviour
{
	protected int mBaseRenderQueue;

	public abstract void ResetData();

	public abstract void SetRenderQueueImpl();

	public void SetRenderQueueBase(int renderQueue)
	{
		mBaseRenderQueue = renderQueue;
		SetRenderQueueImpl();
	}
}
