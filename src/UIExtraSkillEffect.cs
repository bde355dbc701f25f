/*
 * Shows an extra-skill name texture that destroys its own GameObject about 1.5 seconds after its
 * first Update. Init sizes the texture by game language: tall (240 by 460) for Simplified Chinese,
 * Traditional Chinese and Japanese, and wide (460 by 240) for all others.
 */
using UnityEngine;


/// <summary>
/// 全局额外技能
/// </summary>
public class UIExtraSkillEffect : MonoBehaviour 
{
	public UITexture m_kSkillName;

	private const float m_fAutoDestroy = 1.5f;
	private float m_fTime;

	// Use this for initialization
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
		m_fTime += Time.deltaTime;
		// Time is counted from the first frame, and the object is removed on the first frame after
		// 1.5 seconds have passed.
		if(m_fTime > m_fAutoDestroy)
		{
			GameObject.Destroy(gameObject);
		}
	}

	public void Init(int nCardID)
	{
		switch (Singleton<GameCfgManager>.Instance().Language)
		{
			case GameCfgManager.RegionLanguage.SimpleChinese:
			case GameCfgManager.RegionLanguage.TraditionalChinese:
			case GameCfgManager.RegionLanguage.Japanese:
				m_kSkillName.transform.localScale = new Vector3(240, 460, 1);
				break;
			default:
				m_kSkillName.transform.localScale = new Vector3(460, 240, 1);
				break;
		}
	}
}
