/*
 * Exposes five static functions that Lua scripts call to drive character-creation models,
 * animation syncing, resource-icon flights and the fief kingdom display. Each function reads its
 * arguments by fixed stack position through the state's ObjectTranslator. It then gets a component
 * from the passed GameObject and forwards the values to it. Functions that produce a value push it
 * and return 1; the others return 0. Every function catches exceptions and turns them into Lua
 * errors with throwError. Reg must run against a Lua state before scripts can call any of them.
 */
using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class AnimationExport2Lua
    {
        // (model, pos, waitTime, camera) -> length of the pose
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CharacterComeOnStage(IntPtr L)
        {
            // The translator is fetched before the try block so that the catch block can still use
            // it to raise the error.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject model;
                // Arguments are read by 1-based stack position, so Lua must pass model, pos,
                // waitTime and camera in exactly that order.
                translator.GetByType<GameObject>(L, 1, out model);
                Vector3 pos;
                translator.GetByType<Vector3>(L, 2, out pos);
                float waitTime;
                translator.GetByType<float>(L, 3, out waitTime);
                GameObject camera;
                translator.GetByType<GameObject>(L, 4, out camera);

                // setPos runs before ComeOnStage, so the model already stands at pos when its
                // entrance starts. A model without UICreateCharacterModelControl gets null here,
                // and the exception ends in the catch block.
                UICreateCharacterModelControl ctrl = model.GetComponent<UICreateCharacterModelControl>();
                ctrl.setPos(pos);
                // The float from ComeOnStage is the single value handed back to Lua, hence return
                // 1.
                translator.PushByType<float>(L, ctrl.ComeOnStage(waitTime, camera));
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (model) -> time until the model is hidden
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CharacterExitStage(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject model;
                translator.GetByType<GameObject>(L, 1, out model);

                translator.PushByType<float>(L, model.GetComponent<UICreateCharacterModelControl>().ExitStage());
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (go, source): go's Animation follows the source's Animation
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SyncModelAnimation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                GameObject source;
                translator.GetByType<GameObject>(L, 2, out source);

                // The component is added only when it is missing and reused on later calls, so
                // repeated calls for one go never stack several ModelAniamtionSync components.
                ModelAniamtionSync sync = go.GetComponent<ModelAniamtionSync>();
                if (sync == null)
                {
                    sync = go.AddComponent<ModelAniamtionSync>();
                }
                // A nil source sets mAnim to null instead of throwing.
                sync.mAnim = source == null ? null : source.GetComponent<Animation>();
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (icon, from, target, index, total): the icon flies from "from" (nil: where it is) to target
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PlayFiefResourceAnimation(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject icon;
                translator.GetByType<GameObject>(L, 1, out icon);
                GameObject from;
                translator.GetByType<GameObject>(L, 2, out from);
                GameObject target;
                translator.GetByType<GameObject>(L, 3, out target);
                int index;
                translator.GetByType<int>(L, 4, out index);
                int total;
                translator.GetByType<int>(L, 5, out total);

                UIFiefResourceAnimation anim = icon.GetComponent<UIFiefResourceAnimation>();
                // target, index and total are assigned before Play, so the animation starts with
                // this call's values.
                anim.targetPosition = target;
                anim.index = index;
                anim.total = total;
                // With a nil from, SetPosition is skipped and the icon keeps the position it
                // already has.
                if (from != null)
                {
                    anim.SetPosition(from);
                }
                anim.Play();
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (go, kingdom index from 1)
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetFiefKingdom(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                int index;
                translator.GetByType<int>(L, 2, out index);

                go.GetComponent<FiefKingdomControl>().SetKingdom(index);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        public static void Reg(IntPtr L)
        {
            // A function missing from this list cannot be called from Lua.
            LuaStatic.addMember(L, CharacterComeOnStage);
            LuaStatic.addMember(L, CharacterExitStage);
            LuaStatic.addMember(L, SyncModelAnimation);
            LuaStatic.addMember(L, PlayFiefResourceAnimation);
            LuaStatic.addMember(L, SetFiefKingdom);
        }
    }
}
