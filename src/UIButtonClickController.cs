/*
 * Locks a button for a while after it is clicked. OnClick resets the timer and disables the
 * BoxCollider, so the button gets no more clicks. Update adds up time only while the collider is
 * disabled and turns it back on after m_fClickRepeatTime seconds. With m_bColorTween set, the
 * child sprites, labels and textures are tinted gray while locked and white when unlocked. If the
 * object has no BoxCollider at Awake, the component does nothing.
 */
using UnityEngine;

public class UIButtonClickController : MonoBehaviour 
{
	private bool m_bInitSuccess = true;

	public float m_fClickRepeatTime = 6.0f;
	private float m_fClickTime;


	public bool m_bColorTween;
	private BoxCollider m_kBoxCollider;

	void Awake () 
	{
		m_kBoxCollider = gameObject.GetComponent<BoxCollider>();
		if (m_kBoxCollider == null)
		{
			m_bInitSuccess = false;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!m_bInitSuccess)
		{
			return;
		}

		// The timer runs only while the collider is off. If other code disables the collider, it
		// is turned back on here once the timer passes the limit.
		if(m_kBoxCollider.enabled)
		{
			return;
		}

		m_fClickTime += Time.deltaTime;
		if(m_fClickTime < m_fClickRepeatTime)
		{
			return;
		}

		EnableButton();
	}

	void OnClick()
	{
		if(!m_bInitSuccess)
		{
			return;
		}

		// The timer is reset before locking, so the full wait starts from this click.
		m_fClickTime = 0;
		DisableButton();
	}

	void EnableButton()
	{
		// Children are set to plain white, not back to the colours they had before the lock.
		Color color = Color.white;
		m_kBoxCollider.enabled = true;
		if(!m_bColorTween)
		{
			return;
		}

		UISprite[] _UISpriteArray = gameObject.GetComponentsInChildren<UISprite>();
		foreach(UISprite item in _UISpriteArray)
		{
			item.color = color;
		}

		UILabel[] _UILabelArray = gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel item in _UILabelArray)
		{
			item.color = color;
		}	

		UITexture[] _UITextureArray = gameObject.GetComponentsInChildren<UITexture>();
		foreach(UITexture item in _UITextureArray)
		{
			item.color = color;
		}
	}

	void DisableButton()
	{
		Color color = Color.gray;
		m_kBoxCollider.enabled = false;
		if(!m_bColorTween)
		{
			return;
		}
		
		UISprite[] _UISpriteArray = gameObject.GetComponentsInChildren<UISprite>();
		foreach(UISprite item in _UISpriteArray)
		{
			item.color = color;
		}
		
		UILabel[] _UILabelArray = gameObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel item in _UILabelArray)
		{
			item.color = color;
		}	
		
		UITexture[] _UITextureArray = gameObject.GetComponentsInChildren<UITexture>();
		foreach(UITexture item in _UITextureArray)
		{
			item.color = color;
		}
	}
}
