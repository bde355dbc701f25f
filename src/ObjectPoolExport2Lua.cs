/*
 * Exposes object pool operations to Lua as callbacks that read their arguments by stack position
 * through the state's ObjectTranslator, forward them to the PoolManager singleton, and return how
 * many values they pushed back. A pool is made by CreatePool or CreatePoolByTemplate and
 * afterwards addressed only by its name string in Spawn, Despawn and DeletePool, so Lua must reuse
 * the exact name it created the pool with. Reg adds the five callbacks through LuaStatic.addMember
 * and is called from LogicExport2Lua while the cs table is being built.
 */
using UnityEngine;
using XEngine;
using LuaInterface;

public class ObjectPoolExport2Lua
{
	[MonoPInvokeCallback(typeof(LuaFunction))]
	public static int CreatePool( System.IntPtr L )
	{
		ObjectTranslator trans = ObjectTranslator.FromState( L );

		string 	name;
		string 	prefabPath;
		string 	path;
		int		nMinNum;
		int		nMaxNum;
		int		bSingleEntity;

		trans.GetByType( L, 1, out name );
		trans.GetByType( L, 2, out prefabPath );
		trans.GetByType( L, 3, out path );
		trans.GetByType( L, 4, out nMinNum );
		trans.GetByType( L, 5, out nMaxNum );
		trans.GetByType( L, 6, out bSingleEntity );

		// The third PoolOption argument is true only when the max count is above zero, so max 10
		// gives true and max 0 gives false; the Lua integer flag maps 0 to false and any other
		// value, such as 2, to true.
		SpawnPool pool = PoolManager.Instance().Create( name, prefabPath, path, new PoolOption( nMinNum, nMaxNum, nMaxNum > 0, null, null, null ), bSingleEntity == 0 ? false : true );
		// On failure nothing is pushed and 0 results are returned, so Lua sees nil.
		if( null == pool )
			return 0;

		trans.PushByType( L, pool );

		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaFunction))]
	public static int CreatePoolByTemplate( System.IntPtr L )
	{
		ObjectTranslator trans = ObjectTranslator.FromState( L );
		
		string 	name;
		GameObject template;
		int		minNum;
		int		maxNum;
		// Unlike CreatePool, the single-entity flag is read as a bool rather than an int.
		bool	bSingleEntity;
		
		trans.GetByType( L, 1, out name );
		trans.GetByType( L, 2, out template );
		trans.GetByType( L, 3, out minNum );
		trans.GetByType( L, 4, out maxNum );
		trans.GetByType( L, 5, out bSingleEntity );
		
		// The template GameObject replaces the prefab and load paths that CreatePool takes.
		SpawnPool pool = PoolManager.Instance().Create( name, template, new PoolOption( minNum, maxNum, maxNum > 0, null, null, null ), bSingleEntity );
		if( null == pool )
			return 0;
		
		trans.PushByType( L, pool );
		
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaFunction))]
	public static int DeletePool( System.IntPtr L )
	{
		ObjectTranslator trans = ObjectTranslator.FromState( L );

		string name;

		trans.GetByType( L, 1, out name );

		// Nothing is pushed back, so Lua gets no sign of whether the name matched a pool.
		PoolManager.Instance().Delete( name );

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaFunction))]
	public static int Spawn( System.IntPtr L )
	{
		ObjectTranslator trans = ObjectTranslator.FromState( L );

		string 	name;
		Vector3	pos;
		Quaternion quat;
		GameObject parent;

		trans.GetByType( L, 1, out	name );
		trans.GetByType( L, 2, out	pos );
		trans.GetByType( L, 3, out	quat );
		trans.GetByType( L, 4, out	parent );

		// The name picks the pool created earlier, and pos, quat and parent are passed on as read.
		GameObject go = PoolManager.Instance().Spawn( name, pos , quat, parent );
		if( null == go )
			return 0;

		trans.PushByType( L, go );

		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaFunction))]
	public static int Despawn( System.IntPtr L )
	{
		ObjectTranslator trans = ObjectTranslator.FromState( L );

		string name;
		GameObject go;

		trans.GetByType( L, 1, out	name );
		trans.GetByType( L, 2, out	go );

		// The object is returned to the pool with the given name, which must match the one it was
		// spawned from.
		PoolManager.Instance().Despawn( name, go );

		return 0;
	}
	
	public static void Reg(System.IntPtr L) {		
        LuaStatic.addMember(L, CreatePool);
        LuaStatic.addMember(L, DeletePool);
        LuaStatic.addMember(L, Spawn);
        LuaStatic.addMember(L, Despawn);
		LuaStatic.addMember(L, CreatePoolByTemplate);
	}
}
