/*
 * While this object exists, the target frame rate drops according to the quality level (Medium 15,
 * High 20, otherwise 10) and the scene music, with every other source, is reduced to 0.3
 * (AT_MAX excludes no channel). OnDestroy restores both.
 */
using UnityEngine;

public class UIPowerSaving : MonoBehaviour
{
	int framerate = 30;
	// Use this for initialization
	void Start ()
	{
		// The rate is saved before it is overridden; an instance created while another is alive
		// would save the lowered rate.
		framerate = Application.targetFrameRate;
		switch(Singleton<QualityManager>.Instance().CurrentQualityLevel)
		{
		case QualityLevel.Medium:
		{
			Application.targetFrameRate = 15;
			break;
		}
		case QualityLevel.High:
		{
			Application.targetFrameRate = 20;
			break;
		}
		default:
		{
			Application.targetFrameRate = 10;
			break;
		}
		}
		AudioPlayer.Instance().ReduceAudioVolume(AUDIO_TYPE.AT_MAX, 0.3f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnDestroy()
	{
        Application.targetFrameRate = framerate;
		AudioPlayer.Instance().RevertAudioVolume();
	}
}
