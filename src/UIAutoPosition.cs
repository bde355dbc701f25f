/*
 * On each frame, places this object to the right of m_kLabParent, at the label's x plus its width
 * plus m_fOffset, with the label's y and z. It does nothing while no label is assigned.
 */
using UnityEngine;

public class UIAutoPosition : MonoBehaviour 
{
	public float m_fOffset;
	public UILabel m_kLabParent;
	// Update is called once per frame
	void Update () 
	{
		if(m_kLabParent == null)
		{
			return;
		}

		float x = m_kLabParent.transform.localPosition.x + m_kLabParent.width + m_fOffset;
		gameObject.transform.localPosition =  new Vector3(x, m_kLabParent.transform.localPosition.y, m_kLabParent.transform.localPosition.z);
	}
}
