/*
 * Gives layered backgrounds horizontal parallax. Whenever this object's local position changes,
 * each layer's x becomes this object's x times the layer's m_Ratio, and the layer keeps its own y
 * and z. Example: x of -100 with a ratio of 0.5 puts the layer at -50.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFiefPosition : MonoBehaviour
{
	[System.Serializable]
	public class DragItem
	{
		public GameObject m_Layer ;
		public float m_Ratio = 1.0f ;
	}
	
	public List<DragItem> dragList;

	private Vector3 currentPosition = Vector3.zero;


	void Start()
	{

	}

	void Update()
	{
		if(currentPosition == gameObject.transform.localPosition)
		{
			return;
		}
		currentPosition = gameObject.transform.localPosition;
		
		for(int i=0;i<dragList.Count;i++)
		{
			dragList[i].m_Layer.transform.localPosition = new Vector3(gameObject.transform.localPosition.x*dragList[i].m_Ratio,dragList[i].m_Layer.transform.localPosition.y, dragList[i].m_Layer.transform.localPosition.z);
		}
	}
}
