/*
 * Binds a GameObject to a Lua table and forwards Unity messages to it. Init, run from Awake, loads
 * the table and stores this component in it as _mono. It then runs a Hook function cached per hook
 * script in the static m_hooks, writes the injected objects, and caches the table's lifecycle
 * functions. Lua can also schedule callbacks after seconds or frames, tracked by integer ids.
 * OnDestroy calls the Lua OnDestroy, then disposes the table and cached functions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;

public class UIScript : MonoBehaviour
{
	/// <summary>
	/// Serialized entry stored in the Lua table under name: the GameObject itself when com is
	/// empty, otherwise go.GetComponent(com) by type name, which is null if go lacks that
	/// component.
	/// </summary>
	[System.Serializable]
	public class UIInjection
	{
		public string desc;
		public string name;
		public GameObject  go;
		public string      com;
	}
	
	// Reference to our hook text asset
	public string m_kUIScriptHook = "ui_base";
	
	/// <summary>
	/// Shared by all instances and keyed by hook script name; ScriptMgr clears it whenever it
	/// builds a new Lua state.
	/// </summary>
	public static Dictionary<string, LuaFunction> m_hooks = new Dictionary<string, LuaFunction>();
	
	// Reference to our Lua Script resource
	public string     m_kUiScriptFile;	
	
	// Reference to our Lua Script adapter (embodiment of this object in Lua referred to as 'self')
	LuaTable               m_scriptAdapter;
	
	// Cache of Script Functions
	LuaFunction		   m_awakeFunc				= null;
	LuaFunction        m_startFunc              = null;
	LuaFunction        m_updateFunc             = null;
	LuaFunction        m_fixedUpdateFunc        = null;
    LuaFunction        m_LateUpdateFunc         = null;
	LuaFunction        m_destroyFunc            = null;
	LuaFunction		   m_returnFunc				= null;
    LuaFunction		   m_titleReturnFunc		= null;
	LuaFunction		   m_onEnableFunc			= null;
    LuaFunction        m_onDisableFunc          = null;
    LuaFunction        m_onTriggerEnterFunc     = null;
    LuaFunction        m_onTriggerExitFunc      = null;
    LuaFunction        m_onAnimationEvent       = null;
    LuaFunction        m_onToggle               = null;
	LuaFunction		   m_onRefresh				= null;
	
	// Control whether this object has been initialized
	bool m_bInitialized = false;
	/// <summary>
	/// Together with m_bInitialized: Update, FixedUpdate and LateUpdate log an error each frame
	/// unless Init has set that flag and OnDestroy has not set this one.
	/// </summary>
	bool m_bDestroyed   = false;
	
	/// <summary>
	/// Passed in this order to Lua Start and OnRefresh.
	/// </summary>
	public object param1 = null;
	public object param2 = null;
	public object param3 = null;
	
	public UIInjection[] injections;
	public string injectionFile = "";
	
	
	/// <summary>
	/// Maps each id from WaitForLua or StepForLua to a weak reference to its IEnumerator.
	/// </summary>
	private Dictionary<int, System.WeakReference> mapCoroutine = new Dictionary<int, 
		System.WeakReference>();
	private List<int> rmsCoroutine = new List<int>();
	private int coroutineIndex = 0;
	private UIScript()
	{
		Singleton<ScriptMgr>.Instance();
	}
	
	/// <summary>
	/// Runs after the hook, so an injected name overwrites any value the hook set under that key.
	/// </summary>
	void inject()
	{
		for(int i = 0; i < injections.Length; ++i)
		{
			UIInjection injection = injections[i];
			if(string.IsNullOrEmpty(injection.com))
			{
				m_scriptAdapter.Set<string, GameObject>(injection.name, injection.go);
			}
			else
			{
				m_scriptAdapter.Set<string, Component>(injection.name, injection.go.GetComponent(injection.com));
			}
		}
		
	}
	
	/// <summary>
	/// Dead ids are removed after the loop, since removing inside the foreach would throw
	/// InvalidOperationException.
	/// </summary>
	void updateCoroutines()
	{
		foreach(KeyValuePair<int, System.WeakReference> kvp in mapCoroutine)
		{
			if(!kvp.Value.IsAlive)
			{
				rmsCoroutine.Add(kvp.Key);
			}
		}
		for(int i = 0; i < rmsCoroutine.Count; ++i)
		{
			mapCoroutine.Remove(rmsCoroutine[i]);
		}
		
		rmsCoroutine.Clear();
	}
	
	void Init()
	{	
		// With no script file nothing is cached, and the update methods then log errors every
		// frame.
		if (m_bInitialized || string.IsNullOrEmpty(m_kUiScriptFile)) {
			return;
		}
		
		// Unguarded: a load exception propagates out of Awake, and rets[0] assumes at least one
		// return value.
		object[] rets = ScriptMgr.Instance().LoadLuaScript(m_kUiScriptFile);
		m_scriptAdapter = (LuaTable)rets[0];

		if (m_scriptAdapter == null)
		{
			Debug.LogError("null script adapter, forget to set the singleton mode?:" + m_kUiScriptFile);
			return;
		}
		
		// Set UI script adapter
		m_scriptAdapter.Set<string, UIScript>("_mono", this);

		if(false == string.IsNullOrEmpty(m_kUIScriptHook))
		{
			LuaFunction hook = null;	
			// The first instance with a hook name loads the script and caches its Hook; later
			// instances reuse it. A script lacking Hook caches nothing, so every later instance
			// loads it again.
			if(false == m_hooks.ContainsKey(m_kUIScriptHook))
			{
				rets = ScriptMgr.Instance().LoadLuaScript(m_kUIScriptHook);
	        	LuaTable tb = (LuaTable)rets[0];
				if(null != tb)
				{				
					LuaFunction func;
					tb.Get<string, LuaFunction>("Hook", out func);
					if(func != null)
					{
						hook = func;
					}
				}
				else
				{
					Debug.LogError("null rebind script adapter, forget to set the singleton mode?:" + m_kUIScriptHook);
				}
				
				if(hook != null)
				{
					m_hooks.Add(m_kUIScriptHook, hook);
				}
			}
			else
			{
				hook = m_hooks[m_kUIScriptHook];
			}
			
			// Called before the lookups below, so functions the hook adds to the table are cached
			// like the script's own.
			if(hook != null)
			{
				hook.Call(m_scriptAdapter);
			}
		}
		
		
		// Mark as initialized
		m_bInitialized = true;
		
		inject();		
        	
		// A name the table lacks leaves its field null, so that Unity message does nothing.
		m_scriptAdapter.Get<string, LuaFunction>("Awake", out m_awakeFunc);
		m_scriptAdapter.Get<string, LuaFunction>("Start", out m_startFunc);
        m_scriptAdapter.Get<string, LuaFunction>("Update", out m_updateFunc);
		m_scriptAdapter.Get<string, LuaFunction>("FixedUpdate", out m_fixedUpdateFunc);
		m_scriptAdapter.Get<string, LuaFunction>("LateUpdate", out m_LateUpdateFunc);       
		m_scriptAdapter.Get<string, LuaFunction>("OnDestroy", out m_destroyFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnTitleReturn", out m_titleReturnFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnReturn", out m_returnFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnEnable", out m_onEnableFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnDisable", out m_onDisableFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnTriggerEnter", out m_onTriggerEnterFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnTriggerExit", out m_onTriggerExitFunc);
        m_scriptAdapter.Get<string, LuaFunction>("OnAnimationEvent", out m_onAnimationEvent);   
        m_scriptAdapter.Get<string, LuaFunction>("OnToggle", out m_onToggle);
		m_scriptAdapter.Get<string, LuaFunction>("OnRefresh", out m_onRefresh);
	}
	
	public void Refresh()
	{
		if (m_onRefresh == null) {
			return;
		}
		
		m_onRefresh.Call(param1, param2, param3);
	}
	
	/// <summary>
	/// A non-null m_awakeFunc means Init already ran and found Awake, so a repeat call returns
	/// early.
	/// </summary>
	void Awake ()
	{
		if (m_awakeFunc != null)
			return;
		Init();
		
		if (m_awakeFunc != null) {
			m_awakeFunc.Call(gameObject);
		}
	}
	
    /// <summary>
    /// Params set after Awake but before Start still reach Lua, since they are read here.
    /// </summary>
    void Start()
    {
        if (m_startFunc != null) {
            m_startFunc.Call(gameObject, param1, param2, param3);
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
		if (m_bInitialized && !m_bDestroyed) {

            if (m_updateFunc != null) {
                m_updateFunc.Call(gameObject, Time.deltaTime);
            }
		} else {
			Debug.LogError("What happend in Update");
		}
		updateCoroutines();
	}
	
	void FixedUpdate ()
	{
		if (m_bInitialized && !m_bDestroyed) 
		{
			if (m_fixedUpdateFunc != null) {
	            m_fixedUpdateFunc.Call();
			}	 		

		} 
		else 
		{
			Debug.LogError("What happend in FixedUpdate");
		}
	}
	
	void LateUpdate () 
    {
		if (m_bInitialized && !m_bDestroyed) {
			
			if (m_LateUpdateFunc != null) {
	            m_LateUpdateFunc.Call(gameObject, Time.deltaTime);
			}	 		
		} else {
			Debug.LogError("What happend in LateUpdate");
		}
	}
	
	void OnEnable()
	{
		if (m_onEnableFunc != null)
		{
			m_onEnableFunc.Call(gameObject);
		}
	}
    void OnDisable()
    {
        if (m_onDisableFunc != null)
        {
            m_onDisableFunc.Call(gameObject);
        }
    }
	
	/// <summary>
	/// Lua OnDestroy runs before ForceDispose so the script can still use its table;
	/// DestroyObjectCollecter.AddToCache is false across both steps and set back to true
	/// afterwards.
	/// </summary>
	void OnDestroy ()
	{
		DestroyObjectCollecter.AddToCache = false;
		m_bDestroyed = true;
		if (m_destroyFunc != null) {
            m_destroyFunc.Call(gameObject);
		} 
		ForceDispose();
		DestroyObjectCollecter.AddToCache = true;
	}
	
    void OnTitleReturn()
    {
        if (m_titleReturnFunc != null)
        {
            m_titleReturnFunc.Call(gameObject);
        }
    }
	void OnReturn()
	{
		if (m_returnFunc != null)
		{
            m_returnFunc.Call(gameObject);
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{ 
       // Colliders without a Rigidbody never reach Lua.
       Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
        if (rigidbody == null)
		{
            return;
		}

        if (m_onTriggerEnterFunc != null)
        {
            m_onTriggerEnterFunc.Call(collider);
        }
		
    }
	
    void OnTriggerExit(Collider collider)
    {
        Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
        if (rigidbody == null)
        {
            return;
        }

        if (m_onTriggerExitFunc != null)
        {
            m_onTriggerExitFunc.Call(collider);
        }
    }
	
    void OnAnimationEvent(string param)
    {
        if (m_onAnimationEvent != null)
        {
            m_onAnimationEvent.Call(param);
        }
    }

    void OnToggle()
    {
        // Without UIToggle.current nothing runs; otherwise Lua gets that toggle's GameObject and
        // value.
        if (UIToggle.current == null)
        {
            return;
        }

        bool value = UIToggle.current.value;

        if (m_onToggle != null)
        {
            m_onToggle.Call(UIToggle.current.gameObject, value);
        }
    }

	void ForceDispose ()
	{
        if (m_scriptAdapter != null)
        {
            m_scriptAdapter.Dispose();
        }

        if (m_awakeFunc != null)
        {
            m_awakeFunc.Dispose();
        }
        if (m_startFunc != null)
        {
            m_startFunc.Dispose();
        }
        if (m_updateFunc != null)
        {
            m_updateFunc.Dispose();
        }
        if (m_fixedUpdateFunc != null)
        {
            m_fixedUpdateFunc.Dispose();
        }
        if (m_destroyFunc != null)
        {
            m_destroyFunc.Dispose();
        }
        if (m_titleReturnFunc != null)
        {
            m_titleReturnFunc.Dispose();
        }
        if (m_returnFunc != null)
        {
            m_returnFunc.Dispose();
        }
        if (m_onDisableFunc != null)
        {
            m_onDisableFunc.Dispose();
        }
        if (m_onTriggerEnterFunc != null)
        {
            m_onTriggerEnterFunc.Dispose();
        }
        if (m_onTriggerExitFunc != null)
        {
            m_onTriggerExitFunc.Dispose();
        }
		if (m_onAnimationEvent != null)
		{
			m_onAnimationEvent.Dispose();
		}
	}
	
	/// <summary>
	/// Returns -1 for a null callback, else a new id from a count shared with StepForLua: the first
	/// scheduling call on an instance returns 1, the next 2.
	/// </summary>
	public int WaitForLua(float sec, LuaFunction cb)
	{
		if(cb == null)
		{
			return -1;
		}
		
		// The routine is held weakly: the engine keeps it while it runs, unlike the Coroutine handle.
		IEnumerator routine = wait(sec, cb);
		StartCoroutine(routine);
		mapCoroutine[++coroutineIndex] = new System.WeakReference(routine);
		return coroutineIndex;
	}
	
	IEnumerator wait(float sec, LuaFunction cb)
	{
		// WaitForSeconds counts scaled time; the callback runs once afterwards.
		yield return new UnityEngine.WaitForSeconds(sec);
		cb.Call();
	}
	
	public int StepForLua(int n, LuaFunction cb)
	{
		if(cb == null)
		{
			return -1;
		}
		
		IEnumerator routine = step(n, cb);
		StartCoroutine(routine);
		mapCoroutine[++coroutineIndex] = new System.WeakReference(routine);
		return coroutineIndex;
	}
	
	/// <summary>
	/// With n = 2 the callback runs two frames after the start; with n of 0 or less it runs inside
	/// StartCoroutine, before the id is returned.
	/// </summary>
	IEnumerator step(int n, LuaFunction cb)
	{
		for(int i = 0; i < n; ++i)
			yield return null;
		cb.Call();
	}
	
	/// <summary>
	/// Unknown ids are ignored. A known id is removed even if its routine was already collected,
	/// and StopCoroutine gets the same IEnumerator that was started.
	/// </summary>
	public void StopCoroutineForLua(int index)
	{
		if(mapCoroutine.ContainsKey(index))
		{
			System.WeakReference wr = mapCoroutine[index];
			if(null != wr && wr.IsAlive)
			{
				StopCoroutine(wr.Target as IEnumerator);
			}
			mapCoroutine.Remove(index);
		}
	}
}
