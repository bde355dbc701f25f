/*
 * Exposes line drawing to Lua: CreateLine reads two points on the XZ plane, one shared height, a
 * material path and a parent object, then builds a LineGeometry between them.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using LuaInterface;


namespace Script {
	static class GeometryExport2Lua {
		
		/// <summary>
		/// Forwards the exception to throwError and yields 0 results, so a catch block can return
		/// its value directly.
		/// </summary>
		private static int reportException(ObjectTranslator trans, IntPtr L, Exception e) {
			trans.throwError(L, e);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int CreateLine(IntPtr L) {		
			ObjectTranslator trans;
			float startX;
			float startZ;
			float endX;
			float endZ;
			float height;
 			string materialPath;
 			GameObject parent;
            trans = ObjectTranslator.FromState(L);
			try {
				trans.GetByType(L, 1, out startX);
				trans.GetByType(L, 2, out startZ);
				trans.GetByType(L, 3, out endX);
				trans.GetByType(L, 4, out endZ);
				trans.GetByType(L, 5, out height);
				trans.GetByType(L, 6, out materialPath);
				trans.GetByType(L, 7, out parent);

				Material mat = null;
				// A nil material path leaves mat null and skips the resource load.
				if (materialPath != null)
				{
					mat = ResourceMgr.SyncLoadResource<Material>(materialPath,false,true);
				}
						
				// Both ends share the height as y, so (1,2) to (3,4) at height 5 gives (1,5,2) to
				// (3,5,4); the new object is neither kept nor pushed, so Lua gets no handle to it.
				new LineGeometry(new Vector3(startX, height, startZ), new Vector3(endX, height, endZ), 1, 0.5f,0.5f, mat, parent);
				return 0;
			} catch (Exception e) {
				return reportException(trans, L, e);
			}
		}
		
		public static void Reg(IntPtr L) {
            LuaStatic.addMember(L, CreateLine);
		}
	}
}
