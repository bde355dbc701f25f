/*
 * Stages a character model for selection. ComeOnStage parks the model far out of view, waits,
 * moves it to the position given by setPos, and plays its pose animation together with the
 * camera's before cross-fading to a looping idle. ExitStage deactivates the model after
 * m_kExitTime. Both return how long their sequence lasts, so callers can time the next step.
 */
using System.Collections;
using UnityEngine;

public class UICreateCharacterModelControl : MonoBehaviour {

	public float m_kExitTime;
	public float m_kPoseTime;
	
	public bool isOnStage;

	private Vector3 mCanSeePos;

	private Vector3 mCannotSeePos = new Vector3(5000,5000,5000);



	// Use this for initialization
	void Awake () {
		// pose plays once and idle0 loops. The pose clip's length replaces any m_kPoseTime value
		// set in the Inspector.
		gameObject.GetComponent<Animation>()["pose"].wrapMode = WrapMode.Once;
		gameObject.GetComponent<Animation>()["idle0"].wrapMode = WrapMode.Loop;
		m_kPoseTime = gameObject.GetComponent<Animation>()["pose"].length;
	}

	public void setPos(Vector3 pos) {
		mCanSeePos = pos;
	}
	
	public float ComeOnStage(float waitTime, GameObject camera)
	{
		isOnStage = true;
		StartCoroutine(IEComeOnStage(waitTime, camera));
		return m_kPoseTime;
	}
	
	public float ExitStage()
	{
		isOnStage = false;
		StartCoroutine(IEExitStage());
        return m_kExitTime;
	}
	
	private IEnumerator IEExitStage()
	{
		yield return new WaitForSeconds(m_kExitTime);
		gameObject.SetActive(false);
	}
	
	private IEnumerator IEComeOnStage(float waitTime, GameObject camera)
	{
		transform.localPosition = mCannotSeePos;
		yield return new WaitForSeconds(waitTime);
        transform.localPosition = mCanSeePos;
		gameObject.GetComponent<Animation>().Play("pose");
		camera.GetComponent<Animation>().CrossFade("pose");
		yield return new WaitForSeconds(m_kPoseTime);
		gameObject.GetComponent<Animation>().CrossFade("idle0");
	}
}
