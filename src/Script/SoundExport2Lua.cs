/*
 * Exposes audio control to Lua as callbacks that read their arguments by stack position and
 * forward them to the AudioPlayer singleton. Sounds are addressed by an integer type cast to
 * AUDIO_TYPE and by a name string, so Lua must pass the integer values of that enum. The area
 * audio calls tie a sound to a GameObject and pass the type on as a plain int. Every callback
 * pushes nothing and returns 0; most wrap their body in try/catch and report failures through
 * throwError, while EnableSound and EnableMusic have no such handler.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using LuaInterface;


namespace Script {
	static class SoundExport2Lua {
		
		/// <summary>
		/// Argument order is type, name, loop.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int PlaySound(System.IntPtr L) {	
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				int eType;
				trans.GetByType(L, 1, out eType);
				string sName;
				trans.GetByType(L, 2, out sName);
				bool loop;
				trans.GetByType(L, 3, out loop);
				
				// A nil name skips playback silently instead of raising a Lua error.
				if (sName != null) {
					// Casting an int with no matching AUDIO_TYPE member does not throw in C#; the
					// value is passed on as is.
					AudioPlayer.Instance().Play((AUDIO_TYPE)eType, sName, loop);
				}
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int StopSound(System.IntPtr L) {		
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				int eType;
				trans.GetByType(L, 1, out eType);
	
	
				// Only the type is passed, no sound name.
				AudioPlayer.Instance().Stop((AUDIO_TYPE)eType);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int ResumeSound(System.IntPtr L) {		
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				int eType;
				trans.GetByType(L, 1, out eType);
	
	
				// Takes the same type value as StopSound.
				AudioPlayer.Instance().Resume((AUDIO_TYPE)eType);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}
	
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LoadSound(System.IntPtr L) {		
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				string sName;
				trans.GetByType(L, 1, out sName);
	
	
				// Unlike PlaySound, the name is passed on without a null check.
				AudioPlayer.Instance().Load(sName);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int ReleaseSound(System.IntPtr L) {		
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				string sName;
				trans.GetByType(L, 1, out sName);
	
	
				// Takes the same name string used with LoadSound.
				AudioPlayer.Instance().Release(sName);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int ReduceAudioVolume(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				int eType;
				trans.GetByType(L, 1, out eType);
				
				float fReduceVolumeRatio;
				trans.GetByType(L, 2, out fReduceVolumeRatio);
				
				// The ratio is forwarded unchanged, with no range check here.
				AudioPlayer.Instance().ReduceAudioVolume((AUDIO_TYPE)eType, fReduceVolumeRatio);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int RevertAudioVolume(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				// Reads no arguments; it is the counterpart of ReduceAudioVolume.
				AudioPlayer.Instance().RevertAudioVolume();
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Argument order is target object, type, name, loop, so the type sits at position 2 here
		/// but at position 1 in PlaySound.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int PlayAreaAudio(System.IntPtr L) {	
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				GameObject soundTargetGoj;
				trans.GetByType(L, 1, out soundTargetGoj);
				int eType;
				trans.GetByType(L, 2, out eType);
				string sName;
				trans.GetByType(L, 3, out sName);
				bool loop;
				trans.GetByType(L, 4, out loop);
				
				// The type stays an int here, and a nil name is not filtered out as in PlaySound.
				AudioPlayer.Instance().PlayAreaAudio(soundTargetGoj, eType, sName, loop);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int StopAreaAudio(System.IntPtr L) {		
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				GameObject soundTargetGoj;
				trans.GetByType(L, 1, out soundTargetGoj);
				
				int eType;
				trans.GetByType(L, 2, out eType);
				
				// Takes the same target object and type that were given to PlayAreaAudio.
				AudioPlayer.Instance().StopAreaAudio(soundTargetGoj, eType);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int InitAreaAudio(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				// Reads no arguments.
				AudioPlayer.Instance().InitAreaAudio();
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int PauseSound(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				int eType;
				trans.GetByType(L, 1, out eType);
				// Takes the same type value as the other per-type calls.
				AudioPlayer.Instance().Pause((AUDIO_TYPE)eType);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int UnPauseSound(System.IntPtr L) {		
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				int eType;
				trans.GetByType(L, 1, out eType);
				// Counterpart of PauseSound for the same type value.
				AudioPlayer.Instance().UnPause((AUDIO_TYPE)eType);
			} catch (Exception e) {
				trans.throwError(L, e);
			}
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int EnableSound(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			
			// No try/catch here, so an exception from reading the argument or from EnableSound
			// leaves the callback without going through throwError.
			bool bEnable;
			trans.GetByType(L, 1, out bEnable);
			AudioPlayer.Instance().EnableSound(bEnable);
			
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int EnableMusic(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			
			bool bEnable;
			trans.GetByType(L, 1, out bEnable);

			// Works like EnableSound, with the same lack of a try/catch around it.
			AudioPlayer.Instance().EnableMusic(bEnable);

			return 0;
		}

		/// <summary>
		/// Adds all fourteen audio callbacks; each one must also appear here or Lua cannot call it.
		/// </summary>
		public static void Reg(IntPtr L) {
			LuaStatic.addMember(L, PlaySound);
			LuaStatic.addMember(L, StopSound);
			LuaStatic.addMember(L, ResumeSound);
			LuaStatic.addMember(L, LoadSound);
			LuaStatic.addMember(L, ReleaseSound);
			LuaStatic.addMember(L, RevertAudioVolume);
			LuaStatic.addMember(L, ReduceAudioVolume);
			LuaStatic.addMember(L, InitAreaAudio);
			LuaStatic.addMember(L, PlayAreaAudio);
			LuaStatic.addMember(L, StopAreaAudio);
			LuaStatic.addMember(L, PauseSound);
			LuaStatic.addMember(L, UnPauseSound);
			LuaStatic.addMember(L, EnableSound);
			LuaStatic.addMember(L, EnableMusic);
		}
	}
}
