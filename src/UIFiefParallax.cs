/*
 * Moves the view with device tilt, but only when quality isn't Low and a gyroscope exists. RECTIFY
 * nudges this object by the rotation rate each frame. OVERRIDE sets the main camera's rotation
 * from gravity, offset from the rotation captured in Awake.
 */
using UnityEngine;

public class UIFiefParallax : MonoBehaviour
{
	public enum ParallaxMode
	{
		RECTIFY = 1,
		OVERRIDE = 2,
	}

	public bool reverse;
	public float ratio = 2;
	public ParallaxMode mode = ParallaxMode.RECTIFY;
	
	private Vector3 initRot;
	private QualityLevel qualityLevel = QualityLevel.Low;

	void Awake()
	{
		qualityLevel = Singleton<QualityManager>.Instance().GetQualityLevel();
		initRot = Camera.main.gameObject.transform.localRotation.eulerAngles;
	}
	
	void Start()
	{
		if(SystemInfo.supportsGyroscope)
		{
			Input.gyro.enabled = true;
		}
	}
	
	void Update()
	{
		if(qualityLevel == QualityLevel.Low)
		{
			return;
		}
		
		if(SystemInfo.supportsGyroscope)
		{
			if(mode == ParallaxMode.RECTIFY)
			{
				float x = reverse ? -Input.gyro.rotationRate.y*ratio : Input.gyro.rotationRate.y*ratio;
				float y = reverse ? Input.gyro.rotationRate.x*ratio : -Input.gyro.rotationRate.x*ratio;

				// Scaled rates of 0.5 or less count as zero. Example: rotationRate.y of 0.4 with
				// ratio 2 gives 0.8, a move of 0.0004 in x.
				x = Mathf.Abs(x) > 0.5f ? x : 0;
				y = Mathf.Abs(y) > 0.5f ? y : 0;

				transform.Translate(x/2000,y/2500,0);
			}else{
				float x = reverse ? -Input.gyro.gravity.x*ratio : Input.gyro.gravity.x*ratio;
				float y = reverse ? -Input.gyro.gravity.y*ratio : Input.gyro.gravity.y*ratio;
			
				Camera.main.gameObject.transform.localRotation = Quaternion.Euler(initRot.x+y,initRot.y+x,initRot.z);
			}
			
		}
	}
}
