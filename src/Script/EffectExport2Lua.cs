/*
 * Exposes visual-effect operations to Lua as static callbacks: textures and materials, particle
 * emission, fake and planar shadows, screen overlay and fades, bullets, chains, fog and ambient
 * light. Every callback takes the raw Lua state, gets that state's ObjectTranslator, and reads its
 * arguments by stack position starting at 1. It then acts on Unity objects or on game-wide objects
 * reached through Game.Instance(), Camera.main, objects found by name, or static flags. It returns
 * how many values it pushed back, 0 or 1. Reg passes every callback to LuaStatic.addMember for one
 * state.
 */
namespace Script
{
    using LuaInterface;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Holds no instance state; everything a callback needs comes from the Lua stack or from global
    /// Unity and game objects.
    /// </summary>
    internal static class EffectExport2Lua
    {
        /// <summary>
        /// Hands the exception to the translator's throwError and returns 0, so a catch block can
        /// write `return reportException(...)` as the callback's result count.
        /// </summary>
        private static int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            return 0;
        }

        /// <summary>
        /// Lua arguments are the GameObject, a material index, a texture path, and optionally a
        /// shader property name in slot 5. The texture is loaded synchronously and set either on
        /// that property or on mainTexture. Nothing is returned to Lua. A null GameObject or a
        /// missing MeshRenderer throws, because this method has no try/catch.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetMaterialTexture(IntPtr L)
        {
            ObjectTranslator f;
            GameObject go;
            f = ObjectTranslator.FromState(L);
            f.GetByType<GameObject>(L, 1, out go);
            int iMaterialIdx;
            f.GetByType<int>(L, 2, out iMaterialIdx);
            MeshRenderer renderer = go.GetComponent<MeshRenderer>();
            // An index outside the materials array ends the call before any texture is loaded. For
            // example, with 2 materials, index 2 or -1 returns here.
            if (renderer.materials == null || iMaterialIdx < 0 || iMaterialIdx >= renderer.materials.Length)
            {
                return 0;
            }
            string url;
            f.GetByType<string>(L, 3, out url);
            bool IsImmediatelyUse = true;
            // lua_gettop gives the argument count. With five or more arguments the named property
            // is set; with fewer, mainTexture is set.
            if (LuaDLL.lua_gettop(L) >= 5)
            {
                string strName;
                f.GetByType<string>(L, 5, out strName);
                renderer.materials[iMaterialIdx].SetTexture(strName, ResourceMgr.SyncLoadTexture(url, IsImmediatelyUse)); 
            }
            else
            {
                renderer.materials[iMaterialIdx].mainTexture = ResourceMgr.SyncLoadTexture(url, IsImmediatelyUse);
            }

            return 0;
        }

        /// <summary>
        /// Reads only the GameObject and leaves the starting of its emitters to ResourceMgr.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int StartParticleEmitters(IntPtr L)
        {
            ObjectTranslator f;
            GameObject go;
            f = ObjectTranslator.FromState(L);
            f.GetByType<GameObject>(L, 1, out go);
            ResourceMgr.StartParticleEmitters(go);
            return 0;
        }

        /// <summary>
        /// Arguments are a GameObject and a bool. A null GameObject is skipped quietly.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetParticleEmittionsActive(IntPtr L)
        {
            ObjectTranslator f;
            GameObject go;
            f = ObjectTranslator.FromState(L);
            f.GetByType<GameObject>(L, 1, out go);
            bool bActive;
            f.GetByType<bool>(L, 2, out bActive);
            if (go != null)
            {
                // GetComponentsInChildren includes the object itself as well as its children.
                ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();

                foreach (ParticleSystem particle in particles)
                {
                    // The emission module is a struct handle onto the native particle system, so
                    // setting enabled on this local copy changes the system itself.
                    var emission = particle.emission;
                    emission.enabled = bActive;
                }
            }

            return 0;
        }

        /// <summary>
        /// Arguments are a GameObject, a radius scale, a shadow-type int and a quality int. It
        /// reuses the existing FakeShadow component or adds one, so repeated calls update a single
        /// component. Errors, such as a null GameObject, are forwarded to Lua through throwError.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddFakeShadow(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                f.GetByType<GameObject>(L, 1, out go);

                float fScale;
                f.GetByType<float>(L, 2, out fScale);

                int iShadowType;
                f.GetByType<int>(L, 3, out iShadowType);
                
                int _qualityLevel;
                f.GetByType<int>(L, 4, out _qualityLevel);

