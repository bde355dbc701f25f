/*
 * Exposes the tile map, path graph, line drawing, grid view and boundary features to a Lua state
 * as static callbacks, and Reg at the bottom registers every one of them. Each callback reads its
 * arguments from the Lua stack by position through the state's ObjectTranslator, forwards them to
 * the TiledManager or TilePathManager singleton or to a TilePath or LineGeometry object, then
 * pushes results and returns how many it pushed. The bindings share state only through those
 * singletons and through static fields on TiledManager. Lua is expected to create the managers
 * with SetTileManager and SetPathManager before calling bindings that use them. Path and line
 * objects are handed to Lua as userdata and passed back in later calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LuaInterface;
using TiledMap;

namespace Script
{
    /// <summary>
    /// Every callback follows the Lua C function contract: it takes the raw state pointer, reads
    /// inputs at stack indices starting at 1, and returns the number of values it pushed. Failures
    /// inside a try block are passed to throwError so they are reported to Lua rather than escaping
    /// the native callback, and 0 is returned on that path.
    /// </summary>
    static class TiledExport2Lua
	{
		/// <summary>
		/// MonoPInvokeCallback marks the method as callable from native code under ahead-of-time
		/// compilation, which Lua needs to call it through a function pointer. Every binding in
		/// this class carries it.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int SetTileManager(IntPtr L)
		{
			// The translator is looked up from the state on every call, so the binding holds no
			// reference of its own and works with whichever state invokes it.
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// Argument 1 picks the branch: true starts the tile manager and false tears it
				// down.
				System.Boolean bAdd; tolua_Lua_ObjectTranslator.GetByType(L, 1, out bAdd);

                if (bAdd)
                {
                    // Start is given true here; this binding never passes any other value.
                    Singleton<TiledManager>.Instance().Start(true);
                }
                else
                {
                    // Finish is called on the current instance before Release, so teardown runs on
                    // the same object that the singleton is about to drop. Reversing the two calls
                    // would run Finish against whatever Instance() returns after the release.
                    Singleton<TiledManager>.Instance().Finish();
                    Singleton<TiledManager>.Release();
                }
                
				return 0;
			}
			catch (Exception e)
			{
			    tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetPathManager(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // Argument 1 chooses between creating and releasing the path manager singleton.
                System.Boolean bAdd; tolua_Lua_ObjectTranslator.GetByType(L, 1, out bAdd);
                
                if (bAdd)
                {
                    // The returned instance is discarded. The call is made only for its side
                    // effect of bringing the singleton into existence, so later path bindings find
                    // it ready.
                    Singleton<TilePathManager>.Instance();
                }
                else
                {
                    Singleton<TilePathManager>.Release();
                }

                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetTiledCallback(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // Two strings are read from arguments 1 and 2 and stored as they are, with no
                // check for null or empty values.
                System.String callback_system; tolua_Lua_ObjectTranslator.GetByType(L, 1, out callback_system);
                System.String callback_function; tolua_Lua_ObjectTranslator.GetByType(L, 2, out callback_function);

                // These are static fields and not members of the singleton, so the callback names
                // can be set before SetTileManager creates the manager, and they stay set after it
                // is released.
                TiledManager.s_callbackSystem   = callback_system;
                TiledManager.s_callbackFunction = callback_function;
                
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int SetUserPropClickFunc(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// The Lua function at argument 1 is kept in a static field on TiledManager. It
				// therefore outlives any single manager instance until ReleaseUserPropClickFunc
				// clears it or another call replaces it.
				LuaFunction function; tolua_Lua_ObjectTranslator.GetByType(L, 1, out function);
				TiledManager.S_OnClickFunc = function;
				
				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int ReleaseUserPropClickFunc(IntPtr L)
		{
			// No stack arguments are read, so this binding has no translator and no try block. The
			// null check only skips assigning null over a field that is already null, and calling
			// it twice has the same effect as calling it once.
			if(TiledManager.S_OnClickFunc != null)
			{
				TiledManager.S_OnClickFunc = null;
			}
			
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int LoadTileScene(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// The four path strings come from arguments 1 to 4, in the order scene, prop, user
				// prop, boundary.
				System.String scene_path; tolua_Lua_ObjectTranslator.GetByType(L, 1, out scene_path);
				System.String prop_path; tolua_Lua_ObjectTranslator.GetByType(L, 2, out prop_path);
				System.String userprop_path; tolua_Lua_ObjectTranslator.GetByType(L, 3, out userprop_path);
				System.String boundary_path; tolua_Lua_ObjectTranslator.GetByType(L, 4, out boundary_path);

				// The array is positional: LoadTileScene tells the paths apart only by index, so
				// reordering these elements or the reads above would hand each loader the wrong
				// file.
				String[] paths = new String[] { scene_path, prop_path, userprop_path, boundary_path} ; 
                Singleton<TiledManager>.Instance().LoadTileScene(paths);

				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int UpdateTileScene(IntPtr L)
        {
            // Reads nothing from the stack and returns no values. Lua drives the tile scene update
            // by calling this, and it does not rely on a Unity update loop in this class.
            Singleton<TiledManager>.Instance().Update();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsPositionOccupied(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // Arguments are world coordinates x and z as floats, then an integer size that is
                // cast to eTiledItemSize.
                System.Single x; tolua_Lua_ObjectTranslator.GetByType(L, 1, out x);
                System.Single z; tolua_Lua_ObjectTranslator.GetByType(L, 2, out z);
                System.Int32 size; tolua_Lua_ObjectTranslator.GetByType(L, 3, out size);
                int nXIndex;
                int nZIndex;
                // The world position is converted to tile indices first, so the occupancy test and
                // the returned coordinates both refer to the tile that contains the point and not
                // to the exact point.
                TiledManager.PostionToTileIndex(x,z,out nXIndex,out nZIndex);
              
                // The id passed here is 0. IsPositionOccupiedByUserProp forwards an id supplied by
                // the caller instead, and its test goes to a different manager method.
                System.Boolean bOccupied = Singleton<TiledManager>.Instance().IsAreaOccupied(nXIndex,nZIndex, (eTiledItemSize)size, 0ul);
                
                LuaDLL.lua_pushboolean(L, bOccupied);
                // The returned coordinates are snapped to the tile grid: the index is multiplied
                // back by the tile size. For example, an x index of 3 gives 3 * TILE_X_SIZE, which
                // is the start of that tile along x and not the x that was passed in.
                LuaDLL.lua_pushnumber(L, nXIndex*TiledData.TILE_X_SIZE);
                LuaDLL.lua_pushnumber(L, nZIndex*TiledData.TILE_Z_SIZE);
                
                // Lua receives three values in this order: the occupied flag, the snapped x and
                // the snapped z.
                return 3;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsAreaOccupied(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // Unlike IsPositionOccupied, this takes tile indices directly and skips the
                // world-to-tile conversion. It returns only the flag, because there is no position
                // to snap.
                System.Int32 nXIndex; tolua_Lua_ObjectTranslator.GetByType(L, 1, out nXIndex);
                System.Int32 nZIndex; tolua_Lua_ObjectTranslator.GetByType(L, 2, out nZIndex);
                System.Int32 size; tolua_Lua_ObjectTranslator.GetByType(L, 3, out size);
                
                System.Boolean bOccupied = Singleton<TiledManager>.Instance().IsAreaOccupied(nXIndex,nZIndex, (eTiledItemSize)size, 0ul);

                LuaDLL.lua_pushboolean(L, bOccupied);

                return 1;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsAreaOccupiedByUserProp(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // The id comes first here, ahead of the tile indices and size. The argument order
                // differs from IsAreaOccupied, so Lua callers cannot share one argument list
                // between the two bindings.
                System.UInt64 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                System.Int32 nXIndex; tolua_Lua_ObjectTranslator.GetByType(L, 2, out nXIndex);
                System.Int32 nZIndex; tolua_Lua_ObjectTranslator.GetByType(L, 3, out nZIndex);
                System.Int32 size; tolua_Lua_ObjectTranslator.GetByType(L, 4, out size);

                // The id read from argument 1 is forwarded along with the area. The plain
                // occupancy bindings pass 0 in this position instead.
                System.Boolean bOccupied = Singleton<TiledManager>.Instance().IsAreaOccupiedByUserProp(nXIndex, nZIndex, (eTiledItemSize)size, id);

                LuaDLL.lua_pushboolean(L, bOccupied);

                return 1;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }


        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsPositionOccupiedByUserProp(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // The argument layout is id first, then world x and z, then size. The method then
                // follows IsPositionOccupied but uses the user-prop occupancy test.
                System.UInt64 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                System.Single x; tolua_Lua_ObjectTranslator.GetByType(L, 2, out x);
                System.Single z; tolua_Lua_ObjectTranslator.GetByType(L, 3, out z);
                System.Int32 size; tolua_Lua_ObjectTranslator.GetByType(L, 4, out size);
                int nXIndex;
                int nZIndex;
                TiledManager.PostionToTileIndex(x, z, out nXIndex, out nZIndex);

                System.Boolean bOccupied = Singleton<TiledManager>.Instance().IsAreaOccupiedByUserProp( nXIndex, nZIndex, (eTiledItemSize)size, id);

                LuaDLL.lua_pushboolean(L, bOccupied);
                // The snapped tile-origin coordinates are returned just as in IsPositionOccupied,
                // after the occupied flag.
                LuaDLL.lua_pushnumber(L, nXIndex * TiledData.TILE_X_SIZE);
                LuaDLL.lua_pushnumber(L, nZIndex * TiledData.TILE_Z_SIZE);

                return 3;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetUserPropGameObject(IntPtr L)
        {
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
    		{
				System.UInt64 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);

                // The manager looks up the GameObject for the given id.
                GameObject go = Singleton<TiledManager>.Instance().GetUserPropObj(id);

				// When no object is found, nothing is pushed and 0 is returned, so the Lua caller
				// receives no value and sees nil instead of an error.
				if(null == go)
				{
					return 0;
				}

                tolua_Lua_ObjectTranslator.PushByType<GameObject>(L, go);

				return 1;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
        }


		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int GetUserPropPosition(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				System.UInt64 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);

                // Only the horizontal components are returned to Lua. The y of the position is
                // read here but never pushed.
                Vector3 pos = Singleton<TiledManager>.Instance().GetUserPropObjPosition(id);

                // The two results arrive in Lua as x followed by z.
                LuaDLL.lua_pushnumber(L, pos.x);
                LuaDLL.lua_pushnumber(L, pos.z);
				
				return 2;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int IsUserPropVisible(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // The id in argument 1 is passed on, and the manager's visibility flag is returned
                // as a single boolean.
                System.UInt64 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);

                System.Boolean bVisible = Singleton<TiledManager>.Instance().IsUserPropVisible(id);

                LuaDLL.lua_pushboolean(L, bVisible);

                return 1;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
		public static int RemoveUserProps(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
                // The prop is addressed only by its id, the same id that AddUserProps stores in
                // m_nID.
                System.UInt64 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                Singleton<TiledManager>.Instance().RemoveUserProps(id);

				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}


    [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RefreshTiledMap(IntPtr L)
        {
            // Reads no arguments and returns no values, and it is not wrapped in a try block, so
            // an exception from Refresh is not routed through throwError.
            Singleton<TiledManager>.Instance().Refresh();
            return 0;
        }

    [MonoPInvokeCallback(typeof(LuaFunction))]
		public static int AddUserProps(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// Fourteen positional arguments make up one user prop: id, type, x index, z index,
				// path, resource id, size, has-view flag, kingdom, firing, bind-name flag, level,
				// damage flag and csv id. Lua must pass them in exactly this order, because every
				// value is read by its index.
				System.UInt64 id	;tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
				System.Int32 type	;tolua_Lua_ObjectTranslator.GetByType(L, 2, out type);
				System.Int32 xindex	;tolua_Lua_ObjectTranslator.GetByType(L, 3, out xindex);
				System.Int32 zindex	;tolua_Lua_ObjectTranslator.GetByType(L, 4, out zindex);
				System.String path	;tolua_Lua_ObjectTranslator.GetByType(L, 5, out path);
				System.Int32 resid;tolua_Lua_ObjectTranslator.GetByType(L, 6, out resid);
                System.Int32 size	;tolua_Lua_ObjectTranslator.GetByType(L, 7, out size);
                System.Boolean hasview;tolua_Lua_ObjectTranslator.GetByType(L, 8, out hasview);
                System.Int32 kingdom;tolua_Lua_ObjectTranslator.GetByType(L, 9, out kingdom);
				System.Int32 firing;tolua_Lua_ObjectTranslator.GetByType(L, 10, out firing);
				System.Boolean bBindName;tolua_Lua_ObjectTranslator.GetByType(L, 11, out bBindName);
				System.Int32 level;tolua_Lua_ObjectTranslator.GetByType(L, 12, out level);
				System.Boolean isDamage;tolua_Lua_ObjectTranslator.GetByType(L, 13, out isDamage);
				System.Int32 csvId;tolua_Lua_ObjectTranslator.GetByType(L, 14, out csvId);
                // A new data object is filled from the arguments and handed to the manager. The
                // size integer is cast to eTiledItemSize without a range check.
                TiledUserPropData data = new TiledUserPropData();
                data.m_nID = id;
                data.m_nType = type;
                data.m_xIndex = xindex;
                data.m_zIndex = zindex;
                data.m_nResID = resid;
                data.m_eTiledItemSize = (eTiledItemSize)size;
                data.m_hasView = hasview;
                data.m_nKingdomIndex = kingdom;
				data.m_level = level;
				data.m_nFiring = firing;
				data.m_isBindName = bBindName;
				data.m_isDamage = isDamage;
				data.m_csvId = csvId;
                
                // The filled record is passed to the manager in a single call once every field is
                // set, so the manager never sees a half-built record from this binding.
                Singleton<TiledManager>.Instance().AddUserProps(data);
				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}
  
  		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int FindPath(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// The source and destination are vertex ids, matching the ids given to
				// AddPathVertex.
				System.Int32 srcVertex;tolua_Lua_ObjectTranslator.GetByType(L, 1, out srcVertex);
				System.Int32 dstVertex;tolua_Lua_ObjectTranslator.GetByType(L, 2, out dstVertex);
			
				// The search runs on the path manager singleton, so SetPathManager(true) and the
				// vertex and edge calls must come first for the graph to hold anything.
				var tilePath = Singleton<TilePathManager>.Instance().FindPath(srcVertex,dstVertex);
				
				// The resulting TilePath is pushed as userdata. Lua keeps it and passes it back to
				// GetPathVertList, GePathCurrentPosDir, CreatePathLine and DestroyPathLine.
				tolua_Lua_ObjectTranslator.PushByType<TilePath>(L, tilePath);
					
				return 1;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreatePath(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                var vertexs = new List<int>();
				// The argument count is the current stack top, so this binding takes any number of
				// vertex ids, including none, which yields an empty path.
				int n = LuaDLL.lua_gettop(L);
				// The loop reads from the top of the stack down, so the list holds the arguments
				// in reverse. For example, CreatePath(a, b, c) builds the list [c, b, a].
				for(int i = n;i>=1;i--)
				{
                	System.Int32 vertex;	tolua_Lua_ObjectTranslator.GetByType(L, i, out vertex);
					vertexs.Add(vertex);	
				}
			
				// The path is built directly from the given vertices, without running a search on
				// the path manager.
				TilePath path = new TilePath();
                // The collected vertex list is handed to the new path in its reversed order.
                path.SetPathVerts(vertexs);
				
				tolua_Lua_ObjectTranslator.PushByType<TilePath>(L, path);
					
				return 1;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddPathVertex(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                System.Int32 vertex;tolua_Lua_ObjectTranslator.GetByType(L, 1, out vertex);
                // The vertex object returned by the manager is pushed to Lua because AddPathEdge
                // takes the vertex objects themselves as its second and third arguments, not their
                // ids.
                var v = Singleton<TilePathManager>.Instance().AddVertex(vertex);
				
				tolua_Lua_ObjectTranslator.PushByType<Dijkstra.Vertex>(L, v);
					
				return 1;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetPathVertList(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // Argument 1 must be a TilePath created earlier by FindPath or CreatePath.
                TilePath path;tolua_Lua_ObjectTranslator.GetByType(L, 1, out path);
				var verts = path.GetPathVerts();
				
				// The vertices are pushed from last to first, which undoes the reversal in
				// CreatePath. For example, CreatePath(a, b, c) stores [c, b, a], and this loop
				// pushes a, then b, then c, so Lua gets back a, b, c in the order it passed them.
				for(int i = verts.Count-1;i >= 0;i--)
				{
					tolua_Lua_ObjectTranslator.PushByType<int>(L, verts[i]);
				}
					
				// One value is returned per vertex, so the result count equals the list length and
				// is zero for an empty path.
				return verts.Count;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		
		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int AddPathEdge(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
                // The edge id identifies the edge in later SetPathEdgeCost calls. The two
                // endpoints are the Vertex objects that AddPathVertex returned.
                System.Int32 edgeId;tolua_Lua_ObjectTranslator.GetByType(L, 1, out edgeId);
				Dijkstra.Vertex v1;tolua_Lua_ObjectTranslator.GetByType(L, 2, out v1);
				Dijkstra.Vertex v2;tolua_Lua_ObjectTranslator.GetByType(L, 3, out v2);
				
				// Every edge added through this binding gets -1 as its cost argument.
				// SetPathEdgeCost sets a cost afterwards by the same edge id.
				Singleton<TilePathManager>.Instance().AddEdge(edgeId,v1,v2,-1);
				
                   
				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int SetPathEdgeCost(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{		
				// The edge is looked up by the id given to AddPathEdge, and its cost is replaced
				// with the integer from argument 2.
				System.Int32 id;tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                System.Int32 cost;tolua_Lua_ObjectTranslator.GetByType(L, 2, out cost);
				
				Singleton<TilePathManager>.Instance().SetEdgeCost(id, cost);

				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int GePathCurrentPosDir(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{		
				// Argument 1 is a TilePath and argument 2 is a float that is passed on to
				// GetCurrentPosDir as its third parameter.
				TilePath path;tolua_Lua_ObjectTranslator.GetByType(L, 1, out path);
				System.Single x;tolua_Lua_ObjectTranslator.GetByType(L, 2, out x);
                // Both vectors start at zero so that a null path still yields defined output.
                Vector3 pos = new Vector3();
                Vector3 dir = new Vector3();
				
				// When the path is nil, GetCurrentPosDir is skipped and six zeros are returned, so
				// Lua always gets six numbers on success.
				if(path != null) 
				{
					path.GetCurrentPosDir(ref pos,ref dir,x);
				}

                // The results are the position x, y, z followed by the direction x, y, z.
                LuaDLL.lua_pushnumber(L, pos.x);
                LuaDLL.lua_pushnumber(L, pos.y);
                LuaDLL.lua_pushnumber(L, pos.z);
                LuaDLL.lua_pushnumber(L, dir.x);
                LuaDLL.lua_pushnumber(L, dir.y);
                LuaDLL.lua_pushnumber(L, dir.z);
                
				return 6;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int CreatePathLine(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// There is no null check here, unlike GePathCurrentPosDir. A nil path makes
				// CreateLine throw, and the exception is passed to throwError.
				TilePath path;tolua_Lua_ObjectTranslator.GetByType(L, 1, out path);
				
				path.CreateLine();
                
				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int DestroyPathLine(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// As in CreatePathLine, a nil path throws inside the try block and is reported
				// through throwError.
				TilePath path;tolua_Lua_ObjectTranslator.GetByType(L, 1, out path);
				
				path.DestroyLine();
                
				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		/// <summary>
		/// lua call
		/// </summary>
		/// <param name="L"></param>
		/// <returns></returns>
		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int CreateArmyLine(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// Arguments 1 to 6 are the start and end points of the line as separate floats, in
				// x, y, z order.
				float x1;tolua_Lua_ObjectTranslator.GetByType(L, 1, out x1);
				float y1;tolua_Lua_ObjectTranslator.GetByType(L, 2, out y1);
				float z1;tolua_Lua_ObjectTranslator.GetByType(L, 3, out z1);
                float x2; tolua_Lua_ObjectTranslator.GetByType(L, 4, out x2);
                float y2; tolua_Lua_ObjectTranslator.GetByType(L, 5, out y2);
                float z2; tolua_Lua_ObjectTranslator.GetByType(L, 6, out z2);

                // Arguments 7 to 10 are the line type, a float read from argument 8, the width and
                // a material path.
                int lineType; tolua_Lua_ObjectTranslator.GetByType(L, 7, out lineType);
                float time;tolua_Lua_ObjectTranslator.GetByType(L, 8, out time);
                float width; tolua_Lua_ObjectTranslator.GetByType(L, 9, out width);
                string bg; tolua_Lua_ObjectTranslator.GetByType(L, 10, out bg);

				Material mat = null;
				// A material is loaded only when a path string is given. With a null or empty
				// string, the line is built with a null material.
				if (!string.IsNullOrEmpty(bg))
				{
					mat = ResourceMgr.SyncLoadResource<Material>(bg, false, true);
				}

				// The built LineGeometry is pushed back to Lua as userdata. DestroyArmyLine needs
				// that same object to remove the line later.
				LineGeometry lg = new LineGeometry(new Vector3(x1,y1,z1),new Vector3(x2,y2,z2), lineType, width, 0.1f, mat, null);
				tolua_Lua_ObjectTranslator.PushByType(L, lg);
				
				return 1;	
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int DestroyArmyLine(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				LineGeometry lg;tolua_Lua_ObjectTranslator.GetByType(L, 1, out lg);

				// A nil handle is ignored, so calling this with nil or a missing argument does
				// nothing instead of raising an error.
				if(null != lg)
				{
					lg.DestroyLine();
				}

				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

		/// <summary>
		/// 添加一个用户道具资源id与资源路径对应关系
		/// </summary>
		/// <param name="L"></param>
		/// <returns></returns>
		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int AddUserPropResMap(IntPtr L)
		{
			ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
			try
			{
				// Argument 1 is an integer resource id and argument 2 is its path string. Both are
				// passed to the manager unchanged.
				System.Int32 resID;tolua_Lua_ObjectTranslator.GetByType(L, 1, out resID);
				System.String path;tolua_Lua_ObjectTranslator.GetByType(L, 2, out path);

				Singleton<TiledManager>.Instance().AddUserPropResMap(resID,path);

				
				return 0;
			}
			catch (Exception e)
			{
				tolua_Lua_ObjectTranslator.throwError(L, e);
				return 0;
			}
		}

        /// <summary>
        /// 添加一个图片显示板资源ID与资源路径对应关系
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddPicBoardResMap(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                System.Int32 resID; tolua_Lua_ObjectTranslator.GetByType(L, 1, out resID);
                System.String path; tolua_Lua_ObjectTranslator.GetByType(L, 2, out path);
                // Thirteen arguments in total: resource id, path, horizontal scale, a
                // background-or-mask string, then three vectors given as three floats each.
                System.Single scaleX; tolua_Lua_ObjectTranslator.GetByType(L, 3, out scaleX);
                System.String bgOrMask; tolua_Lua_ObjectTranslator.GetByType(L, 4, out bgOrMask);
                // The first vector on the stack, arguments 5 to 7, becomes marginPos.
                System.Single posX; tolua_Lua_ObjectTranslator.GetByType(L, 5, out posX);
                System.Single posY; tolua_Lua_ObjectTranslator.GetByType(L, 6, out posY);
                System.Single posZ; tolua_Lua_ObjectTranslator.GetByType(L, 7, out posZ);

                Vector3 marginPos = new Vector3(posX, posY, posZ);

                // The second vector, arguments 8 to 10, becomes tilePos.
                System.Single tilePosX; tolua_Lua_ObjectTranslator.GetByType(L, 8, out tilePosX);
                System.Single tilePosY; tolua_Lua_ObjectTranslator.GetByType(L, 9, out tilePosY);
                System.Single tilePosZ; tolua_Lua_ObjectTranslator.GetByType(L, 10, out tilePosZ);

                Vector3 tilePos = new Vector3(tilePosX, tilePosY, tilePosZ);

                // Arguments 11 to 13 become the offset.
                System.Single offsetX; tolua_Lua_ObjectTranslator.GetByType(L, 11, out offsetX);
                System.Single offsetY; tolua_Lua_ObjectTranslator.GetByType(L, 12, out offsetY);
                System.Single offsetZ; tolua_Lua_ObjectTranslator.GetByType(L, 13, out offsetZ);

                Vector3 offset = new Vector3(offsetX, offsetY, offsetZ);

                // The manager takes tilePos before marginPos, which is the reverse of their stack
                // order. Any change to either the reads or this call must keep that mapping.
                Singleton<TiledManager>.Instance().AddPicBoardResMap(resID, path, scaleX, bgOrMask, tilePos, marginPos, offset);

                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

		[MonoPInvokeCallback(typeof(LuaFunction))]
		public static int ClearUserPropResMap(IntPtr L)
		{
			// This takes no arguments, has no try block, and clears everything through the manager
			// in one call.
			Singleton<TiledManager>.Instance().ClearUserPropResource();

			return 0;
		}

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddGridView(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // The seven arguments are view id, integer width and height, mode, shininess and
                // two colours that arrive as Unity Color userdata.
                System.Int32 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                System.Int32 width; tolua_Lua_ObjectTranslator.GetByType(L, 2, out width);
                System.Int32 height; tolua_Lua_ObjectTranslator.GetByType(L, 3, out height);
                System.Int32 mode; tolua_Lua_ObjectTranslator.GetByType(L, 4, out mode);
                System.Single shininess; tolua_Lua_ObjectTranslator.GetByType(L, 5, out shininess);
                Color color0; tolua_Lua_ObjectTranslator.GetByType(L, 6, out color0);
                Color color1; tolua_Lua_ObjectTranslator.GetByType(L, 7, out color1);
                Singleton<TiledManager>.Instance().AddGridView(id, width, height, mode, shininess, color0, color1);
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemoveGridView(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // The grid view is addressed by the id given to AddGridView.
                System.Int32 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                Singleton<TiledManager>.Instance().RemoveGridView(id);
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridViewPos(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                System.Int32 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                System.Single x; tolua_Lua_ObjectTranslator.GetByType(L, 2, out x);
                System.Single y; tolua_Lua_ObjectTranslator.GetByType(L, 3, out y);
                System.Single z; tolua_Lua_ObjectTranslator.GetByType(L, 4, out z);
                // The three floats are combined into one Vector3 before being handed to the
                // manager.
                Singleton<TiledManager>.Instance().SetGridViewPos(id, new Vector3(x,y,z));
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetGridViewPos(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                System.Int32 id; tolua_Lua_ObjectTranslator.GetByType(L, 1, out id);
                // The position is split into three values for Lua, pushed as x, y, z.
                Vector3 pos = Singleton<TiledManager>.Instance().GetGridViewPos(id);
                // These components are pushed through the translator's PushByType, unlike the
                // lua_pushnumber calls the other bindings use for floats.
                tolua_Lua_ObjectTranslator.PushByType(L, pos.x);
                tolua_Lua_ObjectTranslator.PushByType(L, pos.y);
                tolua_Lua_ObjectTranslator.PushByType(L, pos.z);
                return 3;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }


        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreateBoundary(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // Argument 1 is the boundary index that AddBoundaryPoint and RemoveBoundary later
                // use. Width is a float, and the colour arrives as a Color32.
                System.Int32 idx; tolua_Lua_ObjectTranslator.GetByType(L, 1, out idx);
				System.Single width; tolua_Lua_ObjectTranslator.GetByType(L, 2, out width);
                Color32 color; tolua_Lua_ObjectTranslator.GetByType(L, 3, out color);
				
				Singleton<TiledManager>.Instance().CreateBoundaryLine(idx,width, color);
				
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBoundaryPoint(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
				// Points are appended to the boundary chosen by the index in argument 1, which is
				// expected to refer to a boundary made by CreateBoundary.
				System.Int32 idx; tolua_Lua_ObjectTranslator.GetByType(L, 1, out idx);
				System.Single x; tolua_Lua_ObjectTranslator.GetByType(L, 2, out x);
                System.Single y; tolua_Lua_ObjectTranslator.GetByType(L, 3, out y);
				System.Single z; tolua_Lua_ObjectTranslator.GetByType(L, 4, out z);
				
				Singleton<TiledManager>.Instance().AddBoundaryPoint(idx,new Vector3(x,y,z));
				
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemoveBoundary(IntPtr L)
        {
            ObjectTranslator tolua_Lua_ObjectTranslator = ObjectTranslator.FromState(L);
            try
            {
                // The index picks which boundary the manager removes.
                System.Int32 idx; tolua_Lua_ObjectTranslator.GetByType(L, 1, out idx);

				Singleton<TiledManager>.Instance().RemoveBoundaryLines(idx);
                return 0;
            }
            catch (Exception e)
            {
                tolua_Lua_ObjectTranslator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Registers each binding with the given Lua state through LuaStatic.addMember. A new
        /// binding must be added to this list to be registered through Reg.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            // The tile manager bindings come first, starting with the lifecycle calls that create
            // and release the singletons.
            LuaStatic.addMember(L, SetTileManager);
            LuaStatic.addMember(L, SetPathManager);
            LuaStatic.addMember(L, SetTiledCallback);
            LuaStatic.addMember(L, LoadTileScene);
            LuaStatic.addMember(L, UpdateTileScene);
            LuaStatic.addMember(L, IsPositionOccupied);
            LuaStatic.addMember(L, IsPositionOccupiedByUserProp);
            LuaStatic.addMember(L, IsAreaOccupied);
            LuaStatic.addMember(L, IsAreaOccupiedByUserProp);
            LuaStatic.addMember(L, IsUserPropVisible);
            LuaStatic.addMember(L, GetUserPropGameObject);
            LuaStatic.addMember(L, GetUserPropPosition);
            LuaStatic.addMember(L, RemoveUserProps);
            LuaStatic.addMember(L, AddUserProps);
            LuaStatic.addMember(L, RefreshTiledMap);
            LuaStatic.addMember(L, SetUserPropClickFunc);
            LuaStatic.addMember(L, ReleaseUserPropClickFunc);
            
			// The path graph bindings and the path and army line bindings follow.
			LuaStatic.addMember(L, CreatePath);
			LuaStatic.addMember(L, AddPathEdge);
			LuaStatic.addMember(L, AddPathVertex);
			LuaStatic.addMember(L, GetPathVertList);
			LuaStatic.addMember(L, SetPathEdgeCost);
			LuaStatic.addMember(L, FindPath);
			LuaStatic.addMember(L, GePathCurrentPosDir);
			LuaStatic.addMember(L, CreatePathLine);
			LuaStatic.addMember(L, DestroyPathLine);
			LuaStatic.addMember(L, CreateArmyLine);
			LuaStatic.addMember(L, DestroyArmyLine);
            
			// Resource map, grid view and boundary bindings come last.
			LuaStatic.addMember(L, AddUserPropResMap);
			LuaStatic.addMember(L, AddPicBoardResMap);
			LuaStatic.addMember(L, ClearUserPropResMap);
			LuaStatic.addMember(L, AddGridView);
			LuaStatic.addMember(L, RemoveGridView);
			LuaStatic.addMember(L, SetGridViewPos);
			LuaStatic.addMember(L, GetGridViewPos);
			LuaStatic.addMember(L, CreateBoundary);
			LuaStatic.addMember(L, AddBoundaryPoint);
			LuaStatic.addMember(L, RemoveBoundary);
        }
    }
}
