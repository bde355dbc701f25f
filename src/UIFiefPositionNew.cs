/*
 * Maps the drag of this object onto dragObject, mirrored and scaled by the UI camera's
 * orthographic size. dragObject is kept inside the scaled background with a springy edge, and two
 * fingers zoom it between 0.75 and 1.25. Refresh recomputes the limits for the current scale.
 * Update runs only on frames where this object's local position has changed, so pinching is
 * checked only on those frames too.
 */
using UnityEngine;

public class UIFiefPositionNew : MonoBehaviour
{
	public UIRoot root;
	public UIWidget background;
	public UIWidget mask;
	public GameObject dragObject;
	public GameObject hideObject;
	
	public float m_SpringRatio = 0.02f;
	public bool pinchToZoom = true;

	[HideInInspector] public Vector2 m_Size = Vector2.zero;
	[HideInInspector] public Vector2 m_DragRange = Vector2.zero;
	
	private Vector3 currentPosition = Vector3.zero;

	private float m_CameraRatio = 1.0f;
	private float m_DragRatio = -1;

	private float currentScale = 1;
	private float minScale = 0.75f;
	private float maxScale = 1.25f;
	
	void Start()
	{
		if(Game.Instance() != null)
		{
			Camera cam = Game.Instance().UiCamera;
			m_CameraRatio = cam.orthographicSize;
		}
		Refresh();
	}

	/// <summary>
	/// m_Size is the hard limit: half of how far the scaled background exceeds the screen.
	/// m_DragRange is the point where the spring starts, using a screen widened by m_SpringRatio.
	/// Example: width 2000, scale 1, manualWidth 1280 and camera ratio 1 give m_Size.x of 360 and
	/// m_DragRange.x of (2000 - 1305.6)/2 = 347.2.
	/// </summary>
	private void Refresh()
	{
		if(root != null)
		{
			if(background != null)
			{
				m_Size = new Vector2((background.width*currentScale-root.manualWidth*m_CameraRatio)/2,(background.height*currentScale-root.activeHeight*m_CameraRatio)/2);
				m_DragRange = new Vector2((background.width*currentScale-root.manualWidth*(1+m_SpringRatio)*m_CameraRatio)/2,(background.height*currentScale-root.activeHeight*(1+m_SpringRatio)*m_CameraRatio)/2);
			}
			if(mask != null)
			{
				mask.width = (int)(background.width*currentScale - root.manualWidth*m_SpringRatio*m_CameraRatio);
				mask.height = (int)(background.height*currentScale - root.activeHeight*m_SpringRatio*m_CameraRatio);
			}
		}
	}

	void Update()
	{
		if(currentPosition == gameObject.transform.localPosition)
		{
			return;
		}
		
		if(pinchToZoom && Input.touchCount==2){
			
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			Vector2 lastTouch0 = touch0.position-touch0.deltaPosition;
			Vector2 lastTouch1 = touch1.position-touch1.deltaPosition;
			float lastDistance = (lastTouch0-lastTouch1).magnitude;
			float currentDistance = (touch0.position-touch1.position).magnitude;
			// A previous distance of zero makes zoom infinite or NaN, and the two clamps below
			// turn that into maxScale or minScale.
			float zoom = currentDistance/lastDistance;
			
			Vector2 centerMoveDistance = lastTouch0+lastTouch1-new Vector2(root.manualWidth,root.activeHeight);//移动的距离的中心点
			
			currentScale = dragObject.transform.localScale.x * zoom;
			currentScale = currentScale > minScale ? currentScale : minScale;
			currentScale = currentScale < maxScale ? currentScale : maxScale;
			
			dragObject.transform.localScale = new Vector3(currentScale,currentScale,currentScale);
			
			Refresh();
			
			if(currentScale <= 0.85f && hideObject.activeSelf)
			{
				hideObject.SetActive(false);
			}else if(currentScale > 0.85f && !hideObject.activeSelf)
			{
				hideObject.SetActive(true);
			}
		}
		
		currentPosition = gameObject.transform.localPosition;

		// A m_DragRatio of -1 moves dragObject opposite to this object. Overshoot past m_DragRange
		// is squeezed: with spring 0.02 and range 347.2, a drag of 400 becomes 400*0.02 +
		// 347.2*0.98 = 348.3, which is still under the hard limit of 360.
		float _drag_x = currentPosition.x*m_DragRatio*m_CameraRatio;
        if(Mathf.Abs(_drag_x) > m_DragRange.x)
        {
			_drag_x = _drag_x*m_SpringRatio+(_drag_x>0?m_DragRange.x:-m_DragRange.x)*(1.0f-m_SpringRatio);
		}
		if(Mathf.Abs(_drag_x) > m_Size.x)
		{
			_drag_x = _drag_x>0?m_Size.x:-m_Size.x;
		}

		float _drag_y = currentPosition.y*m_DragRatio*m_CameraRatio;
		if(Mathf.Abs(_drag_y) > m_DragRange.y)
		{
			_drag_y = _drag_y*m_SpringRatio+(_drag_y>0?m_DragRange.y:-m_DragRange.y)*(1.0f-m_SpringRatio);
		}
		if(Mathf.Abs(_drag_y) > m_Size.y)
		{
			_drag_y = _drag_y>0?m_Size.y:-m_Size.y;
		}
		
        dragObject.transform.localPosition = new Vector3(_drag_x,_drag_y,dragObject.transform.localPosition.z);
	}
}
