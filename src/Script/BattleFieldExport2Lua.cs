/*
 * Gives Lua scripts control of the battle scene through twenty registered functions.
 * CreateBattlefield makes the battlefield and EndBattlefield destroys its GameObject.
 * AddMilitypeInfo stores unit-type data on BattleFormationManager as a static call, so it works
 * without a battlefield. AddFormation, RefreshFormation and every call routed through GetWarriors
 * reach the live battlefield. Warriors are added, changed and removed by their global id, and
 * GetWarriorsPoses returns their positions as a flat Lua array. The functions that have a try
 * block turn exceptions into Lua errors with throwError.
 */
using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class BattleFieldExport2Lua
    {
        /// <summary>
        /// The chain uses GetBattlefield's result without a null check, so each caller of this
        /// helper needs a battlefield to exist. Of the functions that touch the battlefield, only
        /// EndBattlefield and IsBattlefieldInitialized check for null themselves.
        /// </summary>
        private static BattleWarriors GetWarriors()
        {
            return Game.Instance().GetBattlefield().GetWarriors();
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateBattlefield(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                bool bMultiPlayer;
                f.GetByType<bool>(L, 1, out bMultiPlayer);
                // The multiplayer flag is the only argument. Building the battlefield is left
                // entirely to Battlefield.Create.
                Battlefield.Create(bMultiPlayer);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int EndBattlefield(IntPtr L)
        {
            // With no battlefield this function does nothing. Unity's Destroy takes effect at the
            // end of the current frame, not immediately.
            Battlefield kBF = Game.Instance().GetBattlefield();
            if (kBF != null)
            {
                UnityEngine.Object.Destroy(kBF.gameObject);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddFormation(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int formID, lowCount, midCount, highCount;
                string posList, idList;
                f.GetByType<int>(L, 1, out formID);
                f.GetByType<int>(L, 2, out lowCount);
                f.GetByType<int>(L, 3, out midCount);
                f.GetByType<int>(L, 4, out highCount);
                f.GetByType<string>(L, 5, out posList);
                f.GetByType<string>(L, 6, out idList);
                // Unlike AddMilitypeInfo, this call needs a live battlefield because it goes
                // through that battlefield's formation manager. posList and idList are passed on
                // exactly as Lua gave them.
                Game.Instance().GetBattlefield().GetFormationManager().AddFormation(formID, lowCount, midCount, highCount, posList, idList);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddMilitypeInfo(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                string key, modelPath, ai, matPath, texPath;
                float height, speed, g;
                bool needLoad, canCombine, shadow;
                int arrowID;
                f.GetByType<string>(L, 1, out key);
                f.GetByType<string>(L, 2, out modelPath);
                f.GetByType<string>(L, 3, out ai);
                f.GetByType<float>(L, 4, out height);
                f.GetByType<float>(L, 5, out speed);
                f.GetByType<float>(L, 6, out g);
                f.GetByType<bool>(L, 7, out needLoad);
                f.GetByType<bool>(L, 8, out canCombine);
                f.GetByType<string>(L, 9, out matPath);
                f.GetByType<string>(L, 10, out texPath);
                f.GetByType<int>(L, 11, out arrowID);
                f.GetByType<bool>(L, 12, out shadow);
                // This static call stores data without any battlefield. All twelve arguments must
                // arrive in exactly the stack order read above.
                BattleFormationManager.AddMilitypeInfo(key, modelPath, ai, height, speed, g, needLoad, canCombine, matPath, texPath, arrowID, shadow);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddWarrior(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int gid, side, formID, mili, gridID, techLevel;
                float x, z, curHP, maxHP, scale;
                bool isSelf, isWall;
                string formKey;
                f.GetByType<int>(L, 1, out gid);
                f.GetByType<int>(L, 2, out side);
                f.GetByType<float>(L, 3, out x);
                f.GetByType<float>(L, 4, out z);
                f.GetByType<float>(L, 5, out curHP);
                f.GetByType<float>(L, 6, out maxHP);
                f.GetByType<int>(L, 7, out formID);
                f.GetByType<int>(L, 8, out mili);
                f.GetByType<int>(L, 9, out gridID);
                f.GetByType<bool>(L, 10, out isSelf);
                f.GetByType<int>(L, 11, out techLevel);
                f.GetByType<bool>(L, 12, out isWall);
                f.GetByType<string>(L, 13, out formKey);
                f.GetByType<float>(L, 14, out scale);
                // side and mili arrive as plain ints and are cast to ESIDE and EMILITYPE. C#
                // accepts any int in such a cast, so a number with no matching enum member is
                // passed on unchanged.
                GetWarriors().AddWarrior(gid, (ESIDE)side, x, z, curHP, maxHP, formID, (EMILITYPE)mili, gridID, isSelf, techLevel, isWall, formKey, scale);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RemoveWarrior(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int gid;
                f.GetByType<int>(L, 1, out gid);
                GetWarriors().RemoveWarrior(gid);
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int IsBattlefieldInitialized(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            Battlefield kBF = Game.Instance().GetBattlefield();
            // This query returns false when there is no battlefield, so Lua can poll it before
            // calling the functions that need one. It returns true only once the warriors report
            // IsInitialized.
            f.PushByType<bool>(L, kBF != null && kBF.GetWarriors().IsInitialized);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PauseBattle(IntPtr L)
        {
            GetWarriors().Pause();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResumeBattle(IntPtr L)
        {
            GetWarriors().Resume();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PauseBattleAnimation(IntPtr L)
        {
            GetWarriors().PauseAnimation();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResumeBattleAnimation(IntPtr L)
        {
            GetWarriors().ResumeAnimation();
            return 0;
        }

        /// <summary>
        /// cs.SetWarriorAction(gid, action[, second_action, target_gid, x, z, time, dist]): see Warrior.SetAction.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorAction(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int gid, action, second = 0, target = 0;
                float x = 0, z = 0, time = 0, dist = 0;
                f.GetByType<int>(L, 1, out gid);
                f.GetByType<int>(L, 2, out action);
                // second defaults to action, and target, x, z, time and dist default to 0.
                // Example: arguments (7, 3) give SetAction(3, 3, 0, 0, 0, 0, 0) on warrior 7.
                second = action;
                // lua_gettop is the argument count, so each optional position is read only if Lua
                // passed it. Optional values fill left to right, so a later one cannot be given
                // without all earlier ones.
                int top = LuaDLL.lua_gettop(L);
                if (top >= 3) f.GetByType<int>(L, 3, out second);
                if (top >= 4) f.GetByType<int>(L, 4, out target);
                if (top >= 5) f.GetByType<float>(L, 5, out x);
                if (top >= 6) f.GetByType<float>(L, 6, out z);
                if (top >= 7) f.GetByType<float>(L, 7, out time);
                if (top >= 8) f.GetByType<float>(L, 8, out dist);
                // An unknown gid is skipped and raises no Lua error.
                Warrior kWarrior = GetWarriors().GetWarriorByGlobalID(gid);
                if (kWarrior != null)
                {
                    kWarrior.SetAction((WarriorGroupAction)action, (WarriorGroupAction)second, target, x, z, time, dist);
                }
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorHP(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int gid;
                float hp;
                f.GetByType<int>(L, 1, out gid);
                f.GetByType<float>(L, 2, out hp);
                // As in SetWarriorAction, a gid with no warrior changes nothing and raises no
                // error.
                Warrior kWarrior = GetWarriors().GetWarriorByGlobalID(gid);
                if (kWarrior != null)
                {
                    kWarrior.SetHP(hp);
                }
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetBattleWin(IntPtr L)
        {
            GetWarriors().SetWin();
            return 0;
        }

        // cs.SetWarriorsFadeType(type[, gid]): every troop, or one.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWarriorsFadeType(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                int type;
                f.GetByType<int>(L, 1, out type);
                // Two or more arguments pick the single-warrior overload. In both branches type is
                // cast to FadeBlackCtrl.FadeOP without a range check.
                if (LuaDLL.lua_gettop(L) >= 2)
                {
                    int gid;
                    f.GetByType<int>(L, 2, out gid);
                    GetWarriors().SetFadeType(gid, (FadeBlackCtrl.FadeOP)type);
                }
                else
                {
                    GetWarriors().SetFadeType((FadeBlackCtrl.FadeOP)type);
                }
                return 0;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BeginFight(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            int gid;
            f.GetByType<int>(L, 1, out gid);
            GetWarriors().BeginFight(gid);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RefreshFormation(IntPtr L)
        {
            Game.Instance().GetBattlefield().RefreshAllFormation();
            return 0;
        }

        // cs.GetWarriorsPoses(is_ui, up_head[, behind]) returns {gid, x, y|z, gid, ...}.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetWarriorsPoses(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            try
            {
                bool isUI;
                float upHead, behind = 0;
                f.GetByType<bool>(L, 1, out isUI);
                f.GetByType<float>(L, 2, out upHead);
                // behind stays 0 when Lua omits the third argument.
                if (LuaDLL.lua_gettop(L) >= 3)
                {
                    f.GetByType<float>(L, 3, out behind);
                }
                // The warriors return a flat object array, which is copied into a new Lua table
                // used as an array with keys 1 to n.
                object[] poses = GetWarriors().GetWarriorsPoses(isUI, upHead, behind);
                LuaDLL.lua_newtable(L);
                for (int i = 0; i < poses.Length; i++)
                {
                    // Each pass pushes key i + 1 and then the value. lua_rawset(L, -3) stores the
                    // pair in the table three slots down and pops both, so the table is back on
                    // top for the next pair and for return 1. Example: a 6-element array gives
                    // keys 1 to 6, which is two warriors of {gid, x, y}.
                    LuaDLL.lua_pushnumber(L, i + 1);
                    // push picks the Lua representation from the element's runtime type, so
                    // numbers and ids in the array can be of different C# types.
                    f.push(L, poses[i]);
                    LuaDLL.lua_rawset(L, -3);
                }
                return 1;
            }
            catch (Exception e)
            {
                f.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CloseAllWarriorActionAudio(IntPtr L)
        {
            GetWarriors().CloseAllWarriorActionAudio();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetAllWarriorActionAudioVolume(IntPtr L)
        {
            ObjectTranslator f = ObjectTranslator.FromState(L);
            float volume;
            f.GetByType<float>(L, 1, out volume);
            // volume is passed through without clamping.
            GetWarriors().SetAllWarriorActionAudioVolume(volume);
            return 0;
        }

        /// <summary>
        /// Each function defined above is registered here; a new export stays unreachable from Lua
        /// until it is added to this list.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, CreateBattlefield);
            LuaStatic.addMember(L, EndBattlefield);
            LuaStatic.addMember(L, AddFormation);
            LuaStatic.addMember(L, AddMilitypeInfo);
            LuaStatic.addMember(L, AddWarrior);
            LuaStatic.addMember(L, RemoveWarrior);
            LuaStatic.addMember(L, IsBattlefieldInitialized);
            LuaStatic.addMember(L, PauseBattle);
            LuaStatic.addMember(L, ResumeBattle);
            LuaStatic.addMember(L, PauseBattleAnimation);
            LuaStatic.addMember(L, ResumeBattleAnimation);
            LuaStatic.addMember(L, SetWarriorAction);
            LuaStatic.addMember(L, SetWarriorHP);
            LuaStatic.addMember(L, SetBattleWin);
            LuaStatic.addMember(L, SetWarriorsFadeType);
            LuaStatic.addMember(L, BeginFight);
            LuaStatic.addMember(L, RefreshFormation);
            LuaStatic.addMember(L, GetWarriorsPoses);
            LuaStatic.addMember(L, CloseAllWarriorActionAudio);
            LuaStatic.addMember(L, SetAllWarriorActionAudioVolume);
        }
    }
}
