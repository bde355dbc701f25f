/*
 * Drives the battle simulation frame by frame and checks troops (Warrior), their units' state
 * machines, formations, bullets, chains, arrows, pooling and the Lua battle script. The
 * constructor makes sure a Game object exists, creates a fresh Battlefield with two formations and
 * six model entries, and caches its warrior list. The helpers Add, Act, All and Until then place
 * troops, give them actions, test unit states and step EngineLoop until a condition holds. Tests
 * that call LuaBattle destroy that battlefield and use the warrior list the script's battle
 * returns instead of m_kWarriors.
 */
using System;
using System.Collections.Generic;
using Geometries;
using LuaInterface;
using UnityEngine;
using Xunit;

// Battle: troops and their units' state machines, bullets, chains and arrows (issue 8, B1-B23).
public class BattleTests : TestEnv
{
    /// <summary>
    /// Act passes one of these as both the first and the second action of a troop.
    /// </summary>
    const WarriorGroupAction IDLE = WarriorGroupAction.GA_IDLE, MOVE = WarriorGroupAction.GA_MOVE,
        H2H = WarriorGroupAction.GA_HAND2HAND_ATTACK, SHOOT = WarriorGroupAction.GA_GONGBING_SHEJI;

    /// <summary>
    /// Built per test by the constructor; LuaBattle destroys its object, so tests that call it must
    /// not use m_kBF or m_kWarriors afterwards.
    /// </summary>
    readonly Battlefield m_kBF;
    readonly BattleWarriors m_kWarriors;
    /// <summary>
    /// Loaded on the first Lua call of a test and reused for the rest of it.
    /// </summary>
    LuaTable m_kScript;

    public BattleTests()
    {
        // A Game component is added only when none exists, so Game.Instance() has an object to
        // return to the battlefield and to LuaBattle.
        if (Game.Instance() == null)
        {
            new GameObject("Game").AddComponent<Game>();
        }
        m_kBF = Battlefield.Create(false);
        // Read as in B2, formation 1 has four x/z slots, (-2,0), (2,0), (-2,-2) and (2,-2), one
        // per unit; formation 2 has a single slot at the origin and serves the fixed units such as
        // towers, doors and walls.
        m_kBF.GetFormationManager().AddFormation(1, 4, 4, 4, "xz|a-4|-2|0|2|0|-2|-2|2|-2", "1|1|1|1");
        m_kBF.GetFormationManager().AddFormation(2, 1, 1, 1, "xz|a-1|0|0", "2");
        // The six entries differ only in model path and AI name; their suffixes match the key
        // argument of Add ('_s', '_a', '_t', '_d', '_w', '_n').
        Info("1_s", "Soldier/Spear", "NPC");
        Info("1_a", "Soldier/Archer", "NPC");
        Info("2_t", "Soldier/Tower", "StaticArrowNPC");
        Info("2_d", "Soldier/Door", "StaticDoor");
        Info("2_w", "Soldier/Wall", "NPC");
        Info("2_n", "Soldier/StaticNPC", "StaticNPC");
        m_kWarriors = m_kBF.GetWarriors();
    }

    // Calls fn of tests/Lua/battle.lua, loaded through the game's ScriptMgr.
    object[] Lua(string fn, params object[] args)
    {
        if (m_kScript == null)
        {
            m_kScript = LuaEnv.Module("battle");
        }
        // A Lua function with no results yields an empty array, so callers can take Length without
        // a null check.
        return LuaEnv.Call(m_kScript, fn, args) ?? new object[0];
    }

    // The battle of tests/Lua/battle.lua in place of the one the constructor made.
    BattleWarriors LuaBattle()
    {
        // Unity destroys the object at the end of the frame, so one frame runs before the script's
        // battlefield is read back from Game.
        UnityEngine.Object.Destroy(m_kBF.gameObject);
        Assert.Equal(true, Lua("create")[0]);
        EngineLoop.Run(1);
        return Game.Instance().GetBattlefield().GetWarriors();
    }

    static void Info(string key, string model, string ai)
    {
        // In the order B2 checks, 1.5, 20 and 10 fill the three numeric settings, and the rest
        // leave loading, combining, material, texture, arrow count and shadow off or empty.
        BattleFormationManager.AddMilitypeInfo(key, "Battle/" + model, ai, 1.5f, 20, 10, false, false, "", "", 0, false);
    }

    Warrior Add(int gid, ESIDE side, float x, float z, string key = "_s", int form = 1, bool wall = false)
    {
        // Every troop gets 100 for the two values after its position; archers ('_a') are MT_GONG
        // and every other key is MT_QIANG, towers and walls included. The troop is then fetched by
        // its global id.
        m_kWarriors.AddWarrior(gid, side, x, z, 100, 100, form, key == "_a" ? EMILITYPE.MT_GONG : EMILITYPE.MT_QIANG, 0, false, 0, wall, key, 1);
        return m_kWarriors.GetWarriorByGlobalID(gid);
    }

    static void Act(Warrior w, WarriorGroupAction a, int target = 0, float x = 0, float z = 0, float time = 0, float dist = 0)
    {
        // Both the first and second action are the same here; tests that need a different second
        // action call SetAction directly, as B7 does.
        w.SetAction(a, a, target, x, z, time, dist);
    }

    /// <summary>
    /// A troop with no units also counts as true, because the loop never finds a mismatch.
    /// </summary>
    static bool All(Warrior w, StateID s)
    {
        for (int i = 0; i < w.GetUnitCount(); i++)
        {
            if (w.GetUnitAt(i).GetCurrentStateID() != s) return false;
        }
        return true;
    }

    /// <summary>
    /// Tests assert the result, so a condition that never holds within the frame limit fails the
    /// test instead of looping on.
    /// </summary>
    static bool Until(Func<bool> done, int frames = 300)
    {
        return EngineLoop.RunUntil(done, frames);
    }

    static float Flat(Vector3 v)
    {
        // Height is dropped so distances compare on the ground plane only; for (3, 7, 4) the
        // result is 5.
        v.y = 0;
        return v.magnitude;
    }

