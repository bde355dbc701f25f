/*
 * Exposes game, engine, SDK and network services to Lua scripts as static callbacks that follow
 * the Lua C-function convention: each reads its arguments from the Lua stack by 1-based index
 * through the state's ObjectTranslator, calls into Unity or a game singleton, pushes any results,
 * and returns how many values it pushed. Reg hands the callbacks to LuaStatic.addMember for a
 * given state, and it has to run before scripts on that state can call them. Many callbacks wrap
 * their body in try/catch and pass failures to Lua through the translator's throwError, either
 * directly or through reportException. Others run unguarded. The class keeps no state of its own.
 * Everything it reads or changes lives in PlayerPrefs, files under the persistent data path, Unity
 * statics and singletons such as Game, SdkInterface, NetworkSystem and NetSystem.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LuaInterface;
using JalnovexFrameWork.Net;
using StorySystem;
using UnityEngine;

namespace Script
{
    /// <summary>
    /// Static and fieldless, so any number of Lua states can register these callbacks without setup
    /// here. Any per-call data comes only from the stack pointer L.
    /// </summary>
    static class GameLogicExport2Lua 
    {
        /// <summary>
        /// Shared error path for the guarded callbacks. It forwards the exception to the
        /// translator's throwError so it surfaces as an error on the Lua side. The returned 0 is
        /// the result count used if control comes back to the callback.
        /// </summary>
        static int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            // Zero results means a Lua caller that reads a return value gets nil.
            return 0;
        }

		/// <summary>
		/// The attribute marks the method as callable from native code as a LuaCSFunction. That is
		/// why every entry point here is static and takes only the raw state pointer L.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int CreateInstance(IntPtr L)
		{
			// The translator is looked up from the state, so callbacks registered on different
			// states use their own translators.
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				System.String typeName;
				// Argument 1 is the type name. Whatever GetByType leaves in the out variable is
				// used as is, so a missing argument flows into Type.GetType below.
				translator.GetByType<System.String>(L, 1, out typeName);
				// Type.GetType with a name that is not assembly-qualified only searches the
				// calling assembly and mscorlib. A null result makes the next line throw, and the
				// catch block reports that to Lua.
				System.Type type = System.Type.GetType(typeName);
				// FlattenHierarchy together with Static and Public also finds a public static
				// Instance declared on a base class. Two public static Instance overloads would
				// make GetMethod throw an ambiguity error, which is also reported to Lua.
				System.Reflection.MethodInfo method = type.GetMethod("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Static);
				if (method != null)
				{
					// Invoked with no target and no arguments, so Instance must be a static method
					// with no parameters. Its return value is pushed whatever its type.
					object ret = method.Invoke(null, null);
					translator.PushByType<object>(L, ret);
					return 1;
				}
				// A type without a matching Instance method yields no result (nil in Lua), not an
				// error.
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int SaveLocalFile(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				System.String fileName;
				// Argument 2 is the text to write, and argument 1 is a file name resolved against
				// Application.persistentDataPath.
				translator.GetByType<System.String>(L, 1, out fileName);
				System.String content;
				translator.GetByType<System.String>(L, 2, out content);
				// A null name, or null or empty content, returns before any file is opened. Saving
				// an empty string therefore leaves an existing file unchanged and does not
				// truncate it.
				if(fileName == null || content == null || content.Length <= 0)
					return 0;

				// The false append flag truncates and overwrites the file. The using block closes
				// the writer even if Write throws, and the exception then reaches the catch below.
				using(StreamWriter sw = new StreamWriter(Path.Combine(UnityEngine.Application.persistentDataPath, fileName), false))
				{
                    sw.Write(content);
				}
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LoadLocalFile(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				System.String fileName;
				translator.GetByType<System.String>(L, 1, out fileName);
				if(fileName == null)
					return 0;

                // Same path rule as SaveLocalFile, so a name saved there can be read back here
                // with the same string.
                string fullpath = Path.Combine(UnityEngine.Application.persistentDataPath, fileName);

                FileInfo finfo = new FileInfo(fullpath);
                // A missing file gives no result (nil), so Lua can tell "no file" apart from an
                // empty string read from an existing file.
                if(!finfo.Exists)
                    return 0;

				using(StreamReader sr = new StreamReader(fullpath))
                {
                    string content = sr.ReadToEnd();
                    // The whole file is read into one managed string and pushed as a single Lua
                    // string, so large files are held in memory twice while this runs.
                    LuaDLL.lua_pushstring(L, content);
                    return 1;
                }
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Enumeration(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
                System.String enumType;
                translator.GetByType<System.String>(L, 1, out enumType);
                // Type lookup here goes through UnityTools.GetType, unlike CreateInstance, which
                // uses System.Type.GetType. There is no null check, so an unknown name makes
                // Enum.GetNames throw, and that is reported to Lua.
                System.Type type = UnityTools.GetType(enumType);
				// GetNames and GetValues return entries in the same order, which is what lets
				// index i pair each name with its value in the loop below.
				string [] names = System.Enum.GetNames(type);
				System.Array values = System.Enum.GetValues(type);
				// LuaStatic.NewTable leaves the new table on the stack top under the enum's short
				// type name. It is wrapped as a LuaTable and then popped, so the stack ends
				// balanced.
				LuaStatic.NewTable(L, type.Name);
				LuaTable  table = (LuaTable)translator.getObject(L, -1);
				LuaDLL.lua_pop(L, 1);
				
				for(int i = 0; i < names.Length; i++)
				{
					string name = names[i];
					// Values are stored through the LuaTable indexer as boxed enum objects, not as
					// Lua integers. EnumerationAsInt is the variant that stores plain numbers.
					table[name] = values.GetValue(i);
				}
				// Nothing is returned to the caller. Lua reaches the filled table through the name
				// NewTable gave it.
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int EnumerationAsInt(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			try
			{
				System.String enumType;
				translator.GetByType<System.String>(L, 1, out enumType);
				System.Type type = UnityTools.GetType(enumType);

				// Unlike Enumeration, an unknown enum name only logs an error and returns no
				// result. No Lua error is raised.
				if( type == null )
				{
					UnityEngine.Debug.LogError("Fail to find enum:" + enumType );
					return 0;
				}

				string[] names = System.Enum.GetNames(type);
				System.Array values = System.Enum.GetValues(type);
				// The new table stays at the stack top for the whole loop. Each iteration pushes a
				// key and a value and then consumes both, so the table is always at index -3 when
				// rawset runs.
				LuaDLL.lua_newtable(L);

				for(int i = 0; i < names.Length; i++)
				{
					string name = names[i];
					LuaDLL.lua_pushstring(L, name);

					// ToInt32 converts the underlying value. An enum based on a wider type whose
					// value does not fit in an int makes the conversion throw, and the catch
					// reports it to Lua.
					System.IConvertible value = (System.IConvertible)values.GetValue( i );
					LuaDLL.lua_pushinteger(L, value.ToInt32(null));
					// rawset pops the key and value and skips metamethods. For an enum with
					// members A = 0 and B = 5, the table ends as { A = 0, B = 5 }.
					LuaDLL.lua_rawset(L, -3);
				}

				// Only the text after the last dot of type.Name is kept as the global's name. A
				// name without dots is used unchanged.
				string[] levels = type.Name.Split(new char[]{'.'});
				string enumName = levels[levels.Length-1];
				// setglobal pops the table, so the callback returns 0 while the enum table is
				// published as a global.
				LuaDLL.lua_setglobal(L, enumName);

				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int GetAppPath(IntPtr L)
		{
			// Pushes Application.dataPath (the game's data folder), not the persistent data path
			// used by the file callbacks.
			LuaDLL.lua_pushstring(L, UnityEngine.Application.dataPath);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LoadPrefab(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				System.String str;
				translator.GetByType<System.String>(L, 1, out str);
				bool needDynLoad;
				// The dynamic-load flag is optional. With only one argument it defaults to false.
				if (LuaDLL.lua_gettop(L) >= 2)
				{
					translator.GetByType<bool>(L, 2, out needDynLoad);
				} else
				{
					needDynLoad = false;
				}

				// The loaded object is pushed only when ResourceMgr returns non-null. A failed
				// load yields no result (nil).
				GameObject instance = ResourceMgr.SyncLoadResource(str, true, needDynLoad);
				if( instance != null )
				{
					translator.PushByType<GameObject>(L, instance);
					return 1;
				}

				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LoadFunctionalNPC(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				System.String npcResource;
				translator.GetByType<System.String>(L, 1, out npcResource);
				float posX;
				// The thirteen arguments are read strictly by position (path, x, y, z, yaw, scale,
				// id, show distance, parent, quality, shadow flag, collider flag, box size). Lua
				// must pass them in this order.
				translator.GetByType<System.Single>(L, 2, out posX);
				float posY;
				translator.GetByType<System.Single>(L, 3, out posY);
				float posZ;
				translator.GetByType<System.Single>(L, 4, out posZ);
				float yRot;
				translator.GetByType<System.Single>(L, 5, out yRot);
				float fScale;
				translator.GetByType<System.Single>(L, 6, out fScale);
				int id;
				translator.GetByType<int>(L, 7, out id);
				float fShowDist;
				translator.GetByType<System.Single>(L, 8, out fShowDist);
				GameObject parentObj;
				translator.GetByType<GameObject>(L, 9, out parentObj);
				int qualityLevel;
				translator.GetByType<int>(L, 10, out qualityLevel);
				int fakeShadow;
				translator.GetByType<int>(L, 11, out fakeShadow);
				int hasCollider;
				translator.GetByType<int>(L, 12, out hasCollider);
				string boxColliderSize;
				translator.GetByType<System.String>(L, 13, out boxColliderSize);

				// The object is named after the numeric id, so two NPCs with the same id share a
				// name under the parent.
				GameObject obj = new GameObject(id.ToString());
				// The parent is attached before the world position and rotation are set. A null
				// parent throws here, which is reported to Lua, and by then the new GameObject has
				// already been created.
				obj.transform.parent = parentObj.transform;
				obj.transform.position = new Vector3(posX, posY, posZ);
				// Only yaw is applied. Pitch and roll are always zero.
				obj.transform.rotation = Quaternion.Euler(0f, yRot, 0f);
				// The DynamicNPC component gets its settings assigned after AddComponent. Anything
				// the component does in Awake runs before these fields are filled.
				DynamicNPC npc = obj.AddComponent<DynamicNPC>();
				npc.npcResource = npcResource;
				npc.id = id;
				npc.showDistance = fShowDist;
				npc.yRot = yRot;
				npc.position = new Vector3(posX, posY, posZ);
				npc.fScale = fScale;
				npc.qualityLevel = qualityLevel;
				// The integer flags treat any nonzero value as true. For example, 2 and -1 both
				// enable the fake shadow.
				npc.hasFakeShadow = fakeShadow == 0 ? false : true;
				npc.hasCollider = hasCollider == 0 ? false : true;
				npc.strBoxColliderSize = boxColliderSize;
				// The new holder GameObject is returned, not the component. Later calls such as
				// AddFunctionBoardToNPC take this object back and look the component up.
				translator.PushByType<GameObject>(L, obj);
				return 1;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LoadNonFunctionalNPC(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				System.String npcResource;
				translator.GetByType<System.String>(L, 1, out npcResource);
				float posX;
				translator.GetByType<System.Single>(L, 2, out posX);
				float posY;
				translator.GetByType<System.Single>(L, 3, out posY);
				float posZ;
				translator.GetByType<System.Single>(L, 4, out posZ);
				float yRot;
				translator.GetByType<System.Single>(L, 5, out yRot);
				float fScale;
				translator.GetByType<System.Single>(L, 6, out fScale);
				int id;
				translator.GetByType<int>(L, 7, out id);
				float fShowDist;
				translator.GetByType<System.Single>(L, 8, out fShowDist);
				GameObject parentObj;
				translator.GetByType<GameObject>(L, 9, out parentObj);
				string npcPatrolPathResource;
				// Arguments 10 to 14 carry the patrol path resource, speed, offset, interval and
				// animation. Quality and the two flags come after them at 15 to 17, so their
				// indices differ from those in LoadFunctionalNPC.
				translator.GetByType<System.String>(L, 10, out npcPatrolPathResource);
				float fPatrolSpeed;
				translator.GetByType<System.Single>(L, 11, out fPatrolSpeed);
				float patrolOffset;
				translator.GetByType<System.Single>(L, 12, out patrolOffset);
				float fPatrolInterval;
				translator.GetByType<System.Single>(L, 13, out fPatrolInterval);
				string patrolAnimation;
				translator.GetByType<System.String>(L, 14, out patrolAnimation);
				int qualityLevel;
				translator.GetByType<int>(L, 15, out qualityLevel);
				int fakeShadow;
				translator.GetByType<int>(L, 16, out fakeShadow);
				int hasCollider;
				translator.GetByType<int>(L, 17, out hasCollider);

				GameObject obj = new GameObject(id.ToString());
				obj.transform.parent = parentObj.transform;
				obj.transform.position = new Vector3(posX, posY, posZ);
				obj.transform.rotation = Quaternion.Euler(0f, yRot, 0f);
				// Builds the same transform as LoadFunctionalNPC but attaches DynamicPatrolNPC. No
				// box collider size is read or set for patrol NPCs.
				DynamicPatrolNPC npc = obj.AddComponent<DynamicPatrolNPC>();
				npc.npcResource = npcResource;
				npc.id = id;
				npc.showDistance = fShowDist;
				npc.yRot = yRot;
				npc.position = new Vector3(posX, posY, posZ);
				npc.fScale = fScale;
				npc.npcPatrolPathResource = npcPatrolPathResource;
				npc.patrolSpeed = fPatrolSpeed;
				npc.patrolOffset = patrolOffset;
				npc.patrolInterval = fPatrolInterval;
				npc.patrolAnimation = patrolAnimation;
				npc.qualityLevel = qualityLevel;
				npc.hasFakeShadow = fakeShadow == 0 ? false : true;
				// Nonzero-means-true, as in LoadFunctionalNPC.
				npc.hasCollider = hasCollider == 0 ? false : true;

				translator.PushByType<GameObject>(L, obj);
				return 1;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int AddFunctionBoardToNPC(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				GameObject obj;
				translator.GetByType<GameObject>(L, 1, out obj);
				string npcFunction;
				translator.GetByType<System.String>(L, 2, out npcFunction);

				// The call is ignored when the object has no DynamicNPC component, for example an
				// object built by LoadNonFunctionalNPC that only carries DynamicPatrolNPC. A null
				// object throws and is reported.
				DynamicNPC npc = obj.GetComponent<DynamicNPC>();
				if(npc != null)
				{
					npc.AddFunctionBoard(npcFunction);
				}
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int AddMoveControl(System.IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			try
			{
				UnityEngine.GameObject obj;
				translator.GetByType<UnityEngine.GameObject>(L, 1, out obj);
				float rotX;
				// Lua passes the rotation (arguments 2 to 4) before the position (arguments 5 to
				// 7), but SetData takes the position vector first. The swap below is needed to
				// keep them matched.
				translator.GetByType<System.Single>(L, 2, out rotX);
				float rotY;
				translator.GetByType<System.Single>(L, 3, out rotY);
				float rotZ;
				translator.GetByType<System.Single>(L, 4, out rotZ);
				float posX;
				translator.GetByType<System.Single>(L, 5, out posX);
				float posY;
				translator.GetByType<System.Single>(L, 6, out posY);
				float posZ;
				translator.GetByType<System.Single>(L, 7, out posZ);
				float speed;
				translator.GetByType<System.Single>(L, 8, out speed);
				float timer;
				translator.GetByType<System.Single>(L, 9, out timer);
				float nearDist;
				translator.GetByType<System.Single>(L, 10, out nearDist);
				string moveAnim;
				translator.GetByType<System.String>(L, 11, out moveAnim);
				int qualityLevel;
				translator.GetByType<int>(L, 12, out qualityLevel);
				bool forceYRot;
				translator.GetByType<bool>(L, 13, out forceYRot);

				// An existing CP_MoveControl is reused, so calling this again re-targets the same
				// controller and does not stack a second one.
				CP_MoveControl mc = obj.GetComponent<CP_MoveControl>();
				if(null == mc)
				{
					mc = obj.AddComponent<CP_MoveControl>();
				}

				if(null != mc)
				{
					// Example: Lua arguments (obj, 0, 90, 0, 10, 0, 5, ...) become a position of
					// (10, 0, 5) and a rotation of (0, 90, 0).
					mc.SetData(new UnityEngine.Vector3(posX, posY, posZ), 
						new UnityEngine.Vector3(rotX, rotY, rotZ), 
						speed, timer, nearDist, moveAnim, qualityLevel, forceYRot);
				}

				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SetMoveControlState(System.IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			try
			{
				UnityEngine.GameObject obj;
				translator.GetByType<UnityEngine.GameObject>(L, 1, out obj);
				bool stop;
				translator.GetByType<System.Boolean>(L, 2, out stop);

				// Stopping or resuming only affects objects that already went through
				// AddMoveControl. Otherwise nothing happens.
				CP_MoveControl mc = obj.GetComponent<CP_MoveControl>();
				if(null != mc)
				{
					mc.SetStop(stop);
				}
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int RemoveFunctionBoardFromNPC(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				GameObject npc;
				translator.GetByType<GameObject>(L, 1, out npc);
				// Like AddFunctionBoardToNPC, this is a no-op when the object has no DynamicNPC.
				DynamicNPC npcComp = npc.GetComponent<DynamicNPC>();
				if(npcComp != null)
				{
					npcComp.RemoveFunctionBoard();
				}
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Send(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				int nId;
				translator.GetByType<int>(L, 1, out nId);
                // The checking code is optional and stays null when only the id is passed.
                byte[] connectedCheckingCode = null;
				if (LuaDLL.lua_gettop(L) >= 2)
				{
                    translator.GetByType<byte[]>(L, 2, out connectedCheckingCode);
				}
				// Only positive ids are sent. An id of 0 or a negative id returns silently with
				// nothing sent and no error.
				if (nId > 0)
                    Singleton<NetworkSystem>.Instance().SendData(nId, connectedCheckingCode);
				return 0;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GC(IntPtr L)
        {
            // Unguarded, like UnloadUnusedAssets, QuitGame and UpdateGame. An exception thrown
            // here is not routed through reportException.
            Singleton<ScriptMgr>.Instance().GC();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UnloadUnusedAssets(IntPtr L)
        {
            Game.Instance().UnloadUnusedResources();
            return 0;
        }

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int QuitGame(System.IntPtr L)
		{
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			int iQuitGameType;
			translator.GetByType<int>(L, 1, out iQuitGameType);

            // The integer is passed through unchanged as the quit type. Its meaning is decided by
            // Game.RequestQuitGame.
            Game.Instance().RequestQuitGame(iQuitGameType);
            return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int UpdateGame(System.IntPtr L)
		{
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            int iUpdateGameType;
            translator.GetByType<int>(L, 1, out iUpdateGameType);

            Game.Instance().RequestUpdateGame(iUpdateGameType);

			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GetChannelType(System.IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			// The channel type enum is converted to int before pushing, so Lua gets a plain
			// number.
			translator.PushByType<int>(L, (int)Singleton<SdkInterface>.Instance().Data.ChannelType );
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GetZoneId(System.IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			translator.PushByType<int>(L, Singleton<SdkInterface>.Instance().Data.ZoneId );
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int OrderGoods(System.IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            try
            {
                string productId;
                translator.GetByType<string>(L, 1, out productId);
                double price;
                translator.GetByType<double>(L, 2, out price);
                string currency;
                translator.GetByType<string>(L, 3, out currency);
                int gold;
                translator.GetByType<int>(L, 4, out gold);
                string goldexchange;
                translator.GetByType<string>(L, 5, out goldexchange);
                string cburl;
                translator.GetByType<string>(L, 6, out cburl);

				
				// The seventh argument is optional and defaults to 0, which selects the plain
				// OrderGoods path.
				int usingNewSdk = 0;
				if (LuaDLL.lua_gettop(L) >= 7)
				{
					translator.GetByType<int>(L, 7, out usingNewSdk);
				}

				// Any positive flag routes the same six values through CallSdkMethod with HRGPay
				// instead of SdkInterface.OrderGoods.
				if (usingNewSdk > 0)
				{
                    Singleton<SdkInterface>.Instance().CallSdkMethod(SdkExtensionMethod.HRGPay, productId, price, currency, gold, goldexchange, cburl);
				}
				else 
                    Singleton<SdkInterface>.Instance().OrderGoods(productId, price, currency, gold, goldexchange, cburl);

				return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
		}

		
		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SubmitPlayerInfo(System.IntPtr L)
		{
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            try
            {
                string SubType;
                translator.GetByType<string>(L, 1, out SubType);
                string cRoleLevel;
                translator.GetByType<string>(L, 2, out cRoleLevel);
                string cExpan;
                translator.GetByType<string>(L, 3, out cExpan);
                string cVip;
                translator.GetByType<string>(L, 4, out cVip);
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }

			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GamePayStatistics(System.IntPtr L)
		{
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SubmitPlayerInfoForSDK(System.IntPtr L)
		{
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string info0;
                translator.GetByType<string>(L, 1, out info0);
                string info1;
                translator.GetByType<string>(L, 2, out info1);
                string info2;
                translator.GetByType<string>(L, 3, out info2);
                string info3;
                translator.GetByType<string>(L, 4, out info3);
                string info4;
                translator.GetByType<string>(L, 5, out info4);
                string info5;
                translator.GetByType<string>(L, 6, out info5);
                string info6;
                translator.GetByType<string>(L, 7, out info6);
                string info7;
                translator.GetByType<string>(L, 8, out info7);
                string info8;
                translator.GetByType<string>(L, 9, out info8);
                string info9;
                translator.GetByType<string>(L, 10, out info9);
                int gold;
                translator.GetByType<int>(L, 11, out gold);
                int level;
                translator.GetByType<int>(L, 12, out level);
                int combatPower;
                translator.GetByType<int>(L, 13, out combatPower);
                int serverId;
                translator.GetByType<int>(L, 14, out serverId);
                // Fourteen positional arguments are forwarded: ten strings (1 to 10) followed by
                // gold, level, combat power and server id as ints (11 to 14).
                Singleton<SdkInterface>.Instance().SubmitPlayerInfo(info0, info1, info2, info3, info4, info5, info6, info7, info8, info9, gold, level, combatPower, serverId);
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
			return 0;
		}

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PrintError(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String msg;
                translator.GetByType<System.String>(L, 1, out msg);
                // A missing or non-string message still logs an error, as "Lua: Error". The prefix
                // marks the message as coming from script code.
                if (msg != null)
                {
                    UnityEngine.Debug.LogError("Lua:" + msg);
                }
                else
                {
                    UnityEngine.Debug.LogError("Lua: Error");
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int LoadScene(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            // Returns before any argument is read when the Game singleton is absent, so scripts
            // can call this early without an error.
            if (Game.Instance() == null)
            {
                return 0;
            }
            int iSceneLevel;
            translator.GetByType<int>(L, 1, out iSceneLevel);
            // The argument count decides the branch. With exactly one argument the scene loads
            // with the flag false, and with more the second is read as the flag. With zero
            // arguments neither branch runs.
            int iNumParas = LuaDLL.lua_gettop(L);
            if (iNumParas == 1)
            {
                // The raw integer is cast to ELevel without range checking, so Lua must pass a
                // valid level number.
                Game.Instance().LoadScene((ELevel)iSceneLevel, false);
            }
            else if (iNumParas > 1)
            {
                bool dontDestroyThis=false;
                translator.GetByType<bool>(L, 2, out dontDestroyThis);
                Game.Instance().LoadScene((ELevel)iSceneLevel, dontDestroyThis);
            }
            return 0;
        }
        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int IsSceneCharCreate(System.IntPtr L)
        {
            // Returns true or nothing. A false check yields nil in Lua, which is also falsy there.
            // The same holds for IsSceneCapital, IsCurrentScene and IsLoadingScene.
            if (Game.Instance().GetCurScene() == ELevel.LVL_CharCreate)
            {
                LuaDLL.lua_pushboolean(L, true);
                return 1;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int IsSceneCapital(System.IntPtr L)
        {
            if (Game.Instance().GetCurScene() == ELevel.LVL_Capital)
            {
                LuaDLL.lua_pushboolean(L, true);
                return 1;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int IsCurrentScene(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            int scene;
            translator.GetByType<int>(L, 1, out scene);
            // The comparison is on the integer value of the current ELevel, so Lua passes the same
            // numbers GetCurScene returns.
            if ((int)Game.Instance().GetCurScene() == scene)
            {
                LuaDLL.lua_pushboolean(L, true);
                return 1;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int GetCurScene(System.IntPtr L)
        {
            int iScene = (int)Game.Instance().GetCurScene();
            LuaDLL.lua_pushinteger(L, iScene);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int IsLoadingScene(System.IntPtr L)
        {
            if (Game.Instance().IsLoadingScene() == true)
            {
                LuaDLL.lua_pushboolean(L, true);
                return 1;
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int GetStringLen(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String str;
                translator.GetByType<System.String>(L, 1, out str);
                // Length counts UTF-16 code units, not Lua bytes. "ab" gives 2, a single CJK
                // character gives 1 (while Lua's # gives its byte count), and a character outside
                // the Basic Multilingual Plane gives 2.
                translator.PushByType<int>(L, str.Length);
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetServerInfo(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            // Returns two values. The first is the configured game server id and the second is its
            // name, looked up through SYSServerSystem.
            int iServerId = Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID);
            translator.PushByType<int>(L, iServerId);

            string serverName = SYSServerSystem.Instance().GetServerNameByID( iServerId );
            translator.PushByType<string>(L, serverName);
            return 2;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetServerNameByID(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                int id;
                // Index -1 reads the topmost stack value, which is the last argument. Extra
                // arguments before it are ignored.
                translator.GetByType<int>(L, -1, out id);
                string name = SYSServerSystem.Instance().GetServerNameByID(id);
                // An unknown id pushes an explicit nil, so the function always returns one value.
                if (name == null)
                {
                    LuaDLL.lua_pushnil(L);
                }
                else
                {
                    translator.PushByType<System.String>(L, name);
                }
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetAnnouncementContent(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            translator.PushByType<System.String>(L, SYSServerSystem.Instance().AnnouncementContent);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetLoadingPercent(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            translator.PushByType<float>(L, Game.Instance().GetLoadingPercent());
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int ClearLoadingObject(System.IntPtr L)
        {
            Game.Instance().ClearLoadingObject();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int ActivateSceneInitObject(System.IntPtr L)
        {
            Game.Instance().ActivateSceneInitObject();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetLocalInfoInt(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                // A key that is not set reads as 0.
                int val = UnityEngine.PlayerPrefs.GetInt(name, 0);
                translator.PushByType<int>(L, val);
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int HasLocalInfo(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                // Lets Lua tell a stored 0 apart from a key that is not set, which GetLocalInfoInt
                // alone cannot do.
                bool bHas = UnityEngine.PlayerPrefs.HasKey(name);
                translator.PushByType<bool>(L, bHas);
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int SetLocalInfoInt(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                int val;
                translator.GetByType<int>(L, 2, out val);
                UnityEngine.PlayerPrefs.SetInt(name, val);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetLocalInfoBool(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                // The default here is 1, so a bool that was never set reads as true. Any stored
                // nonzero int also reads as true.
                int val = UnityEngine.PlayerPrefs.GetInt(name, 1);
                bool bVal = val != 0;
                translator.PushByType<bool>(L, bVal);
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int SetLocalInfoBool(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                bool bVal;
                translator.GetByType<bool>(L, 2, out bVal);
                // Bools are stored as the int values 1 and 0 under the same PlayerPrefs key space,
                // so GetLocalInfoInt on the same key returns 1 or 0.
                UnityEngine.PlayerPrefs.SetInt(name, bVal ? 1 : 0);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int SetLocalInfoString(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                System.String val;
                translator.GetByType<System.String>(L, 2, out val);
                UnityEngine.PlayerPrefs.SetString(name, val);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetLocalInfoString(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                // A missing key reads as an empty string, never nil.
                System.String val = UnityEngine.PlayerPrefs.GetString(name, System.String.Empty);
                translator.PushByType<System.String>(L, val);
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int DeleteLocalInfo(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                System.String name;
                translator.GetByType<System.String>(L, 1, out name);
                // Removes the key whatever type was stored under it. Afterwards each getter falls
                // back to its own default (0, true or empty).
                UnityEngine.PlayerPrefs.DeleteKey(name);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetClientDeviceInfo(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            string deviceUniqueIdentifier = ClientLogUploader.LocalId;
            // Three values count as "no id": null or empty, "-1" and "0". In each of those cases
            // Unity's device identifier is used instead and a warning is logged.
            if (string.IsNullOrEmpty(deviceUniqueIdentifier) || deviceUniqueIdentifier == "-1" || deviceUniqueIdentifier == "0")
            {
                deviceUniqueIdentifier = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                UnityEngine.Debug.LogWarning("get null local id, use unity device unique identifier instead.");
            }
            // One table is built and returned. Each push of a key and value is followed by rawset
            // at -3, where the table sits at that point.
            LuaDLL.lua_newtable(L);
            LuaDLL.lua_pushstring(L, "deviceUniqueIdentifier");
            LuaDLL.lua_pushstring(L, deviceUniqueIdentifier);
            LuaDLL.lua_rawset(L, -3);

			LuaDLL.lua_pushstring(L, "iChannelType");
			// The channel type goes in as a number, while QualityLevel further down is pushed as a
			// string of its integer. Lua code comparing them must treat them differently.
			LuaDLL.lua_pushnumber(L, (int)(Singleton<SdkInterface>.Instance().Data.ChannelType));
			LuaDLL.lua_rawset(L, -3);
			
            LuaDLL.lua_pushstring(L, "deviceModel");
            LuaDLL.lua_pushstring(L, UnityEngine.SystemInfo.deviceModel);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "deviceName");
            LuaDLL.lua_pushstring(L, UnityEngine.SystemInfo.deviceName);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "operatingSystem");
            LuaDLL.lua_pushstring(L, UnityEngine.SystemInfo.operatingSystem);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "processorCount");
            LuaDLL.lua_pushnumber(L, UnityEngine.SystemInfo.processorCount);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "processorType");
            LuaDLL.lua_pushstring(L, UnityEngine.SystemInfo.processorType);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "supportedRenderTargetCount");
            LuaDLL.lua_pushnumber(L, UnityEngine.SystemInfo.supportedRenderTargetCount);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "systemMemorySize");
            LuaDLL.lua_pushnumber(L, UnityEngine.SystemInfo.systemMemorySize);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "network");
            LuaDLL.lua_pushstring(L, UnityEngine.Application.internetReachability.ToString());
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "QualityLevel");
            LuaDLL.lua_pushstring(L, Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Effect_Quality).ToString());
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "sdkuid");
            // Empty SDK fields are replaced with fixed placeholders ("unknown" for uid and name,
            // the loopback address for the IPv4 field), so these keys are always present.
            LuaDLL.lua_pushstring(L, string.IsNullOrEmpty(Singleton<SdkInterface>.Instance().Data.SdkUId) ? "unknown" : Singleton<SdkInterface>.Instance().Data.SdkUId);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "sdkuname");
            LuaDLL.lua_pushstring(L, string.IsNullOrEmpty(Singleton<SdkInterface>.Instance().Data.SdkUname) ? "unknown" : Singleton<SdkInterface>.Instance().Data.SdkUname);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pushstring(L, "sdkipv4");
            LuaDLL.lua_pushstring(L, string.IsNullOrEmpty(Singleton<SdkInterface>.Instance().Data.SdkIpv4) ? "127.0.0.1" : Singleton<SdkInterface>.Instance().Data.SdkIpv4);
            LuaDLL.lua_rawset(L, -3);
            // The SDK returns extra device data as a JSON string. It is decoded after the fixed
            // keys are written.
            string strDevicesInfo = Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetDeviceInfo);
            // A result that is not a JSON object makes the cast yield null. The error branch then
            // only logs, and the table is still returned with the fixed keys.
            Hashtable deviceInfoTable = MiniJSON.jsonDecode(strDevicesInfo) as Hashtable;
            if (null != deviceInfoTable)
            {
                // Entries are written with rawset after the fixed keys, so a JSON key such as
                // "deviceModel" overwrites the value set earlier. Every value is stored as its
                // string form.
                foreach (DictionaryEntry infoPair in deviceInfoTable)
                {
                    LuaDLL.lua_pushstring(L, infoPair.Key.ToString());
                    LuaDLL.lua_pushstring(L, infoPair.Value.ToString());
                    LuaDLL.lua_rawset(L, -3);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("CallSdkMethodReturnString(SdkExtensionMethod.GetDeviceInfo) fail!!!|strDevicesInfo:" + strDevicesInfo);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int ResetUserMac(System.IntPtr L)
        {
            // Clears the stored account id by writing an empty string, not by deleting the config
            // entry.
            Singleton<ConfigSystem>.Instance().SetString(ConfigSystem.ConfigType.Account_MacID, string.Empty);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetInputPosition(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            // Pushes Input.mousePosition as a Vector3 in screen pixels, with z equal to 0.
            translator.PushByType<UnityEngine.Vector3>(L, UnityEngine.Input.mousePosition);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetMainCamera(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            // No main camera (none tagged MainCamera is active) gives no result (nil).
            if (UnityEngine.Camera.main != null)
            {
                translator.PushByType<UnityEngine.Camera>(L, UnityEngine.Camera.main);
                return 1;
            }
            return 0;
        }

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int UploadLog(System.IntPtr L)
		{
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                int logType;
                translator.GetByType<int>(L, 1, out logType);

                // Only the log type comes from Lua. The second argument to Upload is always 0.
                Game.Instance().LogUploader.Upload(logType, 0);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int AddUploadLog(System.IntPtr L)
		{
            ObjectTranslator translator = ObjectTranslator.FromState( L);
            try
            {
                int logType;
                translator.GetByType<int>(L, 1, out logType);

                string content;
                translator.GetByType<string>(L, 2, out content);
                // Appends content under a log type. UploadLog with the same type is the separate
                // call that sends it.
                Game.Instance().LogUploader.AddContent(logType, content);
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int SendSceneFadeInMsg(System.IntPtr L)
		{
			MessageHelper.Broadcast(MessageName.MN_CITY_FADE_IN);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int IsUnityEditor(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			translator.PushByType<bool>(L, UnityEngine.Application.isEditor);
			return 1;
		}

		[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static System.Int32 GetLoginType(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
                // Reads the login type field directly from the SYSLogin instance and pushes it as
                // a Lua number.
                LuaDLL.lua_pushnumber(L, SYSLogin.Instance().m_nLoginType);
				return 1;
			}
			catch (System.Exception e)
			{
				translator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int LoadIniConfig(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string iniPath;
			translator.GetByType<string>(L, 1, out iniPath);
			// Loads the file into the shared UT_IniConfigSystem. The three GetIniConfig callbacks
			// below read from that same singleton, so this must run first for their values to come
			// from the file.
			Singleton<UT_IniConfigSystem>.Instance().Load(iniPath);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int GetIniConfigInt(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string section;
			translator.GetByType<string>(L, 1, out section);
			string key;
			translator.GetByType<string>(L, 2, out key);
			int defaultValue;
			translator.GetByType<int>(L, 3, out defaultValue);
			// The int and float getters take a caller default as argument 3 and return the value
			// from the config system, which may be that default.
			int result = Singleton<UT_IniConfigSystem>.Instance().GetIntValue(section, key, defaultValue);
			translator.PushByType<int>(L, result);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int GetIniConfigStr(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string section;
			translator.GetByType<string>(L, 1, out section);
			string key;
			translator.GetByType<string>(L, 2, out key);
			string result = string.Empty;
			// No default argument is read for strings. Whatever Get writes to the out variable is
			// pushed, null included.
			Singleton<UT_IniConfigSystem>.Instance().Get(section, key, out result);
			translator.PushByType<string>(L, result);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int GetIniConfigFloat(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string section;
			translator.GetByType<string>(L, 1, out section);
			string key;
			translator.GetByType<string>(L, 2, out key);
			float defaultValue;
			translator.GetByType<float>(L, 3, out defaultValue);
			float result = Singleton<UT_IniConfigSystem>.Instance().GetFloatValue(section, key, defaultValue);
			translator.PushByType<float>(L, result);
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int IsNameValid(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string name;
			translator.GetByType<string>(L, 1, out name);
			if (null != name)
			{
                // The name must be one or more characters, each a CJK ideograph in U+4E00–U+9FA5,
                // an underscore, an ASCII letter or a digit. "abc_1" passes, while "a b" and the
                // empty string fail.
                Regex regex = new Regex("^[\\u4e00-\\u9fa5_a-zA-Z0-9]+$");
                Match match = regex.Match(name);
                if (match.Success)
                {
                    LuaDLL.lua_pushboolean(L, true);
                    return 1;
                }
			}
            // A null name and a failed match both give an explicit false, so this always returns
            // one value.
            LuaDLL.lua_pushboolean(L, false);
            return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int PubCalcKojiRotateAngle(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			
			UnityEngine.Transform trans;
			translator.GetByType<UnityEngine.Transform>(L, 1, out trans);

			float tx;
			translator.GetByType<float>(L, 2, out tx);

			float ty;
			translator.GetByType<float>(L, 3, out ty);
			
			// Defines the plane through the transform's position with its up vector as the normal
			// (n·p = d). The target's z is then solved so the point lies on that plane.
			UnityEngine.Vector3 normal = trans.up;
			float planeD = normal.x*trans.position.x + normal.y*trans.position.y + normal.z*trans.position.z;
			
			// Requires normal.z to be nonzero for a finite tz. Example: position (0, 0, 2) with up
			// (0, 0, 1) gives d = 2 and tz = 2 for any tx and ty.
			float tz = (planeD - normal.x*tx - normal.y*ty)/normal.z;
			UnityEngine.Vector3 targetPos = new UnityEngine.Vector3(tx, ty, tz);
			UnityEngine.Vector3 dir = targetPos - trans.position;
			// Vector3.Angle is unsigned, in the range 0 to 180 degrees. The cross product below
			// supplies the sign.
			float angle = UnityEngine.Vector3.Angle(trans.forward, dir);

			// A negative y component of forward × dir means the target lies on the negative side
			// about the world Y axis, so the angle is flipped to the range -180 to 0.
			if (UnityEngine.Vector3.Cross(trans.forward, dir).y < 0)
                angle = -angle;

			translator.PushByType<float>(L, angle);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int WechatSharePicture(System.IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			
			int shareLocation;
			translator.GetByType<int>(L, 1, out shareLocation);
			
			string screenPath;
			translator.GetByType<string>(L, 2, out screenPath);
			
			LuaInterface.LuaFunction luaCB = null;
			// The callback is optional. Without a third argument, Platform.WechatSharePicture gets
			// null.
			if (LuaDLL.lua_gettop(L) >= 3)
			{
				translator.GetByType<LuaInterface.LuaFunction>(L, 3, out luaCB);
			}
			
			Platform.WechatSharePicture(shareLocation, screenPath, luaCB);
			
			return 0;
		}
	
		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int WalkAlongPath(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState( L);
			try
			{
				GameObject obj;
				translator.GetByType<GameObject>(L, 1, out obj);
				string spline;
				translator.GetByType<System.String>(L, 2, out spline);
				float speed;
				translator.GetByType<System.Single>(L, 3, out speed);

				// The spline is loaded as a prefab by name, without the dynamic-load flag. When it
				// is not found, nothing is added and no error is raised.
				GameObject prefab = ResourceMgr.SyncLoadResource(spline, true, false);
				if(prefab != null)
				{
					// AddComponent runs on every call, so calling this twice on one object leaves
					// two SplineAnimator components.
					SplineAnimator animator = obj.AddComponent<SplineAnimator>();
					animator.speed = speed;
					// PingPong makes the object travel the spline back and forth instead of
					// stopping or looping to the start.
					animator.wrapMode = WrapMode.PingPong;
					animator.spline = prefab.GetComponent<Spline>();
				}
				return 0;
			}
			catch (System.Exception e)
			{
				translator.throwError(L, e);
				return 0;
			}
		}

        [MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int CalcMD5(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string path;
				translator.GetByType<string>(L, 1, out path);

				// Md5Sum.Calc receives the string exactly as Lua passed it, and its result is
				// pushed as a Lua string.
				string md5 = Md5Sum.Calc(path);
				LuaDLL.lua_pushstring(L, md5);

                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
        public static int GetVideoUrl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
				string url = Singleton<GameCfgManager>.Instance().VideoUrl;
				LuaDLL.lua_pushstring(L, url);

                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int LoadCSV(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string csvPath;
			translator.GetByType<string>(L, 1, out csvPath);

			// The CSV is returned as raw bytes pushed as a byte[], not as a string. Lua code must
			// handle the translator's representation of byte arrays.
			byte[] data = ResourceMgr.LoadCsv(csvPath);
			translator.PushByType<byte[]>(L, data);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int SetLuaInitProgress(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			int process;
			translator.GetByType<int>(L,1, out process);
			// Stores a progress value set from Lua on the Game instance. No range is enforced
			// here.
			Game.Instance().InitLuaProcess = process;
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int GetClientInitErrorState(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			translator.push(L, (int)Singleton<GameInit>.Instance().ErrorState);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int LuaErrorHandler(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			int state;
			translator.GetByType<int>(L,1, out state);
			string errmsg;
			translator.GetByType<string>(L, 2, out errmsg);
			// The integer is cast to CLIENT_INIT_ERROR_STATE without validation and passed to
			// ScriptMgr together with the message.
			Singleton<ScriptMgr>.Instance().LuaErrorHandler((CLIENT_INIT_ERROR_STATE)state, errmsg);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int ApplyChannelAward(IntPtr L)
		{
			Game.Instance().ApplyChannelAward();
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int IsSpecialLanguage(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			
			// Only Japanese, Korean and Thailand count as special. Every other language pushes
			// false, so exactly one boolean is always returned.
			switch (Singleton<GameCfgManager>.Instance().Language)
			{
			case GameCfgManager.RegionLanguage.Japanese:
			case GameCfgManager.RegionLanguage.Korean:
			case GameCfgManager.RegionLanguage.Thailand:
				translator.PushByType<bool>(L, true);
				return 1;
			default:
				translator.PushByType<bool>(L, false);
				break;
			}
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaFunction))]
		public static int LoadProto(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			byte[] data = ResourceMgr.LoadProto();
			translator.PushByType<byte[]>(L, data);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int Login(IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			int loginType;
			translator.GetByType<int>(L, 1, out loginType);

			bool enterCapital;
			translator.GetByType<bool>(L, 2, out enterCapital);
			// Argument 1 is the login type and argument 2 says whether to go straight to the
			// capital. Both are passed to SYSLogin unchanged.
			SYSLogin.Instance().Login(loginType, enterCapital);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int PostLogout(IntPtr L)
		{
			// Outside the login scene, logout is delegated to Game. Inside it, the login view is
			// reset in place.
			if( Game.Instance().GetCurScene() != ELevel.LVL_Login )
			{
				Game.Instance().OnUserLogout();
			}
			else
			{
				// The order matters: broadcast the reload, call the Lua function "clear_ui" to
				// clear the UI, log out of the server system, then request server info again.
				MessageHelper.Broadcast(MessageName.MN_RELOAD_LOGIN_VIEW);
				Singleton<ScriptMgr>.Instance().CallLua("clear_ui");
				Singleton<SYSServerSystem>.Instance().Logout();
				Game.Instance().UpdateServerInfoAgain();
			}

			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static System.Int32 Logout(System.IntPtr L)
		{
			Singleton<SdkInterface>.Instance().Logout();
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SetDebugPlayerId(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			int playerId;
			translator.GetByType<int>(L, 1, out playerId);
			Game.Instance().DebugPlayerId = playerId;
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GetLanguage(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			try
			{
				ELanguage lan = Singleton<LocaleController>.Instance().GetCurrentLocale(true); 
				LuaDLL.lua_pushstring(L, lan.ToString());
				return 1;
			}
			catch (System.Exception e)
			{
				return reportException(translator, L, e);
			}
		}
		
		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SetLuaInitOver(IntPtr L)
		{
			// Marks script initialization done first, then removes the init error handler. From
			// then on, Lua errors no longer go through the handler LuaErrorHandler feeds.
			Singleton<ScriptMgr>.Instance().initialized = true;
			Singleton<ScriptMgr>.Instance().ClearErrorHandler();
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int Switch2Lan(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			string lan;
			translator.GetByType<string>(L,1, out lan);
			string serverAddr = null;
			// The server address is optional and stays null when only the language is passed.
			if(LuaDLL.lua_gettop(L) >= 2)
				translator.GetByType<string>(L, 2, out serverAddr);

			// The flag is set before the coroutine starts, so the server list reload already runs
			// in LAN mode. The coroutine is hosted on the Game MonoBehaviour, so it stops if that
			// object is destroyed.
			Singleton<SYSServerSystem>.Instance().BeConnectLan = true;
			Game.Instance().StartCoroutine(Game.Instance().ReloadServerList(lan, serverAddr));
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GetGameVersion(IntPtr L)
		{
			// The built-in version comes from the shipped build, while GetResVersion below reports
			// the current, possibly updated, resource version.
			LuaDLL.lua_pushstring(L, Singleton<GameInit>.Instance().BuildInVersion.VersionString);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GetResVersion(IntPtr L)
		{
			LuaDLL.lua_pushstring(L, Singleton<GameInit>.Instance().CurrentVersion.VersionString);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int AddDungeonNPC(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);

			UnityEngine.GameObject parent;
			translator.GetByType<UnityEngine.GameObject>(L, 1, out parent);
			int id;
			translator.GetByType<int>(L, 2, out id);

			// The component is added to the given object itself, not to a new child. Repeated
			// calls add more DungeonNPC components.
			StorySystem.DungeonNPC npc = parent.AddComponent<StorySystem.DungeonNPC>();
			npc.id = id;
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int GetRuntimeEnvironment(IntPtr L)
		{
			// A null or empty runtime environment yields no result (nil) instead of an empty
			// string.
			if (string.IsNullOrEmpty(Singleton<GameCfgManager>.Instance().RuntimeEnvironment))
				return 0;
			LuaDLL.lua_pushstring(L, Singleton<GameCfgManager>.Instance().RuntimeEnvironment);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int OnPurchaseSuccess(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			try
			{
				string receipt;
				translator.GetByType<string>(L,1, out receipt);
                // The receipt is logged in full before it is forwarded to the SDK as the
                // PurchaseSuccess extension call.
                UnityEngine.Debug.Log(receipt);
                Singleton<SdkInterface>.Instance().CallSdkMethod(SdkExtensionMethod.PurchaseSuccess, receipt);

				return 0;
			}
			catch (System.Exception e)
			{
				translator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int IsNetworkConnected(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			try
			{
				// Reports the NetworkSystem connection flag, which is a different singleton from
				// the NetSystem used by the battle server callbacks.
				translator.push(L, Singleton<NetworkSystem>.Instance().Connected);
				return 1;
			}
			catch (System.Exception e)
			{
				translator.throwError(L, e);
				return 0;
			}
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int TestNetwork(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);
			// Builds a diagnostic table using Unity's legacy Network API. Enum results are stored
			// as their integer values.
			LuaDLL.lua_newtable(L);
			
			LuaDLL.lua_pushstring(L, "internetReachability");
			LuaDLL.lua_pushnumber(L, (int)UnityEngine.Application.internetReachability);
			LuaDLL.lua_rawset(L, -3);
			
			LuaDLL.lua_pushstring(L, "externalIP");
			LuaDLL.lua_pushstring(L, UnityEngine.Network.player.externalIP);
			LuaDLL.lua_rawset(L, -3);
			
			LuaDLL.lua_pushstring(L, "externalPort");
			LuaDLL.lua_pushnumber(L, UnityEngine.Network.player.externalPort);
			LuaDLL.lua_rawset(L, -3);
			
			LuaDLL.lua_pushstring(L, "ipAddress");
			LuaDLL.lua_pushstring(L, UnityEngine.Network.player.ipAddress);
			LuaDLL.lua_rawset(L, -3);
			
			LuaDLL.lua_pushstring(L, "TestConnection");
			// TestConnection and TestConnectionNAT are queried inline while the table is built, so
			// their current results are returned at the moment of the call.
			LuaDLL.lua_pushnumber(L, (int)UnityEngine.Network.TestConnection());
			LuaDLL.lua_rawset(L, -3);
			
			LuaDLL.lua_pushstring(L, "TestConnectionNAT");
			LuaDLL.lua_pushnumber(L, (int)UnityEngine.Network.TestConnectionNAT());
			LuaDLL.lua_rawset(L, -3);
			
			LuaDLL.lua_pushstring(L, "GetAveragePing");
			LuaDLL.lua_pushnumber(L, UnityEngine.Network.GetAveragePing(UnityEngine.Network.player));
			LuaDLL.lua_rawset(L, -3);
			return 1;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int OpenURL(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslator.FromState(L);

			string url;
			translator.GetByType<string>(L, 1, out url);
			// Null or empty URLs are ignored without an error.
			if ( !string.IsNullOrEmpty(url))
				UnityEngine.Application.OpenURL(url);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int WebviewLoad(IntPtr L)
		{
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int WebviewOnClose(IntPtr L)
		{
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SetCache(IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			bool needCache = false;
			translator.GetByType<System.Boolean>(L, 1, out needCache);
			// Sets a static switch on ResourceMgr, so it affects all later loads through
			// ResourceMgr.
			ResourceMgr.NeedCache = needCache;
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		public static int SetAssetBundleRefLimit(IntPtr L)
		{
			LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
			int limit = 50;
			translator.GetByType<int>(L, 1, out limit);
			// Sets the static reference count limit on AssetBundleLoader to the value passed from
			// Lua.
			AssetBundleLoader.RefCountLimit = limit;
			return 0;
		}

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int GetAllLocale(System.IntPtr L)
        {
            System.Collections.Generic.List<ELanguage> ret = Singleton<LocaleController>.Instance().IncludedLocales;
            // Each locale is pushed as its own integer return value, so Lua receives a variable
            // number of results. For example, three included locales give three numbers, and an
            // empty list gives none.
            for (int i = 0; i < ret.Count; ++i )
            {
                LuaDLL.lua_pushinteger(L, (int)ret[i]);
            }
            // The count returned must equal the number of pushes above, which is why it is
            // ret.Count.
            return ret.Count;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int GetLocale(IntPtr L)
        {
            int locale = (int)Singleton<LocaleController>.Instance().GetCurrentLocale(true);
            LuaDLL.lua_pushinteger(L, locale);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int SetLocale(IntPtr L)
        {
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            int lan = 0;
            translator.GetByType<System.Int32>(L, 1, out lan);
			// The integer is cast to ELanguage without range checking. The boolean result from
			// LocaleController is passed back to Lua as is.
			bool ret = Singleton<LocaleController>.Instance().SetLocale((ELanguage)lan);
			LuaDLL.lua_pushboolean(L, ret);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int ConnectBattleServer(System.IntPtr L)
        {
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            System.String protocols;
            translator.GetByType<System.String>(L, 1, out protocols);

            System.String srvhost;
            translator.GetByType<System.String>(L, 2, out srvhost);

            int port;
            translator.GetByType<int>(L, 3, out port);

            LuaInterface.LuaFunction onsucceesful;
            translator.GetByType<LuaFunction>(L, 4, out onsucceesful);

            LuaInterface.LuaFunction onfailure;
            translator.GetByType<LuaFunction>(L, 5, out onfailure);
            
            // The protocol match is exact and case-sensitive: "tcp" or "udp". Anything else,
            // including "TCP", makes no connection attempt, and neither callback is passed on.
            if (protocols == "tcp")
            {
                Singleton<NetSystem>.Instance().Connect(Net.NetProtocol.Tcp, srvhost, port, onsucceesful, onfailure);
            }
            else if (protocols == "udp")
            {
                Singleton<NetSystem>.Instance().Connect(Net.NetProtocol.Udp, srvhost, port, onsucceesful, onfailure);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int SendToBattleServer(System.IntPtr L)
        {
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            int protoId;
            translator.GetByType<System.Int32>(L, 1, out protoId);
            byte[] bytes;
            translator.GetByType<byte[]>(L, 2, out bytes);
            // Sends the proto id and raw bytes through the NetSystem singleton that
            // ConnectBattleServer set up.
            Singleton<NetSystem>.Instance().Send(protoId, bytes);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        public static int DisconnectBattleServer(System.IntPtr L)
        {
            LuaInterface.ObjectTranslator translator = LuaInterface.ObjectTranslator.FromState(L);
            // Disconnecting disposes of the NetSystem singleton instance. Later battle calls go to
            // whatever that singleton holds after Dispose.
            Singleton<NetSystem>.Instance().Dispose();
            return 0;
        }

		public static void Reg(System.IntPtr L)
		{
			// Each addMember call registers one callback on state L. A callback left out of this
			// list cannot be reached from Lua through this registration, even if it is public
			// here.
			LuaStatic.addMember(L, GetAppPath);
			LuaStatic.addMember(L, LoadPrefab);
			LuaStatic.addMember(L, LoadFunctionalNPC);
			LuaStatic.addMember(L, LoadNonFunctionalNPC);
			LuaStatic.addMember(L, AddFunctionBoardToNPC);
			LuaStatic.addMember(L, AddMoveControl);
			LuaStatic.addMember(L, SetMoveControlState);
			LuaStatic.addMember(L, RemoveFunctionBoardFromNPC);
			LuaStatic.addMember(L, Enumeration);
			LuaStatic.addMember(L, EnumerationAsInt);
			LuaStatic.addMember(L, CreateInstance);
			LuaStatic.addMember(L, GC);
			LuaStatic.addMember(L, UnloadUnusedAssets);
			LuaStatic.addMember(L, SaveLocalFile);
			LuaStatic.addMember(L, LoadLocalFile);
			LuaStatic.addMember(L, PrintError);
			LuaStatic.addMember(L, GetLoadingPercent);
			LuaStatic.addMember(L, ClearLoadingObject);
			LuaStatic.addMember(L, ActivateSceneInitObject);
			LuaStatic.addMember(L, GetLocalInfoInt);
			LuaStatic.addMember(L, HasLocalInfo);
			LuaStatic.addMember(L, SetLocalInfoInt);
			LuaStatic.addMember(L, SetLocalInfoBool);
			LuaStatic.addMember(L, GetLocalInfoBool);
			LuaStatic.addMember(L, SetLocalInfoString);
			LuaStatic.addMember(L, GetLocalInfoString);
			LuaStatic.addMember(L, DeleteLocalInfo);
			LuaStatic.addMember(L, LoadScene);
			LuaStatic.addMember(L, IsSceneCharCreate);
			LuaStatic.addMember(L, IsSceneCapital);
			LuaStatic.addMember(L, IsCurrentScene);
			LuaStatic.addMember(L, GetCurScene);
			LuaStatic.addMember(L, IsLoadingScene);
			LuaStatic.addMember(L, QuitGame);
			LuaStatic.addMember(L, UpdateGame);
			LuaStatic.addMember(L, GetZoneId);
			LuaStatic.addMember(L, OrderGoods);
			LuaStatic.addMember(L, GetChannelType);
			LuaStatic.addMember(L, SubmitPlayerInfo);
			LuaStatic.addMember(L, GamePayStatistics);
			LuaStatic.addMember(L, SubmitPlayerInfoForSDK);
			LuaStatic.addMember(L, Send);
			LuaStatic.addMember(L, GetStringLen);
			LuaStatic.addMember(L, GetServerInfo);
			LuaStatic.addMember(L, GetServerNameByID);
            LuaStatic.addMember(L, GetAnnouncementContent);
			LuaStatic.addMember(L, GetClientDeviceInfo);
			LuaStatic.addMember(L, ResetUserMac);
			LuaStatic.addMember(L, GetInputPosition);
			LuaStatic.addMember(L, AddUploadLog);
			LuaStatic.addMember(L, UploadLog);
			LuaStatic.addMember(L, SendSceneFadeInMsg);
			LuaStatic.addMember(L, IsUnityEditor);
			LuaStatic.addMember(L, GetLoginType);
			LuaStatic.addMember(L, LoadIniConfig);
			LuaStatic.addMember(L, GetIniConfigInt);
			LuaStatic.addMember(L, GetIniConfigStr);
			LuaStatic.addMember(L, GetIniConfigFloat);
			LuaStatic.addMember(L, IsNameValid);
			LuaStatic.addMember(L, PubCalcKojiRotateAngle);
			LuaStatic.addMember(L, WechatSharePicture);
			LuaStatic.addMember(L, WalkAlongPath);
			LuaStatic.addMember(L, CalcMD5);
			LuaStatic.addMember(L, LoadCSV);
			LuaStatic.addMember(L, GetMainCamera);
			LuaStatic.addMember(L, ApplyChannelAward);
			LuaStatic.addMember(L, IsSpecialLanguage);
			LuaStatic.addMember(L, LoadProto);
			LuaStatic.addMember(L, SetLuaInitProgress);
			LuaStatic.addMember(L, GetClientInitErrorState);
			LuaStatic.addMember(L, LuaErrorHandler);
			LuaStatic.addMember(L, Login);
			LuaStatic.addMember(L, PostLogout);
			LuaStatic.addMember(L, Logout);
			LuaStatic.addMember(L, SetDebugPlayerId);
			LuaStatic.addMember(L, GetLanguage);
			LuaStatic.addMember(L, SetLuaInitOver);
			LuaStatic.addMember(L, Switch2Lan);
			LuaStatic.addMember(L, AddDungeonNPC);
			LuaStatic.addMember(L, GetRuntimeEnvironment);
			LuaStatic.addMember(L, GetGameVersion);
			LuaStatic.addMember(L, GetResVersion);
			LuaStatic.addMember(L, GetVideoUrl);
			LuaStatic.addMember(L, OpenURL);
			LuaStatic.addMember(L, WebviewLoad);
			LuaStatic.addMember(L, WebviewOnClose);
			LuaStatic.addMember(L, OnPurchaseSuccess);
			LuaStatic.addMember(L, IsNetworkConnected);
			LuaStatic.addMember(L, TestNetwork);
			LuaStatic.addMember(L, SetCache);
			LuaStatic.addMember(L, SetAssetBundleRefLimit);

			LuaStatic.addMember(L, GetAllLocale);
			LuaStatic.addMember(L, GetLocale);
            LuaStatic.addMember(L, SetLocale);

            LuaStatic.addMember(L, ConnectBattleServer);
            LuaStatic.addMember(L, SendToBattleServer);
            LuaStatic.addMember(L, DisconnectBattleServer);
		}
	}
}
