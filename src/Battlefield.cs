/*
 * The battle scene's manager: the troops (BattleWarriors) with their formation tables, the chain
 * lightning pool and the arrow pool. Its Update drives the troops' state machines and its
 * LateUpdate ends their frame. It registers itself with Game while it exists.
 */
using UnityEngine;
using Geometries;

public class Battlefield : MonoBehaviour
{
    private BattleWarriors m_kWarriors = new BattleWarriors();
    private BattleFormationManager m_kFormationManager;
    private ChainManager m_kChainManager;
    private ArrowManager m_kArrowManager;
    private bool m_bMultiPlayer;

    public static Battlefield Create(bool bMultiPlayer)
    {
        GameObject kGo = new GameObject("Battlefield");
        Battlefield kBF = kGo.AddComponent<Battlefield>();
        kBF.m_bMultiPlayer = bMultiPlayer;
        kBF.m_kFormationManager = new BattleFormationManager(bMultiPlayer, Singleton<QualityManager>.Instance().GetQualityLevel());
        kBF.m_kChainManager = new ChainManager(kGo.transform);
        GameObject kArrows = new GameObject("ArrowManager");
        kArrows.transform.parent = kGo.transform;
        kBF.m_kArrowManager = kArrows.AddComponent<ArrowManager>();
        kBF.m_kArrowManager.InitPool(BattlefieldArrowPool.MaxArrowCount);
        Game.Instance().SetBattlefield(kBF);
        return kBF;
    }

    void Update()
    {
        m_kWarriors.UpdateFSM(Time.deltaTime);
    }

    void LateUpdate()
    {
        m_kWarriors.OnFrameEnd();
    }

    void OnDestroy()
    {
        foreach (Warrior kWarrior in new System.Collections.Generic.List<Warrior>(m_kWarriors.GetWarriors()))
        {
            m_kWarriors.RemoveWarrior(kWarrior.GlobalID);
        }
        m_kWarriors.RelaseResource();
        if (Game.Instance() != null && Game.Instance().GetBattlefield() == this)
        {
            Game.Instance().SetBattlefield(null);
        }
    }

    public BattleWarriors GetWarriors() { return m_kWarriors; }
    public BattleFormationManager GetFormationManager() { return m_kFormationManager; }
    public ChainManager GetChainManager() { return m_kChainManager; }
    public ArrowManager GetArrowManager() { return m_kArrowManager; }
    public bool IsMultiPlayer() { return m_bMultiPlayer; }

    public GameObject GetWarriorCommander(int nGID)
    {
        Warrior kWarrior = m_kWarriors.GetWarriorByGlobalID(nGID);
        return kWarrior != null ? kWarrior.GetCommander().GetGameObject() : null;
    }

    // Troops in melee take the attack formation, then every troop re-places its soldiers.
    public void RefreshAllFormation()
    {
        m_kFormationManager.UpdateFormations();
        m_kWarriors.RefreshFormation();
    }
}
