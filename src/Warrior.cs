/*
 * A troop on the battlefield: an invisible commander (a BOSS unit at the troop position, whose
 * state follows the troop action) and the soldiers, towers, gates or walls of its formation, each
 * loaded from the model its formation slot names. The action, its target and the HP come from the
 * battle logic; soldiers die from the back as the HP falls. Archers loose arrows at their target.
 */
using UnityEngine;
using System.Collections.Generic;
using Geometries;
using ResourcePaths;

public class Warrior
{
    /// <summary>
    /// Shared by every Warrior and created by the first constructor that finds it null. Models that
    /// ReleaseResource hands back stay here for later troops until ClearFlag drops the pool.
    /// </summary>
    private static BattleResourcePool s_kResourcePool;

    /// <summary>
    /// The point the troop aims at. RefreshAttackEnemy sets it, and Update refreshes it from the
    /// target troop while hand-to-hand or shooting; OnFrameEnd sends arrows here.
    /// </summary>
    public Vector3 m_kAttackPos;

    private EMILITYPE m_eMiliType;
    private float m_fCurHP;
    private float m_fMaxHP;
    private float m_fScale;
    private Vector3 m_kStartPos;
    private Quaternion m_kStartRot;
    private BOSS m_kCommander;
    /// <summary>
    /// m_kUnits and m_kUnitRes are parallel lists: entry i of m_kUnitRes is the path unit i was
    /// loaded from, or empty for a bare GameObject. ReleaseResource uses that pairing to choose
    /// between pooling and destroying.
    /// </summary>
    private List<Unit> m_kUnits = new List<Unit>();
    private List<string> m_kUnitRes = new List<string>();
    private Vector3[] m_kDefaultFormation;
    /// <summary>
    /// The formation that placement reads. The constructor makes it non-empty and SetFormation
    /// never assigns a null or empty array, so the index i % Length used on it is always valid.
    /// </summary>
    private Vector3[] m_kFormation;
    private bool m_bLockFormation;
    private Quaternion m_kLockRot;
    /// <summary>
    /// Indices of dead soldiers whose slot GetAvailableUnit has already handed out. Each
    /// UpdateFormationPosition empties it.
    /// </summary>
    private HashSet<int> m_kTakenSlots = new HashSet<int>();
    private AttackTargetMgr m_kAttackTargetMgr;

    private WarriorGroupAction m_eAction = WarriorGroupAction.GA_IDLE;
    private WarriorGroupAction m_eSecondAction = WarriorGroupAction.GA_IDLE;
    private int m_nAssaultTarget;
    private float m_fAssaultTime;
    private float m_fAssaultOffset;
    private float m_fCastingPeriod = 3f;
    private bool m_bDancing;
    /// <summary>
    /// The number of soldiers reported ready to dance; ShouldStartDancing compares it with the
    /// alive count.
    /// </summary>
    private int m_nReadyDancingCount;

    private bool m_bPause;
    /// <summary>
    /// Once this is set, Update returns false and ticks nothing. m_bPause instead keeps Update
    /// returning true without ticking.
    /// </summary>
    private bool m_bReadyRelease;

    private int m_nArrowCount;
    private float m_fNextArrowTime;
    /// <summary>
    /// These arrow settings are copied only from formation slot 0 in the constructor and drive
    /// every volley in OnFrameEnd.
    /// </summary>
    private float m_fAttackHeight;
    private float m_fArrowSpeed;
    private float m_fArrowG;
    private int m_nArrowID;

    private AudioSource m_kAudio;
    private bool m_bAudioOn;

    public int GlobalID { get; private set; }
    public ESIDE Side { get; private set; }
    public bool IsInitialized { get; private set; }

