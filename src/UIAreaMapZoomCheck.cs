/*
 * Turns a two-finger pinch into zoom callbacks. The finger distance is recorded only when both
 * touches begin in the same frame. Any later move that changes it by at least m_triggerDistance
 * fires onZoomInOut, with true when the fingers are closer. Example: a baseline of 200 with a
 * trigger of 50 and a distance of 140 fires true, and it fires again on each moving frame, since
 * the baseline stays the same.
 */
using UnityEngine;

public class UIAreaMapZoomCheck : MonoBehaviour {

	public delegate void ZoomInoutDelegate(bool bZoomIn);
	
	public ZoomInoutDelegate onZoomInOut;

	public float m_oriDistance;
	public float m_triggerDistance;
	
	// Update is called once per frame
	void Update () {
		if(!this.enabled)
			return;
		
		if(Input.touchCount >= 2 && onZoomInOut != null)
		{
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			TouchPhase touch0phase = touch0.phase;
			TouchPhase touch1phase = touch1.phase;
			
			if(touch0phase == TouchPhase.Began && touch1phase == TouchPhase.Began)
			{
				m_oriDistance = (touch0.position - touch1.position).magnitude;
                return;
			}

            if (touch0phase == TouchPhase.Moved || touch1phase == TouchPhase.Moved)
            {
                float distance = (touch0.position - touch1.position).magnitude;
                if (Mathf.Abs(distance - m_oriDistance) >= m_triggerDistance)
                {
                    onZoomInOut(distance < m_oriDistance);
                }
            }
		}		
	}
}