    // B1: poses are {gid, x, z} triples that follow the commander's move.
    [Fact]
    public void B1_PosesFollowTheMovingTroop()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Add(2, ESIDE.SIDE_RED, 0, 30);
        Act(a, MOVE, 0, 5, 20, 1);
        Assert.True(Until(() => All(a, StateID.UNIT_SID_FOLLOW)));
        // Forty more frames give the 1 s move time to finish.
        EngineLoop.Run(40);
        object[] poses = m_kWarriors.GetWarriorsPoses(false, 0);
        // Poses are rounded to two places so float drift in the move cannot fail the comparison:
        // troop 1 has reached (5,20) and troop 2 still stands at (0,30).
        Assert.Equal(new object[] { 1, 5f, 20f, 2, 0f, 30f }, Array.ConvertAll(poses, o => o is float ? (object)(float)Math.Round((float)o, 2) : o));
        // The troop's position is the commander's transform position.
        Assert.Equal(a.GetPos(), a.GetCommander().GetGameObject().transform.position);
    }

    // B1/B10: a dead troop's commander dies, and 5 s later the troop is released, its models pooled.
    [Fact]
    public void B1_DeadTroopIsReleasedAfterItsCommanderDies()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        GameObject model = a.GetUnitAt(0).GetGameObject();
        var dead = new List<int>();
        // Each death is recorded as troop * 100 + unit, so unit 3 of troop 1 is 103; the expected
        // list runs from unit 3 down to 0, with 100 reported twice.
        Action<int, int> onDead = (g, u) => dead.Add(g * 100 + u);
        MessageHelper.AddListener<int, int>(MessageName.MN_SoldireDead, onDead);
        a.SetHP(0);
        EngineLoop.Run(2);
        Assert.Equal(StateID.UNIT_SID_DEATH, a.GetCommander().GetCurrentStateID());
        Assert.True(All(a, StateID.UNIT_SID_DEATH));
        Assert.Equal(new[] { 103, 102, 101, 100, 100 }, dead);
        // After 142 frames the troop still exists and after 172 it is gone; at 30 frames a second
        // these bracket the 5 s release delay at about 150 frames.
        EngineLoop.Run(140);
        Assert.NotNull(m_kWarriors.GetWarriorByGlobalID(1));
        EngineLoop.Run(30);
        Assert.Null(m_kWarriors.GetWarriorByGlobalID(1));
        Assert.False(model.activeSelf);
        // A released model is deactivated and moved under the pool object instead of being
        // destroyed.
        Assert.Equal("ResourcePool", model.transform.parent.name);
        MessageHelper.RemoveListener<int, int>(MessageName.MN_SoldireDead, onDead);
    }

    // B1/B20: the arrow budget is split among a side's archers: 8 / (2 troops * 2) = 2 arrows a volley.
    [Fact]
    public void B1_ArchersShareTheArrowBudgetOfTheirSide()
    {
        // With a budget of 8 and two archer troops on the blue side, 8 / (2 × 2) gives each troop
        // 2 arrows a volley, so 4 fly in all. The finally block puts back 200 because the field is
        // static and would otherwise leak into other tests.
        BattlefieldArrowPool.MaxArrowCount = 8;
        try
        {
            Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0, "_a");
            Warrior b = Add(2, ESIDE.SIDE_BLUE, 10, 0, "_a");
            Add(3, ESIDE.SIDE_RED, 0, 40);
            Act(a, SHOOT, 3);
            Act(b, SHOOT, 3);
            EngineLoop.Run(3);
            Vector3[] verts = m_kBF.GetArrowManager().GetComponent<MeshFilter>().mesh.vertices;
            int flying = 0;
            // The loop steps over the vertex array eight at a time, takes one vertex per arrow,
            // and counts an arrow as unused while that vertex sits at the origin.
            for (int i = 0; i < verts.Length; i += 8)
            {
                if (verts[i] != Vector3.zero) flying++;
            }
            Assert.Equal(4, flying);
        }
        finally
        {
            BattlefieldArrowPool.MaxArrowCount = 200;
        }
    }

    // B1: pause and resume, fade and the action audio reach every troop.
    [Fact]
    public void B1_CommandsReachEveryTroop()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        m_kWarriors.BeginFight(1);
        // While paused, a move order must leave the troop at the origin; after Resume, ten frames
        // carry it past z 1.
        m_kWarriors.Pause();
        Act(a, MOVE, 0, 0, 10, 1);
        EngineLoop.Run(10);
        Assert.Equal(Vector3.zero, a.GetPos());
        m_kWarriors.Resume();
        EngineLoop.Run(10);
        Assert.True(a.GetPos().z > 1);
        m_kWarriors.SetAllWarriorActionAudioVolume(0.25f);
        // The action audio volume is read from the AudioSource on the commander's object.
        Assert.Equal(0.25f, a.GetCommander().GetGameObject().GetComponent<AudioSource>().volume);

        // Fading out turns unit renderers black within 20 frames; the overload taking troop 1
        // fades that troop back to white.
        m_kWarriors.SetFadeType(FadeBlackCtrl.FadeOP.FO_FADE_OUT);
        EngineLoop.Run(20);
        Assert.Equal(Color.black, a.GetUnitAt(0).GetGameObject().GetComponent<Renderer>().material.color);
        m_kWarriors.SetFadeType(1, FadeBlackCtrl.FadeOP.FO_FADE_IN);
        EngineLoop.Run(20);
        Assert.Equal(Color.white, a.GetUnitAt(3).GetGameObject().GetComponent<Renderer>().material.color);
    }

    // B2: position strings, counts by quality and model details.
    [Fact]
    public void B2_FormationTablesDecode()
    {
        var forms = new BattleFormationManager(false, QualityLevel.Medium);
        // The prefix before 'a-' says what each entry holds: 'xyz' reads triples, no prefix reads
        // x/z pairs with y 0, and the number after 'a-' is the entry count.
        forms.AddFormation(7, 1, 2, 3, "xyz|a-2|1|2|3|4|5|6", "5|6");
        forms.AddFormation(8, 1, 2, 3, "a-2|1|2|3|4", "5");
        Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) }, forms.GetFormation(7));
        Assert.Equal(new[] { new Vector3(1, 0, 2), new Vector3(3, 0, 4) }, forms.GetFormation(8));
        // Formation 7 reports 2 units at Medium quality and 3 at Max, matching the second and
        // third of the counts 1, 2, 3 passed to AddFormation; an unknown formation reports 1.
        Assert.Equal(2, forms.GetFormationCount(7));
        var high = new BattleFormationManager(false, QualityLevel.Max);
        high.AddFormation(7, 1, 2, 3, "a-1|0|0", "1");
        Assert.Equal(3, high.GetFormationCount(7));
        Assert.Equal(1, forms.GetFormationCount(99));

        BattleFormationManager.AddMilitypeInfo("6_k", "m", "NPC", 2, 3, 4, true, false, "mat", "tex", 9, true);
        string res = null, ai = null, mat = null, tex = null;
        float h = 0, s = 0, g = 0;
        // combine starts true so the final check proves the lookup overwrote it with false.
        bool load = false, combine = true, shadow = false;
        int arrow = 0;
        // Index 0 finds no entry for '_k', while index 5 finds the '6_k' entry, and every ref
        // argument then holds the value registered for it.
        Assert.False(forms.GetModelDetail(7, 0, "_k", ref res, ref ai, ref h, ref s, ref g, ref load, ref combine, ref mat, ref tex, ref arrow, ref shadow));
        Assert.True(forms.GetModelDetail(7, 5, "_k", ref res, ref ai, ref h, ref s, ref g, ref load, ref combine, ref mat, ref tex, ref arrow, ref shadow));
        Assert.Equal(new object[] { "m", "NPC", 2f, 3f, 4f, true, false, "mat", "tex", 9, true }, new object[] { res, ai, h, s, g, load, combine, mat, tex, arrow, shadow });
    }

    // B2: troops in melee take the attack formation; the others keep theirs.
    [Fact]
    public void B2_MeleeTroopsTakeTheAttackFormation()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Warrior b = Add(2, ESIDE.SIDE_RED, 0, 8);
        Warrior c = Add(3, ESIDE.SIDE_RED, 40, 8);
        Act(a, H2H, 2);
        Act(b, H2H, 1);
        // Two frames let the pair a and b engage before every formation is rebuilt; c is 40 units
        // away and not fighting.
        EngineLoop.Run(2);
        m_kBF.RefreshAllFormation();
        // In the attack formation, unit 0's slot is (2.96, 0, 0.59) in the commander's frame;
        // troop c keeps formation 1, whose first slot is (-2, 0, 0).
        Vector3 slot = a.GetCommander().GetTransform().rotation * new Vector3(2.96f, 0, 0.59f);
        Assert.True(Flat(a.GetUnitAt(0).GetTargetPos() - (a.GetPos() + slot)) < 0.01f);
        Assert.True(Flat(b.GetUnitAt(1).GetTargetPos() - b.GetPos()) > 2.7f);
        Assert.True(Flat(c.GetUnitAt(0).GetTargetPos() - (c.GetPos() + c.GetCommander().GetTransform().rotation * new Vector3(-2, 0, 0))) < 0.01f);
    }

    // B3: records stay sorted by id with one per id; a line exports in column order.
    [Fact]
    public void B3_FormationProfileKeepsRecordsSorted()
    {
        FormationProfile p = ScriptableObject.CreateInstance<FormationProfile>();
        // Adding id 5 again replaces the first record, so the list holds ids 2 and 5 in order and
        // id 5 has type 3; get_data returns null for an id never added.
        p.add_new_data(new corps_formation_data { id = 5, type = 1 });
        p.add_new_data(new corps_formation_data { id = 2, postionList = "a", soldier_count = 4 });
        p.add_new_data(new corps_formation_data { id = 5, type = 3, prefab_path = "x" });
        Assert.Equal(new[] { 2, 5 }, p.list.ConvertAll(d => d.id));
        Assert.Equal(3, p.get_data(5).Value.type);
        Assert.Null(p.get_data(4));
        // The line lists id, type, position list, two empty columns, soldier count and two more
        // empty columns; unset fields come out empty.
        Assert.Equal("2,0,a,,,4,,", p.ExportCSVLine(0));
        p.create_new_libary();
        Assert.Empty(p.list);
    }

    // B4: a soldier keeps the target unit it was given; a dead target unit frees its attackers.
    [Fact]
    public void B4_SoldierKeepsItsTargetUntilItDies()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Warrior b = Add(2, ESIDE.SIDE_RED, 0, 8);
        Act(a, H2H, 2);
        Vector3 first;
        // GetEnemyPos reports the target unit's own target position, so matching it against each
        // enemy unit's target position finds which unit was chosen.
        Assert.True(a.GetUnitAt(0).GetEnemyPos(out first));
        int target = -1;
        for (int i = 0; i < 4; i++)
        {
            if (b.GetUnitAt(i).GetTargetPos() == first) target = i;
        }
        Vector3 far = new Vector3(100, 0, 100);
        // Moving that unit's target shows the soldier still follows the same unit instead of
        // picking another.
        b.GetUnitAt(target).SetTargetPos(far);
        Vector3 kept;
        a.GetUnitAt(0).GetEnemyPos(out kept);
        Assert.Equal(far, kept);
        // A death message for troop 2 and that unit must free the attacker, which then reports a
        // different position.
        MessageHelper.Broadcast<int, int>(MessageName.MN_SoldireDead, 2, target);
        Vector3 next;
        a.GetUnitAt(0).GetEnemyPos(out next);
        Assert.NotEqual(far, next);
    }

    // B5: a soldier starts idle and each frame moves toward its target by the speed of its velocity.
    [Fact]
    public void B5_NpcMovesTowardItsTargetAtItsSpeed()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Unit u = a.GetUnitAt(0);
        Assert.Equal(StateID.UNIT_SID_IDLE, u.GetCurrentStateID());
        Act(a, MOVE, 0, 0, 30, 3);
        // Five frames let the unit leave idle and start following before steps are measured.
        EngineLoop.Run(5);
        for (int i = 0; i < 5; i++)
        {
            Vector3 last = u.GetPos();
            EngineLoop.Run(1);
            Vector3 step = u.GetPos() - last;
            // Each frame's step, to three decimals, is the smaller of the remaining ground
            // distance and speed × FrameTime, and it points at the target within half a degree;
            // for example, speed 3 with a FrameTime of 1/30 gives 0.1.
            Assert.Equal(Mathf.Min(Flat(u.GetTargetPos() - last), u.GetVel().magnitude * EngineLoop.FrameTime), step.magnitude, 3);
            Assert.True(Vector3.Angle(step, u.GetTargetPos() - last) < 0.5f);
        }
    }

    // B6: melee: approach at about 10, attack facing the enemy, escape after 8-15 s.
    [Fact]
    public void B6_SoldiersApproachAttackAndEscape()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Warrior b = Add(2, ESIDE.SIDE_RED, 0, 10);
        // The troop is held at the origin and unit 0 is sent 20 units back, away from the enemy at
        // z 10, so it has ground to cover when the attack order comes.
        Act(a, MOVE, 0, 0, 0, 1);
        EngineLoop.Run(1);
        a.GetUnitAt(0).SetTargetPos(new Vector3(0, 0, -20));
        Act(a, H2H, 2);
        EngineLoop.Run(2);
        Unit u = a.GetUnitAt(0);
        Assert.Equal(StateID.UNIT_SID_ATTACK_APPROACH, u.GetCurrentStateID());
        Assert.Equal("run", u.GetAnimationName());
        // Approach speed must be about 10, taken as 8 to 12.
        Assert.InRange(u.GetVel().magnitude, 8f, 12f);
        Assert.True(Until(() => u.GetCurrentStateID() == StateID.UNIT_SID_ATTACK));
        Assert.Equal("attack", u.GetAnimationName());
        Vector3 enemy;
        u.GetEnemyPos(out enemy);
        // A dot product above 0.99 between forward and the direction to the enemy means facing it
        // within about 8 degrees.
        Assert.True(Vector3.Dot(u.GetTransform().forward, (enemy - u.GetPos()).normalized) > 0.99f);
        int frames = 0;
        // The condition counts frames, and the test turns them into seconds at 30 each; the limit
        // of 500 frames is about 16.7 s, beyond the 15 s upper bound.
        Assert.True(Until(() => { frames++; return u.GetCurrentStateID() == StateID.UNIT_SID_ESCAPE; }, 500));
        Assert.InRange(frames / 30f, 7.9f, 15.1f);
    }

    // B7: idle, follow (run or run_attack by the second action) and escape to a point within 5.
    [Fact]
    public void B7_SoldiersIdleFollowAndEscape()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        EngineLoop.Run(1);
        Assert.True(All(a, StateID.UNIT_SID_IDLE));
        // SHOOT as the second action makes followers play run_attack instead of run.
        a.SetAction(MOVE, SHOOT, 0, 0, 30, 3, 0);
        EngineLoop.Run(2);
        Unit u = a.GetUnitAt(1);
        Assert.Equal(StateID.UNIT_SID_FOLLOW, u.GetCurrentStateID());
        Assert.Equal("run_attack", u.GetAnimationName());
        // A follower's speed must stay within 0.5 to 2.5 times its commander's.
        float ratio = u.GetVel().magnitude / a.GetCommander().GetVel().magnitude;
        Assert.InRange(ratio, 0.5f, 2.5f);
        Act(a, IDLE);
        EngineLoop.Run(2);
        Assert.True(All(a, StateID.UNIT_SID_IDLE));

        // The enemy stands 8 units ahead of where the troop stopped, so melee starts at once; the
        // limit of 600 frames covers the wait for escape.
        Add(2, ESIDE.SIDE_RED, 0, a.GetPos().z + 8);
        Act(a, H2H, 2);
        Assert.True(Until(() => u.GetCurrentStateID() == StateID.UNIT_SID_ESCAPE, 600));
        EngineLoop.Run(1);
        // An escaping unit heads for a point within 5 of its troop at speed 3, checked to two
        // decimals.
        Assert.True(Flat(u.GetTargetPos() - a.GetPos()) <= 5f);
        Assert.Equal(3f, u.GetVel().magnitude, 2);
        Assert.Equal("run", u.GetAnimationName());
    }

    // B8: charge and trap knock soldiers back, a counter-charge only stuns; all go back to follow.
    [Fact]
    public void B8_SoldiersSufferHitsAndRecover()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Warrior b = Add(2, ESIDE.SIDE_RED, 0, 10);
        // Troop b is given an action and two frames first, so unit 0 has a settled position to
        // measure the knock-back from.
        Act(b, SHOOT, 1);
        EngineLoop.Run(2);
        Unit u = b.GetUnitAt(0);
        Vector3 hit = u.GetPos();
        // GA_TUJI knocks the unit away from troop 1 at z 0: its kick-back target lies 7 to 23
        // units off and at a greater z.
        Act(a, WarriorGroupAction.GA_TUJI, 2);
        EngineLoop.Run(1);
        Assert.Equal(StateID.UNIT_SID_SUFFER_TUJI, u.GetCurrentStateID());
        Assert.Equal("hit", u.GetAnimationName());
        Assert.InRange(Flat(u.GetKickBackTarget() - hit), 6.9f, 22.9f);
        Assert.True(u.GetKickBackTarget().z > hit.z);
        // The knock-back state must end within 12 frames.
        Assert.True(Until(() => u.GetCurrentStateID() != StateID.UNIT_SID_SUFFER_TUJI, 12));

        Act(a, WarriorGroupAction.GA_YINGJI, 2);
        EngineLoop.Run(1);
        Assert.Equal(StateID.UNIT_SID_SUFFER_YINGJI, u.GetCurrentStateID());
        Vector3 stunned = u.GetPos();
        // The stun still holds 18 frames after GA_YINGJI and ends within 6 more, that is between
        // 0.6 and 0.8 s at 30 frames a second.
        EngineLoop.Run(17);
        Assert.Equal(StateID.UNIT_SID_SUFFER_YINGJI, u.GetCurrentStateID());
        Assert.True(Until(() => u.GetCurrentStateID() != StateID.UNIT_SID_SUFFER_YINGJI, 6));

        Vector3 trap = b.GetPos() + new Vector3(-10, 0, 0), start = u.GetPos();
        // A GA_BACK order pointing 10 units to troop b's left sets the trap; units are pushed 5 to
        // 15 units, within about 25 degrees of the direction from the trap to the unit.
        b.SetAction(WarriorGroupAction.GA_BACK, WarriorGroupAction.GA_BACK, 0, trap.x, trap.z, 0.5f, 5);
        EngineLoop.Run(1);
        Assert.Equal(StateID.UNIT_SID_SUFFER_TRAP, u.GetCurrentStateID());
        Vector3 back = u.GetKickBackTarget() - start;
        Assert.InRange(Flat(back), 4.9f, 15.1f);
        Assert.True(Vector3.Angle(back, start - trap) < 25.5f);
        Assert.True(Until(() => u.GetCurrentStateID() == StateID.UNIT_SID_FOLLOW || u.GetCurrentStateID() == StateID.UNIT_SID_IDLE, 20));
    }

    // B9: casting soldiers take slots on a ring of 8, attack late in each period, or dance round it.
    [Fact]
    public void B9_CastingRingAttackAndDance()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        a.SetHP(30);
        Act(a, MOVE, 0, 0, 10, 1);
        EngineLoop.Run(2);
        // With IDLE as the second action, casting units attack late in each 3 s period: the first
        // attack comes 2.1 to 3.05 s in, 8 units from the troop centre.
        a.SetAction(WarriorGroupAction.GA_CASTING, IDLE, 0, 0, 0, 3, 0);
        Unit u = a.GetUnitAt(1);
        int frames = 0;
        Assert.True(Until(() => { frames++; return u.GetAnimationName() == "attack"; }, 120));
        Assert.InRange(frames / 30f, 2.1f, 3.05f);
        Assert.Equal(8f, Flat(u.GetPos() - a.GetPos()), 1);
        // Two points on a ring of radius 8 are at most 16 apart, so more than 15 means units 0 and
        // 1 sit at nearly opposite slots.
        Assert.True(Flat(u.GetPos() - a.GetUnitAt(0).GetPos()) > 15f);

        Warrior d = Add(2, ESIDE.SIDE_BLUE, 30, 0);
        Act(d, MOVE, 0, 30, 10, 1);
        EngineLoop.Run(2);
        // With MOVE as the second action the caster dances: once dancing starts, 30 frames turn it
        // 8 to 35 degrees round the centre while it keeps radius 8.
        d.SetAction(WarriorGroupAction.GA_CASTING, MOVE, 0, 0, 0, 3, 0);
        Unit dancer = d.GetUnitAt(0);
        Assert.True(Until(d.ShouldStartDancing, 60));
        EngineLoop.Run(30);
        Vector3 before = dancer.GetPos() - d.GetPos();
        EngineLoop.Run(30);
        Assert.Equal(8f, Flat(dancer.GetPos() - d.GetPos()), 0);
        Assert.InRange(Vector3.Angle(before, dancer.GetPos() - d.GetPos()), 8f, 35f);
    }

    // B9: a lone survivor still gets a slot on the ring.
    [Fact]
    public void B9_LoneCasterStaysOnTheRing()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        a.SetHP(25);
        Act(a, MOVE, 0, 0, 10, 1);
        EngineLoop.Run(2);
        Act(a, WarriorGroupAction.GA_CASTING, 0, 0, 0, 3);
        EngineLoop.Run(60);
        Assert.Equal(8f, Flat(a.GetUnitAt(0).GetPos() - a.GetPos()), 1);
    }

    // B10: the commander maps the troop action to its state; the assault dash eases to the target.
    [Fact]
    public void B10_CommanderFollowsTheTroopAction()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        Add(2, ESIDE.SIDE_RED, 0, 30);
        Unit c = a.GetCommander();
        // Each action is paired by index with the state the commander must be in one frame later;
        // GA_DIZZY leaves it idle.
        var cases = new[] { MOVE, H2H, SHOOT, WarriorGroupAction.GA_CASTING, WarriorGroupAction.GA_DIZZY };
        var states = new[] { StateID.UNIT_SID_MOVE, StateID.UNIT_SID_ATTACK, StateID.UNIT_SID_ATTACK_LONGDISTANCE, StateID.UNIT_SID_CASTING, StateID.UNIT_SID_IDLE };
        for (int i = 0; i < cases.Length; i++)
        {
            Act(a, cases[i], 2, 0, 0, 1);
            EngineLoop.Run(1);
            Assert.Equal(states[i], c.GetCurrentStateID());
        }
        // After these orders the commander still faces +z, toward troop 2 at (0,30), within a
        // degree.
        Assert.True(Vector3.Angle(c.GetTransform().forward, Vector3.forward) < 1f);

        var logs = new List<string>();
        // Log messages are captured to check that the assault state logs its enter and exit lines.
        Application.LogCallback log = (m, s, t) => logs.Add(m);
        Application.logMessageReceived += log;
        // After 40 frames of the assault dash, with distance 6, the animation scale is 3; the win
        // order ends it and resets the scale to 1, leaving the troop 4 to 7 short of troop 2's z
        // of 30.
        Act(a, WarriorGroupAction.GA_ASSAULT, 2, 0, 0, 1, 6);
        EngineLoop.Run(40);
        Assert.Equal(3f, c.GetAnimScale());
        Act(a, WarriorGroupAction.GA_WIN);
        EngineLoop.Run(1);
        Application.logMessageReceived -= log;
        Assert.Equal(StateID.UNIT_SID_WIN, c.GetCurrentStateID());
        Assert.Equal(1f, c.GetAnimScale());
        Assert.StartsWith("---Enter BOSSFSMStateAssault:", logs.Find(m => m.StartsWith("---Enter")));
        Assert.StartsWith("---Exit BOSSFSMStateAssault:", logs.Find(m => m.StartsWith("---Exit")));
        Assert.InRange(30 - a.GetPos().z, 4f, 7f);
    }

    // B11: a fixed NPC shoots while its commander does, ignores the unregistered win, and hides 0.4 s before its die clip ends.
    [Fact]
    public void B11_StaticNpcShootsAndHidesOnDeath()
    {
        // Form 2 is the single-slot formation and '_n' the StaticNPC entry.
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0, "_n", 2);
        Add(2, ESIDE.SIDE_RED, 0, 30);
        Unit u = a.GetUnitAt(0);
        Act(a, SHOOT, 2);
        EngineLoop.Run(2);
        Assert.Equal(StateID.UNIT_SID_ATTACK_LONGDISTANCE, u.GetCurrentStateID());
        Assert.Equal("longdist_attack", u.GetAnimationName());
        // With no state registered for GA_WIN, the NPC stays in its long-distance attack.
        Act(a, WarriorGroupAction.GA_WIN);
        EngineLoop.Run(2);
        Assert.Equal(StateID.UNIT_SID_ATTACK_LONGDISTANCE, u.GetCurrentStateID());

        Warrior b = Add(3, ESIDE.SIDE_BLUE, 20, 0, "_n", 2);
        b.SetHP(0);
        EngineLoop.Run(2);
        Assert.Equal(StateID.UNIT_SID_DEATH, b.GetUnitAt(0).GetCurrentStateID());
        // The model still shows 32 frames after death and is hidden at 36, a window of about 0.13
        // s at 30 frames a second.
        EngineLoop.Run(30);
        Assert.True(b.GetUnitAt(0).GetGameObject().activeSelf);
        EngineLoop.Run(4);
        Assert.False(b.GetUnitAt(0).GetGameObject().activeSelf);
    }

    // B12: a tower shows die01-03 as its troop's HP falls, the broken effect at height 20, and never turns.
    [Fact]
    public void B12_TowerShowsDamageStages()
    {
        Warrior t = Add(1, ESIDE.SIDE_BLUE, 5, 0, "_t", 2);
        Add(2, ESIDE.SIDE_RED, -20, 0);
        Unit u = t.GetUnitAt(0);
        Quaternion rot = u.GetTransform().rotation;
        Act(t, WarriorGroupAction.GA_TOWER_SHEJI, 2);
        EngineLoop.Run(2);
        Assert.Equal("longdist_attack", u.GetAnimationName());
        string[] stages = { "die01", "die02", "die03" };
        // HP 60, 30 and 1 out of 100 map to die01, die02 and die03 in turn, each two frames after
        // the change, while the tower keeps its shooting order.
        float[] hps = { 60, 30, 1 };
        for (int i = 0; i < 3; i++)
        {
            t.SetHP(hps[i]);
            EngineLoop.Run(2);
            Assert.Equal(stages[i], u.GetAnimationName());
        }
        // The broken effect sits at the tower's x/z raised to height 20, and the tower kept its
        // rotation and position although its target is off to its side.
        Assert.Equal(new Vector3(5, 20, 0), GameObject.Find("Fx_Scene_broken_T").transform.position);
        Assert.Equal(rot, u.GetTransform().rotation);
        Assert.Equal(new Vector3(5, 0, 0), u.GetPos());
    }

    // B12: a tower damaged while idle keeps its stage when it starts shooting: no second die01 or broken effect.
    [Fact]
    public void B12_TowerPlaysEachStageOnce()
    {
        Warrior t = Add(1, ESIDE.SIDE_BLUE, 5, 0, "_t", 2);
        Add(2, ESIDE.SIDE_RED, -20, 0);
        t.SetHP(60);
        EngineLoop.Run(2);
        Assert.Equal("die01", t.GetUnitAt(0).GetAnimationName());
        Act(t, WarriorGroupAction.GA_TOWER_SHEJI, 2);
        EngineLoop.Run(2);
        Assert.Equal("longdist_attack", t.GetUnitAt(0).GetAnimationName());
        // Exactly one broken effect exists after the idle damage and the later attack order.
        Assert.Single(new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(x => x.name == "Fx_Scene_broken_T"));
    }

    // B13: gates and walls show the same damage stages; a straight drop plays only the last.
    [Fact]
    public void B13_GateAndWallShowDamageStages()
    {
        Warrior d = Add(1, ESIDE.SIDE_RED, 0, 0, "_d", 2);
        // The wall flag makes the unit a StaticWall.
        Warrior w = Add(2, ESIDE.SIDE_RED, 10, 0, "_w", 2, true);
        Assert.IsType<StaticWall>(w.GetUnitAt(0));
        EngineLoop.Run(1);
        // Gate HP 50 shows die01 and then 20 shows die02, while the wall dropping straight to 1
        // goes to die03 without the earlier stages.
        d.SetHP(50);
        w.SetHP(1);
        EngineLoop.Run(1);
        Assert.Equal("die01", d.GetUnitAt(0).GetAnimationName());
        Assert.Equal("die03", w.GetUnitAt(0).GetAnimationName());
        d.SetHP(20);
        EngineLoop.Run(1);
        Assert.Equal("die02", d.GetUnitAt(0).GetAnimationName());
    }

    // B15: a retargeted bullet starts again from its new source.
    [Fact]
    public void B15_BulletRetargetsFromItsNewSource()
    {
        GameObject fx = new GameObject("fx");
        GameObject curve = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/Fx/curve"));
        BulletBase b = new BulletBase();
        // The bullet flies from the origin to (0,0,10) with fx as its effect object; after
        // SetNewTarget and SetTrackingBullet the effect must sit at the new source (3,0,0).
        b.SetBullet(Vector3.zero, new Vector3(0, 0, 10), 1, 1, fx, curve, null, null, false, 0, true);
        Transform src = new GameObject("src").transform, dst = new GameObject("dst").transform;
        src.position = new Vector3(3, 0, 0);
        dst.position = new Vector3(3, 0, 9);
        b.SetNewTarget(src, dst);
        b.SetTrackingBullet();
        Assert.Equal(src.position, fx.transform.position);
    }

    // B17: the thrower's trail follows Dummy, flies to the target after the throw event, hides, then respawns.
    [Fact]
    public void B17_ThrowerLoopsItsProjectile()
    {
        GameObject th = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/Thrower"));
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(0, 0, 20);
        // Two frames after the target is set, the trail is parked at the model's Dummy node.
        th.GetComponent<BulletThrow>().m_kTarget = target;
        EngineLoop.Run(2);
        GameObject trail = GameObject.Find("bullet(Clone)");
        Vector3 dummy = th.transform.Find("Model/Dummy").position;
        Assert.Equal(dummy, trail.transform.position);
        // The animation event starts the throw: 8 frames later the trail is between z 5 and 15 on
        // its way to z 20, then it hides within 0.5 of the target and reappears at Dummy.
        th.GetComponentInChildren<AnimationEventBroadcaster>().SendMessage("OnAnimationEvent");
        EngineLoop.Run(8);
        Assert.InRange(trail.transform.position.z, 5f, 15f);
        Assert.True(Until(() => !trail.activeSelf, 15));
        Assert.True(Flat(trail.transform.position - target.position) < 0.5f);
        Assert.True(Until(() => trail.activeSelf, 12));
        Assert.Equal(dummy, trail.transform.position);
    }

    // B17: a thrower whose model has no Dummy starts without an error (it has nothing to throw from).
    [Fact]
    public void B17_ThrowerWithoutDummyStartsWithoutError()
    {
        GameObject th = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/Thrower"));
        // Renaming Dummy leaves the model without that node; only logged exceptions are collected
        // for the check.
        th.transform.Find("Model/Dummy").name = "Hand";
        var errors = new List<string>();
        Application.LogCallback log = (m, s, t) => { if (t == LogType.Exception) errors.Add(m); };
        Application.logMessageReceived += log;
        EngineLoop.Run(2);
        Application.logMessageReceived -= log;
        Assert.Empty(errors);
    }

    // B18/B15: a volley of three bullets flies to the target; each hit effect ends after its hide time.
    [Fact]
    public void B18_MultiBulletFiresTheWholeVolley()
    {
        MultiBullet mb = new GameObject("mb").AddComponent<MultiBullet>();
        // Three bullets go from the origin to (0,0,10); 12 frames later the MultiBullet object
        // holds three children.
        mb.SetBullet(Vector3.zero, new Vector3(0, 0, 10), 1, 3, "Battle/Fx/bullet", "Battle/Fx/curve", "Battle/Fx/hit", 0, 0.2f, -10, 10, 1, 1, 3, 3, true, true);
        EngineLoop.Run(12);
        Assert.Equal(3, GameObject.Find("MultiBullet").transform.childCount);
        var hits = new List<GameObject>();
        Assert.True(Until(() =>
        {
            // Hit effects are found by object name, since nothing returns a reference to them.
            hits = new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(t => t.name == "hit").ConvertAll(t => t.gameObject);
            return hits.Count == 3;
        }, 40));
        Assert.All(hits, h => Assert.True(Flat(h.transform.position - new Vector3(0, 0, 10)) < 0.01f));
        EngineLoop.Run(40);
        // A destroyed Unity object compares equal to null, so this shows every hit effect was
        // destroyed.
        Assert.All(hits, h => Assert.True(h == null));
    }

    // B19: a chain waits for its delay, jumps to the nearest target first, ends after delay and duration, inactive, and is reused.
    [Fact]
    public void B19_ChainLightningJumpsAndIsReused()
    {
        Transform s = new GameObject("s").transform, near = new GameObject("n").transform, far = new GameObject("f").transform;
        near.position = new Vector3(5, 0, 0);
        far.position = new Vector3(50, 0, 0);
        // The pool hands out a chain for the prefab and settings; the same chain comes back at the
        // end once it has gone inactive.
        ChainControl ch = m_kBF.GetChainManager().get_free_chain("Battle/Fx/chain", 0.3f, 1, 0.5f, 0.5f, 0.1f, 2, 1, false);
        // Targets are listed far first, yet the first active bolt goes to near, so jumps are
        // ordered by distance.
        ch.SetPath(s, new List<Transform> { far, near });
        EngineLoop.Run(11);
        ChainLighting[] bolts = ch.GetComponentsInChildren<ChainLighting>(true);
        ChainLighting first = Array.Find(bolts, b => b.gameObject.activeSelf);
        Assert.Same(near, first.target);
        EngineLoop.Run(6);
        // Six frames after the bolt becomes active its line has no positions yet; 14 frames later
        // it ends 2 units above near.
        Assert.Equal(0, first.GetComponent<LineRenderer>().positionCount);
        EngineLoop.Run(14);
        LineRenderer line = first.GetComponent<LineRenderer>();
        Assert.Equal(near.position + Vector3.up * 2, line.GetPosition(line.positionCount - 1));
        EngineLoop.Run(11);
        Assert.False(first.gameObject.activeSelf);
        // The whole chain goes inactive within 90 frames and is then reused by the next request,
        // even one with all-zero settings.
        Assert.True(Until(() => !ch.gameObject.activeSelf, 90));
        Assert.Same(ch, m_kBF.GetChainManager().get_free_chain("Battle/Fx/chain", 0, 0, 0, 0, 0, 0, 0, false));
    }

    // B20: arrows fly a ballistic path, land on the ground, stay, then leave the mesh.
    [Fact]
    public void B20_ArrowsFlyLandAndExpire()
    {
        // UV set 0 and the texture setup are static and apply to the manager created next; the
        // 3000 passed here shows up as its material's render queue.
        ArrowManager.AddUV(0, Vector2.zero, Vector2.one, new Vector2(2, 0.2f), 0, 0.5f);
        ArrowManager.SetArrowTex("Battlefield/arrow_tex", "Unlit/Transparent", 3000);
        ArrowManager am = new GameObject("arrows").AddComponent<ArrowManager>();
        am.InitPool(10);
        Assert.Equal(3000, am.GetComponent<Renderer>().sharedMaterial.renderQueue);
        // The arrow starts at (0,2,0) and is aimed at (0,0,30); the test follows vertex 0 and the
        // midpoint of vertices 0 and 3.
        am.AddArrowAvatar(0, new Vector3(0, 2, 0), new Vector3(0, 0, 30), 20, 10);
        Mesh mesh = am.GetComponent<MeshFilter>().mesh;
        float top = 0;
        Assert.True(Until(() => { top = Mathf.Max(top, mesh.vertices[0].y); return mesh.vertices[0].z > 20; }, 60));
        // The highest point reached during flight must exceed the launch height of 2 by more than
        // 1, so the path arcs.
        Assert.True(top > 3);
        Func<Vector3> center = () => (mesh.vertices[0] + mesh.vertices[3]) / 2;
        // Landing is when the midpoint's height drops below 0.0005; the arrow lands 24 to 36 along
        // z, stays on the ground 10 frames, and then its vertices move to y -10.
        Assert.True(Until(() => center().y < 0.0005f, 30));
        Assert.Equal(0f, center().y, 3);
        Assert.InRange(center().z, 24f, 36f);
        EngineLoop.Run(10);
        Assert.Equal(0f, center().y, 3);
        Assert.True(Until(() => center().y == -10f, 10));
    }

    // B21: the spline arrow bends its middle node and rebuilds on the setters; a Bezier arrow's two middle nodes bend alike.
    [Fact]
    public void B21_SplineArrowFollowsItsEnds()
    {
        // Ends at the origin and (10,0,0) with bend 3 put the middle node at the midpoint raised
        // by 3, (5,3,0); moving the end to (20,0,0) with bend 1 gives (10,1,0).
        SplineArrow arrow = new SplineArrow(Vector3.zero, new Vector3(10, 0, 0), 3);
        Spline spline = GameObject.Find("SplineArrow").GetComponent<Spline>();
        Assert.NotNull(spline.GetComponent<SplineMesh>());
        Assert.Equal(new Vector3(5, 3, 0), spline.splineNodesArray[1].Position);
        arrow.SetEnd(new Vector3(20, 0, 0));
        arrow.SetBendingOffset(1);
        Assert.Equal(new Vector3(10, 1, 0), spline.splineNodesArray[1].Position);
        arrow.SetVisible(false);
        Assert.False(arrow.IsVisible());
        // Unity removes the object at the end of the frame, so one frame runs before the lookup.
        arrow.DestroySpline();
        EngineLoop.Run(1);
        Assert.Null(GameObject.Find("SplineArrow"));

        // In Bezier mode, with ends 9 apart, both middle nodes sit at height 2.
        new SplineArrow(Vector3.zero, new Vector3(9, 0, 0), 3, SplineArrow.Axis.e_YAxis, 1, 1, Spline.InterpolationMode.Bezier);
        List<SplineNode> nodes = GameObject.Find("SplineArrow").GetComponent<Spline>().splineNodesArray;
        Assert.Equal(2f, nodes[1].Position.y, 3);
        Assert.Equal(2f, nodes[2].Position.y, 3);
    }

    // B22: a removed troop's models go back to the pool and serve the next troop.
    [Fact]
    public void B22_ModelsAreReusedFromThePool()
    {
        Warrior a = Add(1, ESIDE.SIDE_BLUE, 0, 0);
        GameObject model = a.GetUnitAt(2).GetGameObject();
        // Removing troop 1 returns its models to the pool inactive; the next troop of the same
        // type takes the same object, active and detached from the pool parent.
        m_kWarriors.RemoveWarrior(1);
        Assert.False(model.activeSelf);
        Warrior b = Add(2, ESIDE.SIDE_BLUE, 10, 0);
        Assert.Same(model, b.GetUnitAt(2).GetGameObject());
        Assert.True(model.activeSelf);
        Assert.Null(model.transform.parent);
        // After RelaseResource and one frame, no ResourcePool object is left.
        m_kWarriors.RelaseResource();
        EngineLoop.Run(1);
        Assert.Null(GameObject.Find("ResourcePool"));
    }

    // B22: an effect returned to the pool comes back active when asked for by the same name.
    [Fact]
    public void B22_EffectsAreReusedActive()
    {
        // The pool is keyed by resource path; an effect returned inactive comes back as the same
        // object, active again.
        BattleResourcePool pool = new BattleResourcePool();
        GameObject hit = pool.get_res_from_pool<GameObject>("Battle/Fx/hit");
        pool.return_res_to_pool(new BattleResourcePool.PairInfo("Battle/Fx/hit", hit));
        Assert.False(hit.activeSelf);
        Assert.Same(hit, pool.get_res_from_pool<GameObject>("Battle/Fx/hit"));
        Assert.True(hit.activeSelf);
    }

    // B23: the extra-skill popup is tall for Chinese and Japanese, else wide, and destroyed after 1.5 s.
    [Fact]
    public void B23_ExtraSkillPopupSizesAndExpires()
    {
        UIExtraSkillEffect fx = new GameObject("popup").AddComponent<UIExtraSkillEffect>();
        fx.m_kSkillName = new GameObject("name").AddComponent<UITexture>();
        fx.m_kSkillName.transform.parent = fx.transform;
        fx.Init(1);
        // The expected scale depends on the configured language.
        GameCfgManager.RegionLanguage lang = Singleton<GameCfgManager>.Instance().Language;
        bool tall = lang == GameCfgManager.RegionLanguage.SimpleChinese || lang == GameCfgManager.RegionLanguage.TraditionalChinese
            || lang == GameCfgManager.RegionLanguage.Japanese;
        Assert.Equal(tall ? new Vector3(240, 460, 1) : new Vector3(460, 240, 1), fx.m_kSkillName.transform.localScale);
        // 44 frames is about 1.47 s and 46 about 1.53 s at 30 frames a second, which brackets the
        // 1.5 s lifetime; the Unity null check detects destruction.
        EngineLoop.Run(44);
        Assert.True(fx != null);
        EngineLoop.Run(2);
        Assert.True(fx == null);
    }

    // Acceptance: a script builds both sides, moves, fights, kills, wins and ends the battle; the poses follow.
    [Fact]
    public void Lua_ScriptRunsTheBattle()
    {
        BattleWarriors ws = LuaBattle();
        // The script's troops are 21, 22 and 23 on one side and 11, 12 and 13 on the other; 21 is
        // MT_QIANG, 22 MT_GONG and 23 MT_QI.
        Warrior spear = ws.GetWarriorByGlobalID(21), foe = ws.GetWarriorByGlobalID(11), archers = ws.GetWarriorByGlobalID(22);
        Assert.Equal(new[] { EMILITYPE.MT_QIANG, EMILITYPE.MT_GONG, EMILITYPE.MT_QI }, new[] { spear.GetMilitype(), archers.GetMilitype(), ws.GetWarriorByGlobalID(23).GetMilitype() });
        // Arguments follow Act's order (id, both actions, target, x, z, time), so troop 21 moves
        // to (20,22) within 1 s.
        Lua("call", "SetWarriorAction", 21, (int)MOVE, (int)MOVE, 0, 20, 22, 1);
        EngineLoop.Run(2);
        Assert.True(All(spear, StateID.UNIT_SID_FOLLOW));
        EngineLoop.Run(40);
        List<object> poses = new List<object>(Lua("poses"));
        // Poses are flat id, x, z triples, so the coordinates follow the id's index.
        int i = poses.FindIndex(o => Convert.ToInt32(o) == 21);
        Assert.Equal(new[] { 20.0, 22.0 }, new[] { Math.Round(Convert.ToDouble(poses[i + 1]), 2), Math.Round(Convert.ToDouble(poses[i + 2]), 2) });

        Lua("call", "SetWarriorAction", 21, (int)H2H, (int)H2H, 11);
        Lua("call", "SetWarriorAction", 22, (int)SHOOT, (int)SHOOT, 12);
        Assert.True(Until(() => spear.GetUnitAt(0).GetCurrentStateID() == StateID.UNIT_SID_ATTACK));
        Assert.True(All(archers, StateID.UNIT_SID_ATTACK_LONGDISTANCE));
        Lua("call", "SetWarriorHP", 11, 0);
        EngineLoop.Run(2);
        Assert.Equal(StateID.UNIT_SID_DEATH, foe.GetCommander().GetCurrentStateID());
        Assert.True(All(foe, StateID.UNIT_SID_DEATH));
        Lua("call", "SetBattleWin");
        EngineLoop.Run(2);
        Assert.True(All(spear, StateID.UNIT_SID_WIN));
        Lua("call", "RemoveWarrior", 13);
        // Five troops remain after 13 is removed, and 5 × 3 gives 15 pose values; troop 11 is dead
        // but not yet released.
        Assert.Equal(15, Lua("poses").Length);
        Lua("call", "EndBattlefield");
        EngineLoop.Run(1);
        Assert.Null(Game.Instance().GetBattlefield());
    }

    // B16: Lua's bullets fly point to point, troop to troop (following the target) and on the ground.
    [Fact]
    public void B16_BulletsFromLua()
    {
        BattleWarriors ws = LuaBattle();
        object[] r = Lua("bullets");
        // The script returns the three bullets, named b1, b2 and b3.
        GameObject point = (GameObject)r[0], tracked = (GameObject)r[1], ground = (GameObject)r[2];
        Assert.Equal(new[] { "b1", "b2", "b3" }, new[] { point.name, tracked.name, ground.name });
        // Troop 11 moves toward (0,30) within 0.5 s, so the tracked bullet must follow a moving
        // target and hit at the troop's new position.
        Lua("call", "SetWarriorAction", 11, (int)MOVE, (int)MOVE, 0, 0, 30, 0.5f);
        EngineLoop.Run(15);
        // After 15 frames the point bullet is near (0,0,5), midway along its path, at height 2.
        Assert.True(Flat(point.transform.position - new Vector3(0, 0, 5)) < 0.4f);
        Assert.Equal(2f, point.transform.position.y, 1);
        // Unity null checks show all three bullets destroyed within 20 more frames.
        Assert.True(Until(() => point == null && tracked == null && ground == null, 20));
        var hits = new List<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>()).FindAll(t => t.name == "hit");
        Assert.Contains(hits, h => Flat(h.position - new Vector3(0, 0, 10)) < 0.01f);
        Assert.Contains(hits, h => Flat(h.position - ws.GetWarriorByGlobalID(11).GetPos()) < 0.01f);
    }

    // B19: Lua's chain jumps from troop 21 to the nearer target with the displacement and width its function gives.
    [Fact]
    public void B19_ChainFromLua()
    {
        BattleWarriors ws = LuaBattle();
        ChainControl chain = (ChainControl)Lua("chain")[0];
        ChainLighting bolt = null;
        // The assignment inside the condition keeps the first bolt that has a target once one
        // appears.
        Assert.True(Until(() => (bolt = Array.Find(chain.GetComponentsInChildren<ChainLighting>(), b => b.target != null)) != null, 20));
        // The bolt goes to troop 11's commander, with the displacement 3 and line width 1 that the
        // script's function gives.
        Assert.Same(ws.GetWarriorByGlobalID(11).GetCommander().GetTransform(), bolt.target);
        Assert.Equal(3f, bolt.displacement, 3);
        Assert.Equal(1f, bolt.GetComponent<LineRenderer>().startWidth, 3);
        Assert.True(Until(() => !chain.gameObject.activeSelf, 90));
    }

    // B15: a bullet with a buff sends it to Lua as event 1 when it lands.
    [Fact]
    public void B15_BulletSendsItsBuffOnArrival()
    {
        LuaBattle();
        // BulletBase is created with new, so the test moves it itself by calling Update in each
        // check until the script's buff list fills.
        BulletBase b = new BulletBase();
        b.SetBullet(Vector3.zero, new Vector3(0, 0, 5), 0.3f, 1, "Battle/Fx/bullet", "Battle/Fx/curve", "Battle/Fx/hit", null, true, 7, true);
        Assert.True(Until(() => { b.Update(); return Lua("buffs").Length > 0; }, 20));
        Assert.Equal(7, Convert.ToInt32(Lua("buffs")[0]));
    }
}
