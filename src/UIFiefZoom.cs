/*
 * Pinch-zooms scene. On each two-finger frame, the scale is multiplied by one minus the change in
 * finger distance divided by 500, then clamped to 0.75–1.25. Example: fingers moving from 300 to
 * 350 apart give a zoom of -0.1, so the scale grows by 10%.
 */
using UnityEngine;

public class UIFiefZoom : MonoBehaviour
{
	public GameObject scene;
	
	private float scale = 1;
	private float minScale = 0.8f;
	private float maxScale = 1.2f;
	
	void Start()
	{
		
	}

	void Update()
	{
		if(!this.enabled)
		{
			return;
		}
		if(Input.touchCount == 2)
		{
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			Vector2 lastTouch0 = touch0.position-touch0.deltaPosition;
			Vector2 lastTouch1 = touch1.position-touch1.deltaPosition;
			float lastDistance = (lastTouch0-lastTouch1).magnitude;
			float currentDistance = (touch0.position-touch1.position).magnitude;
			float zoom = (lastDistance-currentDistance)/500;
			
			if(zoom!=0)
			{
				scale = scene.transform.localScale.x * (1-zoom);
				scale = scale > 0.75f ? scale : 0.75f;
				scale = scale < 1.25f ? scale : 1.25f;

				scene.transform.localScale = new Vector3(scale,scale,scale);
			}
		}
	}
}