                FakeShadow _fakeShadow = go.GetComponent<FakeShadow>();
                if (_fakeShadow == null)
                {
                    _fakeShadow = go.AddComponent<FakeShadow>();
                }
                if(_fakeShadow == null)
                {
                    return 0;
                }
                // The ints are cast straight to the enums without a range check; 1 becomes
                // whichever SHADOWTYPE member has value 1.
                _fakeShadow.m_eShadowType = (ShadowPool.SHADOWTYPE)iShadowType;
                _fakeShadow.SetRadius(fScale);
                _fakeShadow.qualityLevel = (QualityLevel)_qualityLevel;
                return 0;

            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Keeps one scene object named "PlanarShadowManager" with a PlanarShadows component, and
        /// points its ShadowDir along the vector (x, y, z) from arguments 1 to 3.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreatePlanarShadowManager(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                float x;
                f.GetByType<float>(L, 1, out x);

                float y;
                f.GetByType<float>(L, 2, out y);

                float z;
                f.GetByType<float>(L, 3, out z);

                // GameObject.Find only returns active objects. An inactive manager is therefore
                // not found, and a second one would be created.
                GameObject _planarShadowManager = GameObject.Find("PlanarShadowManager");
                PlanarShadows _shadow = null;
                if(_planarShadowManager == null)
                {
                    _planarShadowManager = new GameObject("PlanarShadowManager");
                    _shadow = _planarShadowManager.AddComponent<PlanarShadows>();
                }
                else
                {
                    _shadow = _planarShadowManager.GetComponent<PlanarShadows>();
                }
                // Covers an existing manager object that has no PlanarShadows component. Lookup
                // returns null here, so the component is added, and ShadowDir can be set safely
                // below.
                if(_shadow == null)
                {
                    _shadow = _planarShadowManager.AddComponent<PlanarShadows>();
                }
                _shadow.ShadowDir = new Vector3(x, y, z);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Arguments are a GameObject, a height offset, a Color and a quality int.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddPlanarShadow(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                f.GetByType<GameObject>(L, 1, out go);

                float fOffset;
                f.GetByType<float>(L, 2, out fOffset);

                Color color;
                f.GetByType<Color>(L, 3, out color);

                int _qualityLevel;
                f.GetByType<int>(L, 4, out _qualityLevel);

                // Shadows are always enabled at QualityLevel.High. When a shadow object comes
                // back, its quality is then replaced by the Lua value along with colour and
                // offset. A null result leaves nothing else to set.
                PlanarShadow planarShadowOnGameObject = PlanarShadows.EnableShadowOnGameObject(go, true, QualityLevel.High);
                if (planarShadowOnGameObject != null)
                {
                    planarShadowOnGameObject.ShadowColor = color;
                    planarShadowOnGameObject.SHADOW_ATTITUDE_OFFSET = fOffset;
                    planarShadowOnGameObject.qualityLevel = (QualityLevel)_qualityLevel;
                }

                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Calls the same enable routine with false, so removal goes through the same path that
        /// AddPlanarShadow uses to add shadows.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int RemovePlanarShadow(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                f.GetByType<GameObject>(L, 1, out go);
                PlanarShadows.EnableShadowOnGameObject(go, false, QualityLevel.High);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Turns the main camera's ScreenOverlay on or off. If there is no main camera, or it has
        /// no overlay, the call does nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetMainCameraOverlay(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                bool bEnable;
                f.GetByType<bool>(L, 1, out bEnable);
                if (Camera.main != null)
                {
                    ScreenOverlay so = Camera.main.GetComponent<ScreenOverlay>();
                    if (so != null)
                    {
                        so.enabled = bEnable;
                    }
                }
                
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Only starts the coroutine on the Game instance and returns at once. The ramp then runs
        /// over later frames, so Lua gets no signal when it ends.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int ShowScreenOverlay(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                float intensity;
                f.GetByType<float>(L, 1, out intensity);
                Game.Instance().StartCoroutine(ShowScreenOverlayFX(intensity));
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }

       }
        /// <summary>
        /// Each frame moves intensity 5% of the remaining gap toward the target fTime. It stops
        /// once intensity is within 0.01 below the target, then disables the overlay. From 0 to 1
        /// the gap shrinks by 0.95 per frame, so about 90 frames pass. If intensity already starts
        /// at or above fTime - 0.01, the overlay is disabled at once.
        /// </summary>
        private static IEnumerator ShowScreenOverlayFX(float fTime)
        {
            ScreenOverlay overlay = Camera.main.GetComponent<ScreenOverlay>();
            if (overlay != null)
            {
                while (overlay.intensity < fTime - 0.01f)
                {
                    overlay.intensity = Mathf.Lerp(overlay.intensity, fTime, 0.05f);
                    yield return null;
                }
                overlay.enabled = false;
            }
        }

        /// <summary>
        /// Builds a DefaultClickEffect from the name argument and pushes it back, so Lua receives
        /// one value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CreateClickEffect(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string name;
                f.GetByType<string>(L, 1, out name);
                DefaultClickEffect effecter = new DefaultClickEffect(name);
                f.PushByType<DefaultClickEffect>(L, effecter);
                return 1;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Arguments are a UITexture, a depth, a Material and a type int. Each call adds a new
        /// RespireMaterial component, without first looking for an existing one. The texture's
        /// depth and material are set, and the component is returned to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddRespireMaterial(IntPtr L)
        {
            ObjectTranslator f;
            UITexture u;
            f = ObjectTranslator.FromState(L);
            f.GetByType<UITexture>(L, 1, out u);

            int depth;
            f.GetByType<int>(L, 2, out depth);

            Material m;
            f.GetByType<Material>(L, 3, out m);

            int type;
            f.GetByType<int>(L, 4, out type);

            RespireMaterial respMat = u.gameObject.AddComponent<RespireMaterial>();
            u.depth = depth;
            u.material = m;
            respMat.type = (RespireMaterial.RespireType)type;
            f.PushByType<RespireMaterial>(L, respMat);

            return 1;
        }

        /// <summary>
        /// Only stores the flag in the static CameraCtrl.S_CAMERA_FADE_IN. Any effect depends on
        /// code that reads it later.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetCameraFadeIn(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                bool fadeIn;
                f.GetByType<bool>(L, 1, out fadeIn);
                CameraCtrl.S_CAMERA_FADE_IN = fadeIn;
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Pushes true after adding a FadeEffectControl to the main camera. It pushes false when
        /// there is no main camera, or when FadeEffectControl.m_bInEffect shows a fade is already
        /// running, so only one fade starts at a time.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddFadeEffect(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            if (Camera.main != null && !FadeEffectControl.m_bInEffect)
            {
                FadeEffectControl fadeFx = Camera.main.gameObject.AddComponent<FadeEffectControl>();
                // Duration, start value, end value and ease type (arguments 1 to 4) go straight
                // into the new component's fields. They are written right after AddComponent,
                // within this call.
                f.GetByType<float>(L, 1, out fadeFx.m_fDuring);
                f.GetByType<float>(L, 2, out fadeFx.m_fFrom);
                f.GetByType<float>(L, 3, out fadeFx.m_fTo);
                f.GetByType<MathUtils.EaseType>(L, 4, out fadeFx.easeType);
                f.PushByType<bool>(L, true);

                return 1;
            }
            else
            {
                f.PushByType<bool>(L, false);
                return 1;
            }
        }

        /// <summary>
        /// Fires a bullet between two warriors given by global IDs in arguments 3 and 4. It returns
        /// a new wrapper GameObject named by argument 1 that carries the Bullet component.
        /// Arguments 5 to 11 are height, duration, fire, hit and bullet prefab paths, a shake flag
        /// and a style int.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBattleBullet(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string wrapName;
                f.GetByType<string>(L, 1, out wrapName);

                bool bTracked;
                f.GetByType<bool>(L, 2, out bTracked);

                int leadGID;
                f.GetByType<int>(L, 3, out leadGID);

                int enemyGID;
                f.GetByType<int>(L, 4, out enemyGID);

                Warrior leadWarrior = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(leadGID);
                Warrior enemyWarrior = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(enemyGID);
                // If either warrior ID is unknown, the call logs an error and returns no value
                // before reading the remaining arguments. Lua then gets nil, and no GameObject is
                // created.
                if (leadWarrior == null || enemyWarrior == null)
                {
                    Debug.LogError("Battlefield bullet Src or Dst is Invalid");
                    return 0;
                }

                float fBulletHeight;
                f.GetByType<float>(L, 5, out fBulletHeight);

                float fDuring;
                f.GetByType<float>(L, 6, out fDuring);

                string pfFirePath;
                f.GetByType<string>(L, 7, out pfFirePath);
                string pfHitPath;
                f.GetByType<string>(L, 8, out pfHitPath);
                string pfBulletPath;
                f.GetByType<string>(L, 9, out pfBulletPath);

                bool bShake;
                f.GetByType<bool>(L, 10, out bShake);

                int iBulletStyle;
                f.GetByType<int>(L, 11, out iBulletStyle);
                GameObject go = new GameObject(wrapName);
                Bullet bullet_ = go.AddComponent<Bullet>();
                // A tracked bullet aims at the enemy commander's Transform, so its target can move
                // during flight. An untracked one aims at the enemy position taken once, now.
                if (bTracked)
                {
                    bullet_.SetTrackingBullet(leadWarrior.GetPos(), enemyWarrior.GetCommander().GetGameObject().transform, fBulletHeight, fDuring, pfFirePath, pfHitPath, pfBulletPath, bShake, iBulletStyle, true);
                }
                else
                {
                    bullet_.SetBullet(leadWarrior.GetPos(), enemyWarrior.GetPos(), fBulletHeight, fDuring, pfFirePath, pfHitPath, pfBulletPath, bShake, iBulletStyle, true);
                }
                f.PushByType<GameObject>(L, go);
                return 1;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }

        }

        /// <summary>
        /// Same bullet setup between two points given only by X and Z. Both points sit at Y = 0,
        /// and the tail arguments shift to positions 6 to 12.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBattleBulletP2P(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string wrapName;
                f.GetByType<string>(L, 1, out wrapName);

                float fStartX;
                f.GetByType<float>(L, 2, out fStartX);

                float fStartZ;
                f.GetByType<float>(L, 3, out fStartZ);

                float fEndX;
                f.GetByType<float>(L, 4, out fEndX);

                float fEndZ;
                f.GetByType<float>(L, 5, out fEndZ);

                float fBulletHeight;
                f.GetByType<float>(L, 6, out fBulletHeight);

                float fDuring;
                f.GetByType<float>(L, 7, out fDuring);

                string pfFirePath;
                f.GetByType<string>(L, 8, out pfFirePath);
                string pfHitPath;
                f.GetByType<string>(L, 9, out pfHitPath);
                string pfBulletPath;
                f.GetByType<string>(L, 10, out pfBulletPath);

                bool bShake;
                f.GetByType<bool>(L, 11, out bShake);

                int iBulletStyle;
                f.GetByType<int>(L, 12, out iBulletStyle);

                GameObject go = new GameObject(wrapName);
                Bullet bullet_ = go.AddComponent<Bullet>();
                // For example, start (3, 5) and end (10, -2) become Vector3(3, 0, 5) and
                // Vector3(10, 0, -2).
                bullet_.SetBullet(new Vector3(fStartX, 0.0f, fStartZ), new Vector3(fEndX, 0.0f, fEndZ), fBulletHeight, fDuring, pfFirePath, pfHitPath, pfBulletPath, bShake, iBulletStyle, true);
                f.PushByType<GameObject>(L, go);
                return 1;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Full 3D version: start X/Y/Z in arguments 2 to 4, end X/Y/Z in 5 to 7, then the same
        /// height, duration, three paths, shake flag and style in 8 to 14.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddBullet(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string wrapName;
                f.GetByType<string>(L, 1, out wrapName);

                float fStartX;
                f.GetByType<float>(L, 2, out fStartX);
                float fStartY;
                f.GetByType<float>(L, 3, out fStartY);
                float fStartZ;
                f.GetByType<float>(L, 4, out fStartZ);

                float fEndX;
                f.GetByType<float>(L, 5, out fEndX);
                float fEndY;
                f.GetByType<float>(L, 6, out fEndY);
                float fEndZ;
                f.GetByType<float>(L, 7, out fEndZ);

                float fBulletHeight;
                f.GetByType<float>(L, 8, out fBulletHeight);

                float fDuring;
                f.GetByType<float>(L, 9, out fDuring);

                string pfFirePath;
                f.GetByType<string>(L, 10, out pfFirePath);
                string pfHitPath;
                f.GetByType<string>(L, 11, out pfHitPath);
                string pfBulletPath;
                f.GetByType<string>(L, 12, out pfBulletPath);

                bool bShake;
                f.GetByType<bool>(L, 13, out bShake);

                int iBulletStyle;
                f.GetByType<int>(L, 14, out iBulletStyle);

                GameObject go = new GameObject(wrapName);
                Bullet bullet_ = go.AddComponent<Bullet>();
                bullet_.SetBullet(new Vector3(fStartX, fStartY, fStartZ), new Vector3(fEndX, fEndY, fEndZ), fBulletHeight, fDuring, pfFirePath, pfHitPath, pfBulletPath, bShake, iBulletStyle, true); 
                f.PushByType<GameObject>(L, go);
                return 1;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Loads a Material synchronously by name and returns it. If loading gives null, it returns
        /// no value, so Lua sees nil.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadMaterial(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string name;
                f.GetByType<string>(L, 1, out name);

                bool isCheckShader;
                // The shader-check flag is read only when exactly two arguments are passed. With
                // three arguments it stays false, whatever slot 2 holds.
                if (LuaDLL.lua_gettop(L) == 2)
                    f.GetByType<bool>(L, 2, out isCheckShader);
                else
                    isCheckShader = false;

                Material material = ResourceMgr.SyncLoadResource<Material>(name, false, isCheckShader);
                if (material != null)
                {
                    f.PushByType<Material>(L, material);
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Loads a texture synchronously by name and returns it. On failure it logs an error and
        /// returns no value, so Lua sees nil.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadTexture(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            string name;
            f.GetByType<string>(L, 1, out name);
            Texture txt = ResourceMgr.SyncLoadTexture(name, true);
            if (txt != null)
            {
                f.PushByType<Texture>(L, txt);
                return 1;
            }
            Debug.LogError("Fail to load prefab:" + name);
            return 0;
        }

        /// <summary>
        /// Moves the radial blur centre of the main camera's FastMobileBloomDOF onto the screen
        /// position of the commander whose index is argument 1. Without that component the argument
        /// is not read and nothing changes.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetRadicalBlurCenter(IntPtr L)
        {
            FastMobilePostProcessing.FastMobileBloomDOF ScreenBlur = Camera.main.GetComponent<FastMobilePostProcessing.FastMobileBloomDOF>();
            if (ScreenBlur != null)
            {
                ObjectTranslator f = ObjectTranslator.FromState(L);
                int iTarget;
                f.GetByType<int>(L, 1, out iTarget);
                Vector3 gCenter = Game.Instance().GetBattlefield().GetWarriorCommander(iTarget).transform.position;
                // The commander's world position is converted by UnityTools.GetViewportPosition.
                // Only its x and y are copied into the blur centre.
                Vector3 outPos = UnityTools.GetViewportPosition(gCenter);
                ScreenBlur.RadialBlurCenterX = outPos.x;
                ScreenBlur.RadialBlurCenterY = outPos.y;
            }
            return 0;
        }

        /// <summary>
        /// Registers a Lua function (argument 2) with the chain manager under a chain name
        /// (argument 1). If either one is null, nothing is registered.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetChainCalculateFunction(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string chainName = null;
                f.GetByType<string>(L, 1, out chainName);

                LuaFunction fun = null;
                f.GetByType<LuaFunction>(L, 2, out fun);

                if (chainName != null && fun != null)
                {
                    Game.Instance().GetBattlefield().GetChainManager().SetRecalculateFunc(chainName, fun);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Asks the battlefield chain manager for a free chain built from a resource path and the
        /// tuning values in arguments 2 to 9. It returns that ChainControl, or no value if the
        /// manager gives null.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddChain(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string chainResPath = string.Empty;
                f.GetByType<string>(L, 1, out chainResPath);
                float fSpeed = 0.5f;
                f.GetByType<float>(L, 2, out fSpeed);
                float fWidth = 1.0f;
                f.GetByType<float>(L, 3, out fWidth);
                float fMaxAngle = 15.0f;
                f.GetByType<float>(L, 4, out fMaxAngle);
                float fHeight = 0.0f;
                f.GetByType<float>(L, 5, out fHeight);
                float fHeightOffset = 2;
                f.GetByType<float>(L, 6, out fHeightOffset);
                float fDelayFactor = 0.1f;
                f.GetByType<float>(L, 7, out fDelayFactor);
                float fDelayTime = 0.0f;
                f.GetByType<float>(L, 8, out fDelayTime);

                float fFlySpeed = 0.0f;
                f.GetByType<float>(L, 9, out fFlySpeed);

                bool hitDetection = false;
                // Hit detection is optional: it is read from argument 10 only when more than nine
                // arguments are passed, and is false otherwise.
                if (LuaDLL.lua_gettop(L) > 9)
                {
                    f.GetByType<bool>(L, 10, out hitDetection);
                }

                ChainControl _chain = Game.Instance().GetBattlefield().GetChainManager().get_free_chain(chainResPath,
                         fSpeed, fWidth, fHeight, fHeightOffset, fDelayFactor, fDelayTime, fFlySpeed, hitDetection);
                if (_chain != null)
                {
                    f.PushByType<ChainControl>(L, _chain);
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Argument 1 is a chain and argument 2 the commander index for the path start. Every later
        /// argument is an end commander index. For example, (chain, 5, 7, 9) starts at commander 5
        /// with ends [7, 9]. A null chain leaves the path unchanged.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetChainTarget(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                ChainControl _chain = null;
                f.GetByType<ChainControl>(L, 1, out _chain);
                int target;
                f.GetByType<int>(L, 2, out target);
                if (_chain != null)
                {
                    Transform start = Game.Instance().GetBattlefield().GetWarriorCommander(target).transform;
                    List<Transform> endPoints = new List<Transform>();
                    // The stack is not changed inside the loop, so lua_gettop stays the argument
                    // count. The variable target is reused for each end index after the start
                    // Transform has already been taken.
                    for (int i = 3; i <= LuaDLL.lua_gettop(L); ++i)
                    {
                        f.GetByType<int>(L, i, out target);
                        endPoints.Add(Game.Instance().GetBattlefield().GetWarriorCommander(target).transform);
                    }
                    _chain.SetPath(start, endPoints);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Sets Unity's global fog start and end distances from arguments 1 and 2. These only
        /// matter for linear fog.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetFogDistance(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                float start;
                f.GetByType<float>(L, 1, out start);
                float end;
                f.GetByType<float>(L, 2, out end);
                RenderSettings.fogStartDistance = start;
                RenderSettings.fogEndDistance = end;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Passes a quality int to the MaterialSwitcher on the scene object named "InitObject". If
        /// that object or component is missing, nothing happens.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SwitchSceneMaterial(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int iQuality;
                f.GetByType<int>(L, 1, out iQuality);
                GameObject initObject = GameObject.Find("InitObject");
                if (initObject != null)
                {
                    MaterialSwitcher switcher = initObject.GetComponent<MaterialSwitcher>();
                    if (switcher != null)
                    {
                        switcher.SwitchMaterial(iQuality);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }

        }

        /// <summary>
        /// Arguments are 0–255 channel ints. Dividing by 255.0f gives float channels, so 128
        /// becomes about 0.502. Integer division would have made every value below 255 into 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetAmbientLight(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int r;
                f.GetByType<int>(L, 1, out r);
                int g;
                f.GetByType<int>(L, 2, out g);
                int b;
                f.GetByType<int>(L, 3, out b);
                RenderSettings.ambientLight = new Color(r / 255.0f, g / 255.0f, b / 255.0f);
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Turns Unity's global fog on or off.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetFog(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                bool v;
                f.GetByType<bool>(L, 1, out v);
                RenderSettings.fog = v;
                return 0;
            }
            catch (Exception e)
            {
                return reportException(f, L, e);
            }
        }

        /// <summary>
        /// Registers every callback above on the given state, one addMember call each. A callback
        /// left out of this list cannot be called from Lua.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, StartParticleEmitters);
            LuaStatic.addMember(L, SetParticleEmittionsActive);
            LuaStatic.addMember(L, SetMaterialTexture);
            LuaStatic.addMember(L, ShowScreenOverlay);
            LuaStatic.addMember(L, SetMainCameraOverlay);
            LuaStatic.addMember(L, AddRespireMaterial);
            LuaStatic.addMember(L, CreateClickEffect);
            LuaStatic.addMember(L, AddFakeShadow);
            LuaStatic.addMember(L, CreatePlanarShadowManager);
            LuaStatic.addMember(L, RemovePlanarShadow);
            LuaStatic.addMember(L, AddPlanarShadow);
            LuaStatic.addMember(L, SetCameraFadeIn);
            LuaStatic.addMember(L, AddFadeEffect);
            LuaStatic.addMember(L, AddBullet);
            LuaStatic.addMember(L, AddBattleBullet);
            LuaStatic.addMember(L, AddBattleBulletP2P);
            LuaStatic.addMember(L, LoadMaterial);
            LuaStatic.addMember(L, LoadTexture);
            LuaStatic.addMember(L, SetRadicalBlurCenter);
            LuaStatic.addMember(L, AddChain);
            LuaStatic.addMember(L, SetChainTarget);
            LuaStatic.addMember(L, SetChainCalculateFunction);
            LuaStatic.addMember(L, SetFogDistance);
            LuaStatic.addMember(L, SwitchSceneMaterial);
            LuaStatic.addMember(L, SetAmbientLight);
            LuaStatic.addMember(L, SetFog);
        }

    }
}
