/*
 * Toggles a check-mark object on click. When m_CanCheck is false, the box starts unchecked,
 * ignores clicks, and SetCheck can clear it but never set it.
 */
using UnityEngine;

public class UICheckbox : MonoBehaviour {

	public GameObject	m_kCheckMark ;
	[HideInInspector] public bool m_CanCheck = true ;
	public bool	m_IsChecked = true ;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(gameObject).onClick += OnClickCheck ;
		if( !m_CanCheck )
		{
			m_IsChecked = false ;
		}
		if( m_kCheckMark != null )
		{
			m_kCheckMark.SetActive(m_IsChecked) ;
		}
	}
	
	void OnClickCheck(GameObject go)
	{
		if( !m_CanCheck )
		{
			return ;
		}
		m_IsChecked = !m_IsChecked ;
		if( m_kCheckMark != null )
		{
			m_kCheckMark.SetActive(m_IsChecked) ;
		}
	}
	
	public void	SetCheck(bool bCheck)
	{
		if( !m_CanCheck && bCheck )
		{
			return ;
		}
		m_IsChecked = bCheck ;
		if( m_kCheckMark != null )
		{
			m_kCheckMark.SetActive(bCheck) ;
		}
	}
}
