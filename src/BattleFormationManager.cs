/*
 * Holds formation templates registered through AddFormation and a static table of unit-type
 * display data. It answers lookups by formation ID for unit counts per quality level, position
 * offsets and model details. It also tracks registered red and blue warriors and, on each
 * UpdateFormations call, gives warriors in hand-to-hand combat the built-in attack formation. That
 * update first collects the fighting warriors, then groups each fighter with nearby opponents and
 * removes the group from the working list, so each fighter gets one formation per update.
 * Formation IDs are matched by linear search, and the first registered match wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

//战斗时各个阵型之间的相关信息
public class BattleFormationManager
{
    /// <summary>
    /// 阵型定义
    /// </summary>
    private class BattleFormation
    {
        public Vector3[] _form1;

        public Vector3[] _form2;

        public Vector3[] _form3;

        public Vector3[] _form4;

        public Vector3[] _form5;

        public Vector3[] _form6;
    }

    private enum eWarriorFormState
    {
        Form_Attack = 0,
    }

    /// <summary>
    /// One registered formation holds its decoded position offsets, a model ID per slot and a unit
    /// count for each quality level.
    /// </summary>
    class WarriorFormation
    {
        public int id;
        public Vector3[] posList;
        public int[] modelIDList;

        //不同等级对应不同的数量
        public int highCount;
        public int mediumCount;
        public int lowCount;
    }

    struct MilitypeInfo
    {
        public string model_res;
        public string model_ai;
        public float attack_height;
        public float arrow_speed;
        public float arrow_g;
        public bool need_load;
        public bool can_combine;
        public string mat_path;
        public string tex_path;
        public int arrow_id;
        public bool shadow;

        public MilitypeInfo(string res, string ai, float height, float arrow_speed, float arrow_g, bool need_load, bool can_combine, string mat_path, string tex_path, int arrow_id, bool shadow)
        {
            this.model_res = res;
            this.model_ai = ai;
            this.attack_height = height;
            this.arrow_speed = arrow_speed;
            this.arrow_g = arrow_g;
            this.need_load = need_load;
            this.can_combine = can_combine;
            this.mat_path = mat_path;
            this.tex_path = tex_path;
            this.arrow_id = arrow_id;
            this.shadow = shadow;
        }
    }

    private List<Warrior> m_kRedWarriors;
    private List<Warrior> m_kBlueWarriors;

    private List<WarriorFormation> m_kAllFormations;
    
    private Dictionary<eWarriorFormState, BattleFormation> m_kForms;

    private static Dictionary<int, Dictionary<int, MilitypeInfo>> csv_militypes = new Dictionary<int,Dictionary<int,MilitypeInfo>>();
    /// <summary>
    /// This table is static and shared by every manager. Its keys are model ID text plus a suffix,
    /// as GetModelDetail builds them.
    /// </summary>
    private static Dictionary<string, MilitypeInfo> csv_militype_infos = new Dictionary<string, MilitypeInfo>();

    /// <summary>
    /// 手搏攻击阵型，目标为武力值更低，方向最接近的对象
    /// 有多少个人攻击多个目标
    /// 
    /// 制定自己的阵型，满足一定条件的则为阵型加入攻击者的阵型，规则如下
    /// 1、 攻击者的状态为手搏
    /// 2、 与攻击者的距离固定范围内
    /// 3、 出于攻击者攻击范围内
    /// </summary>
    private List<Warrior> m_kTempEnemies;

    /// <summary>
    /// A working list that is rebuilt on each UpdateFormations call and emptied as fighters are
    /// grouped.
    /// </summary>
    private List<Warrior> m_kFightingWarriors;
    private QualityLevel m_qualityLevel = QualityLevel.Low;

    public BattleFormationManager(bool isMultiplePlayer, QualityLevel level)
    {
        m_qualityLevel = level;
        m_kRedWarriors = new List<Warrior>();
        m_kBlueWarriors = new List<Warrior>();
        m_kTempEnemies = new List<Warrior>();
        m_kFightingWarriors = new List<Warrior>();

        m_kAllFormations = new List<WarriorFormation>();

       // Builds the single built-in attack formation used by the hand-to-hand update.
       _InitForms();
    }

    public void AddFormation(int formID, int lowCount, int midCount, int highCount, string posList, string idList)
    {
        WarriorFormation form = new WarriorFormation();
        form.id = formID;
        form.lowCount = lowCount;
        form.mediumCount = midCount;
        form.highCount = highCount;
        // Decoding happens once, at registration. A malformed position string stores null here,
        // and GetFormation then returns that null.
        form.posList = _DecodePositions(posList);
        form.modelIDList = _DecodeModelIDs(idList);
        m_kAllFormations.Add(form);
    }

    static public void AddMilitypeInfo(string k, string model_path, string ai, float h, float s, float g, bool need_load, bool can_combine, string mat_path, string tex_path, int arrow_id, bool shadow)
    {
        // Only the first entry added for a key is kept, and later duplicates are ignored.
        if (!csv_militype_infos.ContainsKey(k))
        {
            csv_militype_infos.Add(k, new MilitypeInfo(model_path, ai, h, s, g, need_load, can_combine, mat_path, tex_path, arrow_id, shadow));
        }
    }

    public int GetFormationCount(int formID)
    {
        QualityLevel level = m_qualityLevel;
        for (int i = 0, len = m_kAllFormations.Count; i < len; i++)
        {
            if (m_kAllFormations[i].id == formID)
            {
                // High or above picks highCount, Medium picks mediumCount, and anything else picks
                // lowCount; the result is raised to at least 1. Example: counts of 0/4/8 at Low
                // give 0, which is returned as 1.
                int retValue = level >= QualityLevel.High ? m_kAllFormations[i].highCount :
                                level == QualityLevel.Medium ? m_kAllFormations[i].mediumCount : m_kAllFormations[i].lowCount;
                return Mathf.Max(1, retValue);
            }
        }
        // An unknown formation ID also counts as one unit.
        return 1;
    }

    public Vector3[] GetFormation(int formID)
    {
        for (int i = 0, len = m_kAllFormations.Count; i < len; i++)
        {
            if (m_kAllFormations[i].id == formID)
            {
                // The stored array itself is returned, so a caller that edits it changes the
                // template for all later lookups.
                return m_kAllFormations[i].posList;
            }
        }
        return null;
    }

    /// <summary>
    /// 解析阵型列表
    /// </summary>
    /// <param name="strPos">字符出数据原型[(xy | xz ):](x-y|)(float|.floatz)+</param>
    private Vector3[] _DecodePositions(string strPos)
    {
        // Supported layouts are "xyz|a-n|x|y|z|...", "xz|a-n|x|z|..." and "a-n|x|z|...", where
        // only the number after the dash sets the position count n. Example: "xz|0-2|1|2|3|4"
        // gives (1,0,2) and (3,0,4).
        string[] strPosList = strPos.Split('|');
        bool hasY = false;

        Vector3[] retPositions = null;
        int numPos = 0;
        int startIndex = 0;
        if (strPosList[0] == "xyz")
        {
            hasY = true;
            string[] numPosList = strPosList[1].Split('-');
            if (numPosList.Length != 2)
            {
                return null;
            }

            // A missing or non-numeric count makes the whole string decode to null.
            if (!int.TryParse(numPosList[1], out numPos))
            {
                return null;
            }
            retPositions = new Vector3[numPos];
            startIndex = 2;
        }
        else
        {
            string[] numPosList = null;
            if (strPosList[0] == "xz")
            {
                numPosList = strPosList[1].Split('-');
                startIndex = 2;
            }
            else
            {
                numPosList = strPosList[0].Split('-');
                startIndex = 1;
            }
            
            hasY = false;
            if (numPosList.Length != 2)
            {
                return null;
            }

            if (!int.TryParse(numPosList[1], out numPos))
            {
                return null;
            }
            retPositions = new Vector3[numPos];
        }

        int index = 0;

        float x = 0;
        float y = 0;
        float z = 0;

        // Each pass reads one position. A value that fails to parse becomes 0, and y stays 0
        // without the xyz prefix.
        while (strPosList.Length != startIndex)
        {
            float.TryParse(strPosList[startIndex++], out x);
            // If the tokens run out partway through a position, that partial position is dropped,
            // and unfilled slots keep Vector3.zero.
            if (strPosList.Length == startIndex) break;
            if (hasY)
            {
                float.TryParse(strPosList[startIndex++], out y);
                if (strPosList.Length == startIndex) break;
            }
            float.TryParse(strPosList[startIndex++], out z);
            retPositions[index++] = new Vector3(x, y, z);
            // Tokens beyond n positions are ignored.
            if (index >= numPos) break;
        }

        return retPositions;
    }

    private int[] _DecodeModelIDs(string strModelID)
    {
        string[] strIDs = strModelID.Split('|');

        if (strIDs.Length < 1)
        {
            return new int[1];
        }

        int[] ids = new int[strIDs.Length];
        for (int i = 0, len = strIDs.Length; i < len; i++)
        {
            int id = 0;
            // IDs that cannot be parsed become 0; for example, "3|x|5" gives 3, 0, 5.
            int.TryParse(strIDs[i], out id);
            ids[i] = id;
        }

        return ids;
    }

    public bool GetModelDetail(int formID, int index, string miliSecondKey, ref string modelRes, ref string modelAIType, ref float attackHeight,
            ref float arrowSpeed, ref float arrowG, ref bool needLoad, ref bool canCombine, ref string matPath, ref string texPath, ref int arrowID, ref bool shadow)
    {
        for (int i = 0, len = m_kAllFormations.Count; i < len; i++)
        {
            if (m_kAllFormations[i].id == formID)
            {
                // An out-of-range slot index is clamped to the first or last model ID, so a
                // formation with more slots than IDs reuses the last ID.
                int modelID = m_kAllFormations[i].modelIDList[Mathf.Clamp(index, 0, m_kAllFormations[i].modelIDList.Length - 1)];
                // The key is the model ID text followed by the caller's suffix; for example, ID 12
                // with "_a" looks up "12_a".
                string key = modelID.ToString() + miliSecondKey;
                if (csv_militype_infos.ContainsKey(key))
                {
                    MilitypeInfo info = csv_militype_infos[key];
                    modelRes = info.model_res;
                    modelAIType = info.model_ai;
                    attackHeight = info.attack_height;
                    arrowSpeed = info.arrow_speed;
                    arrowG = info.arrow_g;
                    needLoad = info.need_load;
                    canCombine = info.can_combine;
                    matPath = info.mat_path;
                    texPath = info.tex_path;
                    arrowID = info.arrow_id;
                    shadow = info.shadow;
                    return true;
                }
                else
                {
                    // When the key is missing, none of the ref arguments is written, so callers
                    // keep whatever values they passed in.
                    return false;
                }
                
            }
        }
        return false;
    }

    private void _InitForms()
    {
        m_kForms = new Dictionary<eWarriorFormState, BattleFormation>();
        // The dictionary holds a single entry, under Form_Attack.
        m_kForms.Add(eWarriorFormState.Form_Attack, _LoadAttackForm());
    }

    //攻击阵型
    private BattleFormation _LoadAttackForm()
    {
        // Every offset has y equal to 0, so the formation spreads only across the ground plane.
        return new BattleFormation
        {
            _form1 = new Vector3[] {	
                new Vector3(2.96f, 0, 0.59f),new Vector3(-2.72f, 0, 0.71f),
 		        new Vector3(5.71f, 0, 1.15f), new Vector3(-5.17f, 0, 0.76f),
  		        new Vector3(8.35f, 0f, 0.95f),new Vector3(-7.53f, 0f, 0.41f),

                new Vector3(3.95f, 0, -2.28f), new Vector3(-1.54f,0f,-2.12f),
                new Vector3(1.24f, 0, -2f),  new Vector3(7.01f, 0, -1.91f),
 		        new Vector3(-4.47f, 0, -2.05f),new Vector3(-7.55f, 0, -2.53f),    

                new Vector3(5.65f, 0, -3.72f), new Vector3(0f, 0, -4.1f),
                new Vector3(-4.05f, 0, -3.56f),new Vector3(2.94f, 0, -3.16f),
  		        new Vector3(-6.23f, 0, -3.99f),new Vector3(8.38f, 0f, -3.08f),
                new Vector3(-9.36f, 0, -2.44f),new Vector3(-2.49f, 0, -3.93f),
                new Vector3(4.16f, 0, -4.16f), new Vector3(9.31f, 0, -1.63f),
 		        new Vector3(-8.86f, 0, 0.12f), new Vector3(2f, 0, -4.08f),
            }
        };
    }

    //移动阵型
    private BattleFormation _LoadMoveForm()
    {
        return new BattleFormation();
    }

    public void RegisterWarrior(ESIDE side, Warrior warrior)
    {
        // Sides other than red and blue are not tracked.
        if (side == ESIDE.SIDE_RED)
        {
            m_kRedWarriors.Add(warrior);
        }

        if (side == ESIDE.SIDE_BLUE)
        {
            m_kBlueWarriors.Add(warrior);
        }
    }

    public void UnregisterWarrior(ESIDE side, Warrior warrior)
    {
        if (side == ESIDE.SIDE_RED)
        {
            m_kRedWarriors.Remove(warrior);
        }
        else if (side == ESIDE.SIDE_BLUE)
        {
            m_kBlueWarriors.Remove(warrior);
        }
    }

    public void UpdateFormations()
    {
        // Order matters: the fighter list must be rebuilt before the grouping step consumes it.
        _FindAllHand2HandAttackWarriors();
        _UpdateHand2HandAttackForms();
    }

    //战斗阵型
    private void _FindAllHand2HandAttackWarriors()
    {
        // The list is rebuilt from scratch on each call, with red warriors first and then blue.
        m_kFightingWarriors.Clear();
        for (int i = 0; i < m_kRedWarriors.Count; i++)
        {
            if (m_kRedWarriors[i].GetAction() ==WarriorGroupAction.GA_HAND2HAND_ATTACK)
            {
                m_kFightingWarriors.Add(m_kRedWarriors[i]);
            }
        }

        for (int i = 0; i < m_kBlueWarriors.Count; i++)
        {
            if (m_kBlueWarriors[i].GetAction() == WarriorGroupAction.GA_HAND2HAND_ATTACK)
            {
                m_kFightingWarriors.Add(m_kBlueWarriors[i]);
            }
        }
    }

    private void _UpdateHand2HandAttackForms()
    {
        if (m_kFightingWarriors.Count == 0)
        {
            return;
        }

        while (m_kFightingWarriors.Count > 0)
        {
            m_kTempEnemies.Clear();

            // The first fighter is compared with every later one, and opponents of the other side
            // within 10 units join its group.
            for (int j = 1; j < m_kFightingWarriors.Count; j++)
            {
                if (m_kFightingWarriors[j].Side == m_kFightingWarriors[0].Side)
                {
                    continue;
                }

                // Example: with red A at (0,0,0), blue B at (6,0,0) and blue C at (20,0,0), A
                // groups with B, and C is later handled alone.
                if ((m_kFightingWarriors[0].GetPos() - m_kFightingWarriors[j].GetPos()).magnitude < 10)
                {
                    m_kTempEnemies.Add(m_kFightingWarriors[j]);
                }
            }

            if (m_kTempEnemies.Count == 0)
            {
                // A fighter with no nearby opponent still gets the attack formation by itself.
                m_kFightingWarriors[0].SetFormation(m_kForms[eWarriorFormState.Form_Attack]._form1);
                m_kFightingWarriors.RemoveAt(0);
                continue;
            }

            _OnHand2HandAttack(m_kFightingWarriors[0], m_kTempEnemies);
            // Removing the leader and its whole group means each fighter is handled once per
            // update, and the loop ends because at least one entry leaves on each pass. Fighters
            // on the leader's own side stay for later passes.
            m_kFightingWarriors.RemoveAt(0);
            for (int j = 0; j < m_kTempEnemies.Count; j++)
            {
                m_kFightingWarriors.Remove(m_kTempEnemies[j]);
            }
        }
    }

    /// <summary>
    /// 相互手薄有数量差，会区分阵型（自己的编队和地方编队）
    /// </summary>
    /// <param name="kWarrior"></param>
    /// <param name="enemies"></param>
    private void _OnHand2HandAttack(Warrior kWarrior, List<Warrior> enemies)
    {
        BattleFormation formation = _GetFormation(kWarrior, enemies);
        if (formation == null)
        {
            return;
        }

        // Both sides receive the same _form1 array instance.
        Vector3[] kWarriorFormation = formation._form1;
        Vector3[] kEnemyFormation = formation._form1;

        kWarrior.SetFormation(kWarriorFormation);
        for (int i = 0; i < enemies.Count; ++i)
        {
            enemies[i].SetFormation(kEnemyFormation);
        }
    }

    //取得战斗阵型
    private BattleFormation _GetFormation(Warrior kWarrior, List<Warrior> enemies)
    {
        // The attack formation is returned whatever warriors are passed.
        return m_kForms[eWarriorFormState.Form_Attack];
    }
}
