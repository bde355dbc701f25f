/*
 * Shows copies of the fxClone template at random spots in a length-by-width rectangle around this
 * object, one every interval seconds after an initial startTime delay. OnEnable starts one of two
 * coroutines. The finite one builds fxCnt hidden copies once, keeps them across re-enables and
 * reveals them in turn. The infinite one keeps creating a copy, showing it for one interval and
 * destroying it.
 */
using UnityEngine;
using System.Collections;

public class FxRandomInScale : MonoBehaviour
{
	public float length = 1;		// X方向随机范围(单位:m)
	public float width = 1;			// Z方向随机范围(单位:m)
	public float interval = 0.2f;	// 旋风粒子每一次出现的间隔时间
	public float startTime = 0;		// 旋风一开始要延迟的时间
	public GameObject fxClone;		// 特效克隆用的版本
	
	public int fxCnt = 1;
	public bool playOriginal = true;
	
	public bool isRotateX;
	public bool isRotateY;
	public bool isRotateZ;
	public bool infinite = false; //是否长时间播放粒子，当播放无限长的时候需要设置一下，因为占内存比较高（每次Instance再Destory）
	private GameObject[] fxs;
	
	Coroutine co;
	private void setParent(GameObject fx)
	{
		// Setting transform.parent keeps the world pose, so the clone's local values are read
		// first and restored under the new parent.
		Vector3 pos = fx.transform.localPosition;
		Vector3 rotation = fx.transform.localEulerAngles;
		Vector3 scale = fx.transform.localScale;
		fx.transform.parent = transform;
		fx.transform.localPosition = pos;
		fx.transform.localEulerAngles = rotation;
		fx.transform.localScale = scale;
	}
	
	private void randomDisplayFx(GameObject fx)
	{
		//计算是X轴方向的坐标
		float offsetX = UnityEngine.Random.Range(-length / 2, length / 2);
		//计算Z轴方向的坐标
		float offsetZ = UnityEngine.Random.Range(-width / 2, width / 2);
		
		// Offsets are centred on this object, so a length of 1 gives an x anywhere from -0.5 to
		// 0.5. The clone keeps its own y.
		fx.transform.localPosition = new Vector3(offsetX, fx.transform.localPosition.y, offsetZ);
		
		float rx = 0;
		float ry = 0;
		float rz = 0;
		
		if(isRotateX)
		{
			// The integer overload of Random.Range is used, so angles are whole degrees from 0 to
			// 359.
			rx = UnityEngine.Random.Range(0, 360);
		}
		if(isRotateY)
		{
			ry = UnityEngine.Random.Range(0, 360);
		}
		if(isRotateZ)
		{
			rz = UnityEngine.Random.Range(0, 360);
		}

		// Rotate adds to the current rotation, so a reused copy turns further on every replay
		// instead of starting again from its template angle.
		fx.transform.Rotate(new Vector3(rx, ry, rz));
		
		fx.SetActive(true);
	}
	
	IEnumerator play()
	{
		fxClone.SetActive(playOriginal);
		
		if (fxs == null)
		{
			fxs = new GameObject[fxCnt];
			for (int i = 0; i < fxCnt; ++i)
			{
				//实例化一个新的粒子
				GameObject fx = (GameObject)Instantiate(fxClone);
				//给粒子指定一个正确的父亲路径
				setParent(fx);
				//粒子重新定位、放大等后单独显示	
				fx.SetActive(false);

                fxs[i] = fx;
			}
		}
		if (startTime > 0)
		{
			yield return new WaitForSeconds(startTime);
		}
		for (int i = 0; i < fxCnt; ++i)
		{
			GameObject fx = fxs[i];
	
			//新粒子再定位和大小调整
			randomDisplayFx(fx);

            yield return new WaitForSeconds(interval);
		}
	}

	IEnumerator playInfinite()
	{
		fxClone.SetActive(playOriginal);

		if (startTime > 0)
			yield return new WaitForSeconds(startTime);

		while (true)
		{
			//实例化一个新的粒子
			GameObject fx = (GameObject)Instantiate(fxClone);
			//给粒子指定一个正确的父亲路径
			setParent(fx);
			//新粒子再定位和大小调整
			randomDisplayFx(fx);
			// Timed, so the copy still goes when a disable stops this coroutine while it waits.
			Destroy(fx, interval);
			yield return new WaitForSeconds(interval);
		}
	}
	
	private void OnEnable()
	{
		if (infinite)
			co = StartCoroutine(playInfinite());
		else co = StartCoroutine(play());
	}
	
	private void OnDisable()
	{
		// Hiding the cached copies lets the next OnEnable reveal them again one by one.
		if (co != null) StopCoroutine(co);
		if (fxs != null)
		{
			for (int i = 0; i < fxCnt; ++i)
			{
				fxs[i].SetActive(false);
			}
		}
	}
	
	private void OnDestroy()
	{
		if (co != null) StopCoroutine(co);
	}
}
