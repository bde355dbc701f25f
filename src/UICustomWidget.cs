using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class provides the basic common functionality for all UI custom widgets.
/// The task of widgets is to set the appropriate render queue for the Renderers they may contain.
/// Note that this scheme only works for widgets that don't overlap. Widgets that do overlap should
/// derive from UIWidget to get more control over depth sorting.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/NGUI Custom Widget")]
public class UICustomWidget : MonoBehaviour
{
#region Fields
	[HideInInspector][SerializeField] protected int mDepth = 0;

	[System.NonSerialized] protected GameObject mGo;
	[System.NonSerialized] protected Transform mTrans;

	protected bool mStarted = false;

	protected int mRenderQueueCount;
	[System.NonSerialized] protected RenderQueueSetter[] mSetRenderQueueComponent;
	[System.NonSerialized] protected int mRenderQueue;
	[System.NonSerialized] protected bool mSetRenderQueue;
	
	/// <summary>
	/// Panel that's managing this custom widget.
	/// </summary>

	[System.NonSerialized] public UIPanel panel;
	[System.NonSerialized] protected List<Material> mMtls = new List<Material>();

	int mClipCount = 0;
	bool mTextureClip = false;
	public bool ClippingBreak = false;
	static int ClipRange0 = -1;
	static int ClipArgs0 = -1;
	static int PanelMatrix = -1;
	#endregion

	#region cached gameobject and transform for quick use
	/// <summary>
	/// Transform is cached for speed and efficiency.
	/// </summary>

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// GameObject is cached for speed and efficiency.
	/// </summary>

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	#endregion
	
	/// <summary>
	/// Cache components and look up the clipping shader property ids.
	/// </summary>
	
	protected virtual void Awake ()
	{
		mStarted = false;

		// Cache components
		mGo = gameObject;
		mTrans = transform;
		
		if(ClipRange0 == -1)
			ClipRange0 = Shader.PropertyToID("_ClipRange0");
		if(ClipArgs0 == -1)
			ClipArgs0 = Shader.PropertyToID("_ClipArgs0");
		if(PanelMatrix == -1)
			PanelMatrix = Shader.PropertyToID("_PanelMatrix");
	}
	
	/// <summary>
	/// Re-initialize the materials when enabled again after start.
	/// </summary>
	
	protected virtual void OnEnable ()
	{	
		if (mStarted)
			OnInit();
	}

	/// <summary>
	/// Mark the widget as started and initialize it.
	/// </summary>

	protected void Start ()
	{
		mStarted = true;
		mSetRenderQueue = false;
		OnInit();
	}

	Material _CreateMaterial(Material prevMtl)
	{
		if(!Application.isPlaying)
			return prevMtl;

		if(prevMtl == null || prevMtl.shader == null)
		{
			Debug.LogError("Material is NULL in UICustomWidget _CreateMaterial");
			return null;
		}

		mTextureClip = false;
		string shname = prevMtl.shader.name;
		if (shname.StartsWith("Hidden/")) shname = shname.Substring(7);

		Shader shader = prevMtl.shader;
		if(panel != null && panel.clipping == UIDrawCall.Clipping.TextureMask)
		{
			Debug.LogError("UICustomWidget _CreateMaterial using TextureMask clipping UnImplemented");
			mTextureClip = true;
		}
		else if(mClipCount != 0)
		{
			if(mClipCount > 1)
			{
				Debug.LogWarning("UICustomWidget ClipCount > 1, only the first clip will take effect");
			}
			shader = Shader.Find("Hidden/" + shname + " 1");
			if (shader == null)
			{
				shader = Shader.Find(shname + " 1");
			}
		}

		if(shader == null)
			shader = prevMtl.shader;

		Material mat = new Material(prevMtl);
		mat.name = "[NGUI] " + prevMtl.name;
		mat.hideFlags = HideFlags.DontSave | HideFlags.NotEditable;
		mat.CopyPropertiesFromMaterial(prevMtl);

		string[] keywords = prevMtl.shaderKeywords;
		for (int i = 0; i < keywords.Length; ++i) 
			mat.EnableKeyword(keywords[i]);

		if (shader != null) 
			mat.shader = shader;
		else if(mClipCount != 0)
			Debug.LogError(shname + " shader doesn't have a clipped shader version for " + mClipCount + " clip regions");

		return mat;
	}

	
	protected virtual void OnInit ()
	{
		if(!Application.isPlaying)
			return;

		mMtls.Clear();

		mSetRenderQueue = false;

		mClipCount = panel != null ? panel.clipCount : 0;

		Renderer[] Renderers = cachedGameObject.GetComponentsInChildren<Renderer>(true);
		mRenderQueueCount = 0;
		List<Material> kMaterials = new List<Material>();
		for(int i = 0,imax = Renderers.Length; i < imax; ++i)
		{
			Material[] oldMats = null;
			oldMats = Renderers[i].sharedMaterials;
			int newMatCount = oldMats.Length;
			mRenderQueueCount += newMatCount;
			kMaterials.Clear();
			for(int j = 0; j < newMatCount; ++j)
			{
				if(oldMats[j] == null)
					continue;
				Material newMat = _CreateMaterial(oldMats[j]);
				if(newMat != null)
					kMaterials.Add(newMat);
			}
			Renderers[i].sharedMaterials = kMaterials.ToArray();
		}

		mSetRenderQueueComponent = cachedGameObject.GetComponentsInChildren<RenderQueueSetter>(true);
		if(mSetRenderQueueComponent != null)
		{
			for(int i = 0, imax = mSetRenderQueueComponent.Length; i < imax; ++i)
			{
				mSetRenderQueueComponent[i].ResetData();
			}
		}

		for(int i = 0,imax = Renderers.Length; i < imax; ++i)
		{
			Material[] nowMats = Renderers[i].materials; // will got instance mats
			mMtls.AddRange(nowMats);
		}

		OnStart ();
	}

