/*
 * Flies a resource icon from its own position to a target along a quadratic curve, then triggers
 * the target's Animator and destroys the icon. Play builds a Bezier whose control point is the
 * midpoint pushed by deltaPosition in proportion to distance. Update then advances eased progress
 * once the delay is over.
 */
using UnityEngine;

public class Bezier
{
	public Vector3 p0 = Vector3.zero;
	public Vector3 p1 = Vector3.zero;
	public Vector3 p2 = Vector3.zero;
	
	public Bezier(Vector3 p0, Vector3 p1, Vector3 p2)
	{
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
	}
	
	/// <summary>
	/// At t = 0 this gives p0, at t = 1 it gives p2, and at t = 0.5 it gives 0.25*p0 + 0.5*p1 +
	/// 0.25*p2.
	/// </summary>
	public Vector3 Position(float t)
	{
		float u = 1.0f - t;
		return u*u*p0+2*t*u*p1+t*t*p2;
	}
}

public class UIFiefResourceAnimation : MonoBehaviour
{
	public float delayTime;
	public float totalTime = 1.0f;
	public Vector3 deltaPosition = Vector3.zero;

	public GameObject targetPosition;
	public MathUtils.EaseType type = MathUtils.EaseType.linear;
	
	[HideInInspector] public Bezier bezier;
	[HideInInspector] public int index;
	[HideInInspector] public int total = 1;
	
	private float currentTime;
	private bool play;
	
	private Animator anim;
	
	public void Play()
	{
		Vector3 position = gameObject.transform.InverseTransformVector(targetPosition.transform.position);
		Vector3 targetPos = new Vector3(position.x,position.y,0);
		// Distance is counted in units of 600. A 300-unit flight gives 0.5, so the arc bulges by
		// half of deltaPosition and the flight lasts 0.7 s, which overwrites totalTime.
		float deltaDistance = (Mathf.Abs((targetPos-gameObject.transform.localPosition).magnitude))/600;
		
		bezier = new Bezier(gameObject.transform.localPosition,(targetPos+gameObject.transform.localPosition)*0.5f+deltaPosition*deltaDistance,targetPos);
		// Starting at minus delayTime holds the icon still until the delay has passed.
		currentTime = -delayTime;
		totalTime = 0.2f+deltaDistance;
		gameObject.SetActive(true);
		play = true;
	}

	public void Start()
	{
		// targetPosition must be assigned before Start, because its Animator is cached once here.
		anim = targetPosition.GetComponent<Animator>();
	}

	public void SetPosition(GameObject go)
	{
		gameObject.SetActive(false);
		transform.localPosition = transform.InverseTransformVector(go.transform.position);
	}

	void Update()
	{
		if(!play)
		{
			return;
		}
		currentTime += Time.deltaTime;
		if(currentTime>0 && currentTime<=totalTime)
		{
			gameObject.transform.localPosition = bezier.Position(MathUtils.ease(0,1,currentTime/totalTime,type));
		}
		
		if(currentTime>totalTime)
		{
			// Every icon except the last (index below total) plays the target's open animation.
			// The last icon resets the target to New State, and OnDestroy does the same in case
			// the last icon is destroyed before it finishes.
			if(anim != null){				
				if(index < total){
					anim.Play("ui_fief_main_portrait_open01");
				}else{
					anim.Play("New State");
				}
			}
			
			Destroy(gameObject);
		}
	}
	
	void OnDestroy(){
		if(index >= total && anim != null){
			anim.Play("New State");
		}
	}
}
