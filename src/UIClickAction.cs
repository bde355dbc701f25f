// 标准按钮行为接口

using UnityEngine;
using System;

/// <summary>
/// UI按键行为控制
/// </summary>
public class UIClickAction : MonoBehaviour 
{
	/// <summary>
	/// 音效
	/// </summary>
	public AudioClip Audio = null;

	/// <summary>
	/// 是否循环播放
	/// </summary>
	public bool IsCycle = false;
	/// <summary>
	/// 音量
	/// </summary>
	[Range(0, 1)]
	public float Volume = 1.0f;
	/// <summary>
	/// 延迟播放时间
	/// </summary>
	[HideInInspector]
	[Range(0, 20)]
	public float AudioDelayTime = 0;

	/// <summary>
	/// Each instance adds its own AudioSource to the "AudioPlayer" object and stores it in the
	/// static _As. All instances therefore end up playing through the source added last. If that
	/// object does not exist, _As stays null and clicks are silent.
	/// </summary>
	void Start()
	{ 
		GameObject go = GameObject.Find("AudioPlayer");
		if (go != null)
		{
			_As = go.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// NGUI sends this when the button is clicked. Sound is played first, then effects, then
	/// animation.
	/// </summary>
	private void OnClick()
	{
		this._PlayAudio ();
		this._PlayFx ();
		this._PlayAnimation ();
	}

	/// <summary>
	/// 播放音效
	/// </summary>
	void _PlayAudio()
	{
		if (_As != null && Audio != null )
		{
			// Because the source is shared, stopping it cuts off any sound still playing,
			// including one started by a different button.
			_As.Stop ();
			_As.clip = Audio;
			_As.volume = Volume;
			_As.playOnAwake = false;
			_As.loop = IsCycle;
			_As.Play ();
		}
	}
	
	/// <summary>
	/// 播放动画
	/// </summary>
	void _PlayAnimation()
	{

	}
	
	/// <summary>
	/// 播放粒子
	/// </summary>
	void _PlayFx()
	{
	}

	static AudioSource _As = null;
}