	protected virtual void OnStart()
	{
		CreatePanel();
	}
	/// <summary>
	/// Remove this widget from its panel when disabled.
	/// </summary>

	protected virtual void OnDisable ()
	{
		RemoveFromPanel();
		mRenderQueueCount = 0;
	}

	void OnDestroy ()
	{
		RemoveFromPanel();
	}

	/// <summary>
	/// Remove this widget from the panel.
	/// </summary>

	public void RemoveFromPanel ()
	{
		if (panel != null)
		{
			panel.RemoveCustomWidget(this);
			panel = null;
		}
		mMtls.Clear();
		mSetRenderQueueComponent = null;
		mSetRenderQueue = false;
	}

	static public int CompareCustomWidget (UICustomWidget a, UICustomWidget b)
	{
		if (a != b && a != null && b != null)
		{
			var ad = a.depth;
			var bd = b.depth;

			if (ad < bd) return -1;
			if (ad > bd) return 1;
			return (a.GetInstanceID() < b.GetInstanceID()) ? -1 : 1;
		}
		return 0;
	}

	public int depth
	{
		get
		{
			return mDepth;
		}
		set
		{
			if (mDepth != value)
			{
				if (panel != null)
				{
					panel.RemoveCustomWidget(this);
#if UNITY_EDITOR
					NGUITools.SetDirty(this);
#endif
				}

				mDepth = value;
				mSetRenderQueue = false;

				if (panel != null)
				{
					panel.AddCustomWidget(this);
					panel.RebuildAllDrawCalls();
				}
			}
		}
	}

	/// <summary>
	/// Ensure that we have a panel to register ourselves with.
	/// </summary>

	public UIPanel CreatePanel ()
	{
		if (mStarted && panel == null && enabled && NGUITools.GetActive(gameObject))
		{
			panel = UIPanel.Find(cachedTransform, true, cachedGameObject.layer);

			if (panel != null)
			{
				panel.AddCustomWidget(this);
				CheckLayer();
			}
		}
		return panel;
	}
	/// <summary>
	/// If the object should be inside of a panel, then we should probably be using that panel's layer.
	/// </summary>

	public void CheckLayer ()
	{
		if (panel != null && panel.gameObject.layer != gameObject.layer)
		{
			gameObject.layer = panel.gameObject.layer;
		}
	}

	// 是否自行设置了RenderQueue
	public bool IsRenderQueueSet() { return mSetRenderQueue; }
	// 清除RenderQueue的设置,让panel可以再设定
	public void ClearSetRenderQueueState() {
		mSetRenderQueue = false;
	}

	public void SetRenderQueue(int renderQueue) 
	{
		mRenderQueue = renderQueue;
		mSetRenderQueue = true;
		for(int i = 0; i < mMtls.Count; ++i) {
			mMtls[i].renderQueue = mRenderQueue;
		}
		mRenderQueueCount = 1;
		if(mSetRenderQueueComponent != null) {
			for(int i = 0; i < mSetRenderQueueComponent.Length; ++i)
				mSetRenderQueueComponent[i].SetRenderQueueBase(mRenderQueue);
			mRenderQueueCount += mSetRenderQueueComponent.Length;
		}
	}

	public int GetRenderQueueCount() { return mRenderQueueCount; }

	void Update() {
		if(panel == null || !Application.isPlaying)
			return;
		if(mClipCount != panel.clipCount || mTextureClip != (panel.clipping == UIDrawCall.Clipping.TextureMask))
		{
			OnInit();
		}

		UIPanel p = panel;
		while (p != null)
		{
			if (p.hasClipping)
			{
				float range = 0f;
				Vector4 cr = p.drawCallClipRange;

				SetClipping(p, cr, p.clipSoftness, range);
				if(ClippingBreak)//避免多级的panel嵌套，导致错误
					break;
			}
			p = p.parentPanel;
		}
	}

	void SetClipping (UIPanel currentPanel, Vector4 cr, Vector2 soft, float angle)
	{
		angle *= -Mathf.Deg2Rad;

		Vector2 a = new Vector2(1000f, 1000f);
		if (soft.x > 0f) a.x = cr.z / soft.x;
		if (soft.y > 0f) a.y = cr.w / soft.y;

		for(int i = 0,imax = mMtls.Count; i < imax; ++i)
		{
			mMtls[i].SetMatrix(PanelMatrix,currentPanel.worldToLocal);
			mMtls[i].SetVector(ClipRange0, new Vector4(-cr.x / cr.z, -cr.y / cr.w, 1f / cr.z, 1f / cr.w));
			mMtls[i].SetVector(ClipArgs0, new Vector4(a.x, a.y, Mathf.Sin(angle), Mathf.Cos(angle)));
		}
	}
}