    public Warrior(int gid, ESIDE side, float x, float z, float curHP, float maxHP, int form_id, EMILITYPE militype,
        int grid_id, bool is_self, int tech_level, bool is_wall, string form_key, float scale)
    {
        GlobalID = gid;
        Side = side;
        m_eMiliType = militype;
        m_fCurHP = curHP;
        m_fMaxHP = maxHP;
        // A scale of zero or below falls back to 1, so slot offsets and model sizes are not
        // collapsed or mirrored.
        m_fScale = scale > 0 ? scale : 1f;
        m_kStartPos = new Vector3(x, 0, z);
        // The red side is turned 180 degrees about Y, so a slot offset of (1,0,2) lands at start +
        // (-1,0,-2) in GetSlotPos.
        m_kStartRot = side == ESIDE.SIDE_RED ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;

        BattleFormationManager kForms = Game.Instance().GetBattlefield().GetFormationManager();
        m_kDefaultFormation = kForms.GetFormation(form_id);
        // A missing or empty formation becomes a single slot at the centre, so the later modulo by
        // Length never divides by zero.
        if (m_kDefaultFormation == null || m_kDefaultFormation.Length == 0)
        {
            m_kDefaultFormation = new Vector3[] { Vector3.zero };
        }
        m_kFormation = m_kDefaultFormation;

        // The commander exists before any unit is built, and its GameObject also carries the
        // looping action audio.
        m_kCommander = new BOSS(new GameObject("Commander_" + gid), this, -1, militype);
        m_kAudio = m_kCommander.GetGameObject().AddComponent<AudioSource>();
        m_kAudio.loop = true;
        m_kAttackTargetMgr = new AttackTargetMgr(this);

        if (s_kResourcePool == null)
        {
            s_kResourcePool = new BattleResourcePool();
        }
        // The unit count comes from GetFormationCount, not from the offset array, and positions
        // wrap by modulo. For example, 12 units with 4 offsets put unit 5 on offset 1.
        int nCount = kForms.GetFormationCount(form_id);
        for (int i = 0; i < nCount; i++)
        {
            string strRes = string.Empty, strAI = string.Empty, strMat = string.Empty, strTex = string.Empty;
            float fHeight = 0, fSpeed = 0, fG = 0;
            bool bNeedLoad = false, bCombine = false, bShadow = false;
            int nArrowID = 0;
            kForms.GetModelDetail(form_id, i, form_key, ref strRes, ref strAI, ref fHeight, ref fSpeed, ref fG,
                ref bNeedLoad, ref bCombine, ref strMat, ref strTex, ref nArrowID, ref bShadow);
            if (i == 0)
            {
                m_fAttackHeight = fHeight;
                m_fArrowSpeed = fSpeed;
                m_fArrowG = fG;
                m_nArrowID = nArrowID;
            }

            // Loading order: a pooled warrior first, then a resource loaded through the pool, else
            // an empty GameObject. bNullModel is true only when the path itself was empty, so a
            // failed load still counts as a model for StaticArrowNPC.
            bool bNullModel = string.IsNullOrEmpty(strRes);
            GameObject kGo = bNullModel ? null : s_kResourcePool.get_warrior_from_pool(strRes);
            if (kGo == null && !bNullModel)
            {
                kGo = s_kResourcePool.get_res_from_pool<GameObject>(strRes);
            }
            if (kGo == null)
            {
                kGo = new GameObject("Unit_" + gid + "_" + i);
                // Clearing the path makes ReleaseResource destroy this placeholder rather than
                // pool it under a path it was not loaded from.
                strRes = string.Empty;
            }
            // Detached to the scene root whatever parent it had in the pool, so localScale is the
            // world scale.
            kGo.transform.parent = null;
            kGo.transform.localScale = Vector3.one * m_fScale;
            // A wall troop ignores the slot's AI name; unit i is always added together with its
            // path at the same index.
            m_kUnits.Add(_CreateUnit(is_wall ? "StaticWall" : strAI, kGo, i, bNullModel));
            m_kUnitRes.Add(strRes);
        }
        // Registration and IsInitialized come last, after every unit exists.
        kForms.RegisterWarrior(side, this);
        IsInitialized = true;
    }

