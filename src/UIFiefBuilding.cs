/*
 * Loops a construction effect. Start hides the hammer and sparks, then attaches the loaded spark
 * and dust effects under their anchor objects. Update waits one second, then every animTime
 * seconds it restarts the hammer and restarts spark_2 and spark_1 in turn, beginning with spark_2.
 */
using UnityEngine;

public class UIFiefBuilding : MonoBehaviour {

	public string fxSparkPath;
	public string fxDustPath;

	public GameObject hammer;
	
	public GameObject spark_1;
	public GameObject spark_2;
	
	public GameObject dust;

	private const float animTime = 0.5833333f;
	
	private float deltaTime;
	
	private int index=1;
	
	private bool delay=true;
	
	// Use this for initialization
	void Start () {
		hammer.SetActive(false);
		spark_1.SetActive(false);
		spark_2.SetActive(false);

		// The spark effect is loaded once for each anchor and placed on this object's layer, at
		// the anchor's origin and unit scale. A failed load leaves that anchor empty.
		GameObject effect_1 = ResourceMgr.SyncLoadResource(fxSparkPath, true);
		if (effect_1 != null) {
			effect_1.layer = gameObject.layer;
			effect_1.transform.parent = spark_1.transform;
			effect_1.transform.localPosition = Vector3.zero;
			effect_1.transform.localScale = Vector3.one;
		}
		
		GameObject effect_2 = ResourceMgr.SyncLoadResource(fxSparkPath, true);
		if (effect_2 != null) {
			effect_2.layer = gameObject.layer;
			effect_2.transform.parent = spark_2.transform;
			effect_2.transform.localPosition = Vector3.zero;
			effect_2.transform.localScale = Vector3.one;
		}
		
		GameObject effect_3 = ResourceMgr.SyncLoadResource(fxDustPath, true);
		if (effect_3 != null) {
			effect_3.layer = gameObject.layer;
			effect_3.transform.parent = dust.transform;
			effect_3.transform.localPosition = Vector3.zero;
			effect_3.transform.localScale = Vector3.one;
		}
	}
	
	// Update is called once per frame
	void Update () {
		deltaTime += Time.deltaTime;
		if(delay){
			if(deltaTime>1){
				deltaTime = 0;
				delay = false;
			}
			return;
		}
		
		if(deltaTime>animTime){
			deltaTime = 0;
			// Deactivating before activating makes each strike a fresh activation, even when the
			// object is already active.
			hammer.SetActive(false);
			hammer.SetActive(true);

			if(index==1){
				index = 2;
				spark_2.SetActive(false);
				spark_2.SetActive(true);
			}else{
				index = 1;
				spark_1.SetActive(false);
				spark_1.SetActive(true);
			}
		}
	}
}
