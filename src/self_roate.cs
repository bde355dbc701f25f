/*
 * Spins this object about its local axes at x, y and z degrees per second; a y of 90 gives a
 * quarter turn each second.
 */
using UnityEngine;

public class self_roate : MonoBehaviour 
{
	public float x=0;
	public float y=0;
	public float z=0;
	// Use this for initialization
	void Start () 
	{}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(Time.deltaTime * x, 0, 0);
		transform.Rotate(0, Time.deltaTime *y, 0);
		transform.Rotate(0, 0, Time.deltaTime * z);
	}
}