    private Unit _CreateUnit(string strAI, GameObject kGo, int nIndex, bool bNullModel)
    {
        // An empty or unknown AI name falls through to a plain NPC.
        switch (strAI)
        {
            case "StaticNPC":
                return new StaticNPC(kGo, this, nIndex, m_eMiliType);
            case "StaticArrowNPC":
                return new StaticArrowNPC(kGo, this, nIndex, m_eMiliType, bNullModel, true);
            case "StaticDoor":
                return new StaticDoor(kGo, this, nIndex, m_eMiliType, true);
            case "StaticWall":
                return new StaticWall(kGo, this, nIndex, m_eMiliType, true);
            default:
                return new NPC(kGo, this, nIndex, m_eMiliType);
        }
    }

    // Frees the models kept for reuse between battles.
    public static void ClearFlag()
    {
        if (s_kResourcePool != null)
        {
            // Destroys the scene object found by the name ResourcePool and forgets the pool. The
            // next Warrior constructor builds a new one, and ReleaseResource destroys models while
            // the pool is null.
            GameObject.Destroy(GameObject.Find("ResourcePool"));
            s_kResourcePool = null;
        }
    }

    /// <summary>
    /// Returns false once release has been requested, telling the caller to stop; while paused it
    /// returns true without ticking anything. The attack point is refreshed before the commander
    /// and units tick, so they see the target's current position.
    /// </summary>
    public bool Update(float fDelta)
    {
        if (m_bReadyRelease)
        {
            return false;
        }
        if (m_bPause)
        {
            return true;
        }
        Vector3 kTargetPos;
        if ((IsHand2HandAttacking() || IsShotting()) && GetTargetWarriorPos(out kTargetPos))
        {
            m_kAttackPos = kTargetPos;
        }
        m_kCommander.Update(fDelta);
        for (int i = 0; i < m_kUnits.Count; i++)
        {
            m_kUnits[i].Update(fDelta);
        }
        return true;
    }

    public void ReadyReleaseResource()
    {
        m_bReadyRelease = true;
    }

    /// <summary>
    /// Clears targets and unregisters first, then disposes of the unit models, and destroys the
    /// commander last. Destroying the commander's GameObject also destroys the AudioSource added to
    /// it.
    /// </summary>
    public void ReleaseResource()
    {
        m_kAttackTargetMgr.Clear();
        Battlefield kBF = Game.Instance().GetBattlefield();
        if (kBF != null)
        {
            kBF.GetFormationManager().UnregisterWarrior(Side, this);
        }
        for (int i = 0; i < m_kUnits.Count; i++)
        {
            GameObject kGo = m_kUnits[i].GetGameObject();
            // Placeholders without a path, and every model once ClearFlag has dropped the pool,
            // are destroyed instead of pooled.
            if (string.IsNullOrEmpty(m_kUnitRes[i]) || s_kResourcePool == null)
            {
                GameObject.Destroy(kGo);
            }
            else
            {
                s_kResourcePool.return_warrior_to_pool(m_kUnitRes[i], kGo);
            }
        }
        m_kUnits.Clear();
        GameObject.Destroy(m_kCommander.GetGameObject());
    }

    public void Pause() { m_bPause = true; }
    public void Resume() { m_bPause = false; }
    public void PauseAnimation() { _PauseAnimation(true); }
    public void ResumeAnimation() { _PauseAnimation(false); }

    private void _PauseAnimation(bool bPause)
    {
        m_kCommander.PauseAnimation(bPause);
        foreach (Unit kUnit in m_kUnits)
        {
            kUnit.PauseAnimation(bPause);
        }
    }

    /// <summary>
    /// Both actions take the same value here; the seven-argument overload then overwrites the
    /// second.
    /// </summary>
    public void SetAction(WarriorGroupAction eAction)
    {
        m_eAction = eAction;
        m_eSecondAction = eAction;
        _UpdateActionAudio();
    }

    /// <summary>
    /// An action with its parameters:
    /// GA_MOVE: go to (x, z) in fTime seconds; the second action picks run (GA_MOVE) or run_attack (GA_GONGBING_SHEJI).
    /// Hand-to-hand and shooting actions: attack troop nTarget; GA_TUJI and GA_YINGJI also knock its soldiers back.
    /// GA_SUFFER_TUJI: this troop's soldiers are knocked back by troop nTarget.
    /// GA_BACK: a trap at (x, z) throws this troop's soldiers back fDist over fTime seconds.
    /// GA_ASSAULT: dash at troop nTarget in fTime seconds, stopping fDist short of it.
    /// GA_CASTING: cast with a period of fTime seconds; with a second action GA_MOVE the soldiers dance round the troop.
    /// </summary>
    public void SetAction(WarriorGroupAction eAction, WarriorGroupAction eSecond, int nTarget, float x, float z, float fTime, float fDist)
    {
        // This runs first so that m_eAction is already set when the default branch tests
        // IsHand2HandAttacking and IsShotting.
        SetAction(eAction);
        m_eSecondAction = eSecond;
        // The target is looked up for every action and is null when no troop has that ID; only the
        // branches that use it check for null.
        Warrior kTarget = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(nTarget);
        switch (eAction)
        {
            case WarriorGroupAction.GA_MOVE:
                Vector3 kDest = new Vector3(x, 0, z);
                m_kCommander.SetTargetPos(kDest);
                // The velocity is the displacement divided by the time, with the time floored at
                // 0.01 s. Moving 10 units in 2 s gives a speed of 5, and a time of 0 gives
                // displacement × 100 instead of a division by zero.
                m_kCommander.SetVel((kDest - GetPos()) / Mathf.Max(fTime, 0.01f));
                break;
            case WarriorGroupAction.GA_SUFFER_TUJI:
                if (kTarget != null)
                {
                    _Suffer(StateID.UNIT_SID_SUFFER_TUJI, kTarget.GetPos(), fTime, fDist);
                }
                break;
            case WarriorGroupAction.GA_BACK:
                _Suffer(StateID.UNIT_SID_SUFFER_TRAP, new Vector3(x, 0, z), fTime, fDist);
                break;
            case WarriorGroupAction.GA_ASSAULT:
                m_nAssaultTarget = nTarget;
                m_fAssaultTime = fTime;
                m_fAssaultOffset = fDist;
                break;
            case WarriorGroupAction.GA_CASTING:
                m_fCastingPeriod = fTime;
                // The soldiers dance only when the second action is GA_MOVE; any other second
                // action turns dancing off.
                m_bDancing = eSecond == WarriorGroupAction.GA_MOVE;
                break;
            default:
                // Other actions only record the action unless they are hand-to-hand or shooting at
                // a troop that exists.
                if (kTarget != null && (IsHand2HandAttacking() || IsShotting()))
                {
                    m_kAttackTargetMgr.SetTargetWarrior(nTarget);
                    RefreshAttackEnemy(kTarget.GetPos());
                    if (eAction == WarriorGroupAction.GA_TUJI)
                    {
                        // The target troop is pushed away from this troop's current position.
                        kTarget._Suffer(StateID.UNIT_SID_SUFFER_TUJI, GetPos(), fTime, fDist);
                    }
                    else if (eAction == WarriorGroupAction.GA_YINGJI)
                    {
                        kTarget._Suffer(StateID.UNIT_SID_SUFFER_YINGJI, GetPos(), fTime, fDist);
                    }
                }
                break;
        }
    }

    private void _Suffer(StateID eType, Vector3 kFrom, float fTime, float fDist)
    {
        foreach (Unit kUnit in m_kUnits)
        {
            // Each soldier is pushed along the line from kFrom through itself, and a time of zero
            // or below becomes 0.5 s.
            kUnit.SetSufferParams(kUnit.GetPos() - kFrom, fTime > 0 ? fTime : 0.5f, fDist);
            // Each flag is set from an equality test, so exactly one of the three is true for
            // these three types and the others are cleared.
            kUnit.SetSufferTuji(eType == StateID.UNIT_SID_SUFFER_TUJI);
            kUnit.SetSufferYingji(eType == StateID.UNIT_SID_SUFFER_YINGJI);
            kUnit.SetSufferTrap(eType == StateID.UNIT_SID_SUFFER_TRAP);
        }
    }

    // Soldiers die from the back of the formation until the alive share matches the HP share.
    public void SetHP(float fHP)
    {
        m_fCurHP = Mathf.Clamp(fHP, 0, m_fMaxHP);
        // Worked case: with 10 units and HP at 35 of 100, the ratio is 0.35, and 3.5 rounds up to
        // 4 survivors. The loop walks from index 9 down, skipping the dead, until 4 remain;
        // raising the HP never revives anyone.
        int nAlive = Mathf.CeilToInt(m_kUnits.Count * GetCurHPRatio());
        for (int i = m_kUnits.Count - 1; i >= 0 && GetAliveCount() > nAlive; i--)
        {
            if (!m_kUnits[i].GetDeath())
            {
                m_kUnits[i].SetDeath(true);
                // The per-soldier death message is broadcast only outside multiplayer.
                if (!Game.Instance().GetBattlefield().IsMultiPlayer())
                {
                    MessageHelper.Broadcast<int, int>(MessageName.MN_SoldireDead, GlobalID, i);
                }
            }
        }
    }

    public float GetCurHPRatio()
    {
        // A max HP of zero or below gives a ratio of 0.
        return m_fMaxHP > 0 ? m_fCurHP / m_fMaxHP : 0f;
    }

    public WarriorGroupAction GetAction() { return m_eAction; }
    public WarriorGroupAction GetSecondAction() { return m_eSecondAction; }
    public EMILITYPE GetMilitype() { return m_eMiliType; }

    /// <summary>
    /// A troop counts as dead through either the action or the HP, whichever comes first.
    /// </summary>
    public bool IsDead() { return m_eAction == WarriorGroupAction.GA_DEAD || m_fCurHP <= 0; }
    public bool IsWin() { return m_eAction == WarriorGroupAction.GA_WIN; }
    public bool IsMoving() { return m_eAction == WarriorGroupAction.GA_MOVE; }
    public bool IsAssaulting() { return m_eAction == WarriorGroupAction.GA_ASSAULT; }
    public bool IsCasting() { return m_eAction == WarriorGroupAction.GA_CASTING; }
    public bool IsDizzy() { return m_eAction == WarriorGroupAction.GA_DIZZY; }
    public bool IsIdle() { return m_eAction == WarriorGroupAction.GA_IDLE || m_eAction == WarriorGroupAction.GA_NONE; }

    public bool IsHand2HandAttacking()
    {
        return m_eAction == WarriorGroupAction.GA_HAND2HAND_ATTACK || m_eAction == WarriorGroupAction.GA_TUJI
            || m_eAction == WarriorGroupAction.GA_YINGJI;
    }

    public bool IsShotting()
    {
        return m_eAction == WarriorGroupAction.GA_GONGBING_SHEJI || m_eAction == WarriorGroupAction.GA_TOWER_SHEJI
            || m_eAction == WarriorGroupAction.GA_TURRET_SHEJI || m_eAction == WarriorGroupAction.GA_QIANGJIAN
            || m_eAction == WarriorGroupAction.GA_GUANSHE;
    }

    public Unit GetCommander() { return m_kCommander; }
    public Vector3 GetCommanderRot() { return m_kCommander.GetTransform().forward; }
    public Vector3 GetPos() { return m_kCommander.GetPos(); }
    public float GetPosX() { return GetPos().x; }
    public float GetPosZ() { return GetPos().z; }
    public Quaternion GetStartRotation() { return m_kStartRot; }
    public int GetUnitCount() { return m_kUnits.Count; }
    public Unit GetUnitAt(int nIndex) { return m_kUnits[nIndex]; }

    /// <summary>
    /// A negative index means the commander's place. Slots use the start position and rotation, not
    /// the commander's current ones.
    /// </summary>
    public Vector3 GetSlotPos(int nIndex)
    {
        if (nIndex < 0)
        {
            return m_kStartPos;
        }
        return m_kStartPos + m_kStartRot * (m_kFormation[nIndex % m_kFormation.Length] * m_fScale);
    }

    public int GetAliveCount()
    {
        int nCount = 0;
        foreach (Unit kUnit in m_kUnits)
        {
            if (!kUnit.GetDeath())
            {
                nCount++;
            }
        }
        return nCount;
    }

    // The place of a soldier among the alive ones.
    public int GetAliveUnitIndex(int nIndex)
    {
        int nAlive = 0;
        // Counts the living units before nIndex. With 5 units and unit 1 dead, index 4 gives 3.
        for (int i = 0; i < nIndex && i < m_kUnits.Count; i++)
        {
            if (!m_kUnits[i].GetDeath())
            {
                nAlive++;
            }
        }
        return nAlive;
    }

    // Formation: soldiers stand at their slot offsets around the commander (or, with bUseTarget, around
    // where it is going), turned with it unless the formation is locked.
    public void UpdateFormationPosition(bool bUseTarget)
    {
        Vector3 kCenter = bUseTarget ? m_kCommander.GetTargetPos() : m_kCommander.GetPos();
        // While locked, soldiers keep the rotation captured by LockFormation even if the commander
        // turns.
        Quaternion kRot = m_bLockFormation ? m_kLockRot : m_kCommander.GetTransform().rotation;
        for (int i = 0; i < m_kUnits.Count; i++)
        {
            if (!m_kUnits[i].GetDeath())
            {
                // Dead soldiers keep their last target position, which GetAvailableUnit later
                // hands out as a free slot.
                m_kUnits[i].SetTargetPos(kCenter + kRot * (m_kFormation[i % m_kFormation.Length] * m_fScale));
            }
        }
        // Emptying the set lets each dead slot be claimed once again after every formation update.
        m_kTakenSlots.Clear();
    }

    public void SetFormation(Vector3[] kFormation)
    {
        if (kFormation != null && kFormation.Length > 0)
        {
            m_kFormation = kFormation;
        }
    }

    public void RestoreFormation() { m_kFormation = m_kDefaultFormation; }

    public void LockFormation()
    {
        m_bLockFormation = true;
        m_kLockRot = m_kCommander.GetTransform().rotation;
    }

    public void UnLockFormation() { m_bLockFormation = false; }

    public void ForceArrive()
    {
        // Stops the commander and aims every living soldier at its slot around the current
        // position rather than the destination.
        m_kCommander.SetVel(Vector3.zero);
        UpdateFormationPosition(false);
    }

    // A soldier may take the slot of a fallen companion once.
    public bool GetAvailableUnit(ref Vector3 kPos)
    {
        for (int i = 0; i < m_kUnits.Count; i++)
        {
            // HashSet.Add returns false for a slot already taken, so this picks the first dead
            // slot not yet claimed since the last formation update.
            if (m_kUnits[i].GetDeath() && m_kTakenSlots.Add(i))
            {
                kPos = m_kUnits[i].GetTargetPos();
                return true;
            }
        }
        return false;
    }

    public void RefreshAttackEnemy(Vector3 kEnemyPos)
    {
        m_kAttackPos = kEnemyPos;
        // Also turns the commander to face the enemy.
        m_kCommander.ForceRot(kEnemyPos - GetPos());
    }

    public bool GetTargetWarriorPos(out Vector3 kPos)
    {
        // The target ID comes from the attack target manager; the method returns false, with a
        // zero vector, when no troop has that ID.
        Warrior kTarget = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(m_kAttackTargetMgr.GetTargetWarrior());
        kPos = kTarget != null ? kTarget.GetPos() : Vector3.zero;
        return kTarget != null;
    }

    public bool GetUnitAttackTarget(int nUnit, out Vector3 kPos)
    {
        return m_kAttackTargetMgr.GetUnitAttackTarget(nUnit, out kPos);
    }

    public float GetAssaultTime() { return m_fAssaultTime; }
    public int GetAssaultTargetId() { return m_nAssaultTarget; }
    public float GetAssualtOffset() { return m_fAssaultOffset; }
    public void ResetVelAfterAssault() { m_kCommander.SetVel(Vector3.zero); }

    public float GetCastingPeriod() { return m_fCastingPeriod; }
    public bool IsDancing() { return m_bDancing; }
    public void ResetReadyDancingCount() { m_nReadyDancingCount = 0; }
    public void IncreaseReadyDancingCount() { m_nReadyDancingCount++; }
    /// <summary>
    /// With no living soldiers, 0 &gt;= 0 makes this true at once.
    /// </summary>
    public bool ShouldStartDancing() { return m_nReadyDancingCount >= GetAliveCount(); }

    public void SetFadeType(FadeBlackCtrl.FadeOP eType)
    {
        foreach (Unit kUnit in m_kUnits)
        {
            GameObject kGo = kUnit.GetGameObject();
            // An existing fade component is reused, so repeated calls add only one per model.
            FadeBlackCtrl kFade = kGo.GetComponent<FadeBlackCtrl>();
            if (kFade == null)
            {
                kFade = kGo.AddComponent<FadeBlackCtrl>();
            }
            kFade.SetFadeOP(eType);
        }
    }

    // Action audio: silent until the fight begins, then the troop's marching sound while it moves.
    public void BeginFight()
    {
        m_bAudioOn = true;
        _UpdateActionAudio();
    }

    private void _UpdateActionAudio()
    {
        if (!m_bAudioOn)
        {
            return;
        }
        if (IsMoving())
        {
            // The military type minus one, clamped to 0..2, picks one of three clips: a value of 1
            // gives 0, a value of 5 gives 2, and a value of 0 gives 0.
            m_kAudio.clip = ResourceMgr.LoadAudioClip(AudioPath.SOLDIER_MOVE_AUDIO[Mathf.Clamp((int)m_eMiliType - 1, 0, 2)]);
            m_kAudio.Play();
        }
        else
        {
            m_kAudio.Stop();
        }
    }

    public void CloseActionAudio()
    {
        // Audio stays off after this until BeginFight turns it on again; SetAction then changes
        // nothing audible.
        m_bAudioOn = false;
        m_kAudio.Stop();
    }

    public void SetActionAudioVolume(float fVolume)
    {
        m_kAudio.volume = fVolume;
    }

    public void SetArrowCount(int nCount)
    {
        m_nArrowCount = nCount;
    }

    // While shooting, one volley a second: at most the arrow budget, one arrow per living soldier.
    public void OnFrameEnd()
    {
        // No volley unless shooting, with a positive arrow budget and speed, and a second has
        // passed since the last volley.
        if (!IsShotting() || m_nArrowCount <= 0 || m_fArrowSpeed <= 0 || Time.time < m_fNextArrowTime)
        {
            return;
        }
        ArrowManager kArrows = Game.Instance().GetBattlefield().GetArrowManager();
        // The next time is set before the loop, so even a volley with no living shooter waits a
        // full second.
        m_fNextArrowTime = Time.time + 1f;
        int nShot = 0;
        // Living soldiers shoot in slot order, up to the budget. With 10 alive and a budget of 4,
        // units at the first 4 living indices each fire one arrow from their position raised by
        // the attack height toward m_kAttackPos.
        for (int i = 0; i < m_kUnits.Count && nShot < m_nArrowCount; i++)
        {
            if (!m_kUnits[i].GetDeath())
            {
                kArrows.AddArrowAvatar(m_nArrowID, m_kUnits[i].GetPos() + Vector3.up * m_fAttackHeight, m_kAttackPos, m_fArrowSpeed, m_fArrowG);
                nShot++;
            }
        }
    }
}
