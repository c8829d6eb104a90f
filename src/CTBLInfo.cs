/*
 * Loads every game table on first use of Inst and answers lookups by key. Load parses one JSON
 * array per table and builds each row with Fill, which matches public field names to JSON keys by
 * reflection and recurses into array fields. Each table is kept in a dictionary under a key chosen
 * per table in the constructor. Getters return null for a missing key, and GetCombo searches the
 * combo rows sorted by count.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game tables, loaded once on first use from Resources/Tables/*.json (arrays of rows whose
/// keys are the row fields' names).
/// </summary>
public class CTBLInfo
{
    #region Row Types
    public enum EM_EquipType
    {
        EM_EquipType_Gun = 1,
        EM_EquipType_Armor,
        EM_EquipType_Engine,
    }

    /// <summary>Rows keyed by (nID, nLev), nLev the star level. nLevel is the bullet level (against
    /// the terrain level); fAtkSpeed/fAtkSpeedAdt are the bullet speed, fAtkCD the cooldown.</summary>
    public class ST_Tank
    {
        public int nID, nLev, nLevel, nQuality;
        public int nHP, nHPLvUp, nDamage, nDamageLvUp, nScore, nScoreAdt, nCombat;
        public float fAtkCD, fMoveSpeed, fMoveSpeedAdt, fAtkSpeed, fAtkSpeedAdt;
        public float fHPRate, fATKCDRate, fMSRate, fDMGRate;
        public string strMaterial, strIcon, strName;
    }

    public class ST_StageEnemy
    {
        public int nTankID, nLevel, nDropPropID, nX, nY;
    }

    public class ST_PVPEnemy
    {
        public int nEnemyID, nLevel, nDropPropID;
    }

    /// <summary>nSkillID 0 means no skill.</summary>
    public class ST_Equip
    {
        public int nID, nBaseID, nSkillID, nCombat, nCombatLvUp;
        public EM_EquipType emType;
        public float fAtk, fAtkAdt, fHp, fHpAdt, fAtkSpeed, fAtkSpeedAdt, fMoveSpeed, fMoveSpeedAdt;
    }

    /// <summary>nTriggerType is a CSkillManager.EM_TriggerType; nEffect 1 heals fValue of max HP,
    /// 2 powers up for fValue seconds, 3 adds fValue damage.</summary>
    public class ST_Skill
    {
        public int nID, nTriggerType, nCombo, nEffect;
        public float fValue;
    }

    /// <summary>nType is a CPlayerInfo.EM_SupplyType, nApplyBattleType a bit set of
    /// EM_SupplyBattleType, fValue a fraction.</summary>
    public class ST_Supply
    {
        public int nID, nType, nApplyBattleType;
        public float fValue;
    }

    public class ST_PlayerTank
    {
        public int nID, nMaxStar;
    }

    public class ST_Terrain
    {
        public int nID, nHP, nLevel;
        public bool bCanAttack, bHide, bGameoverOnDestory;
        public string strPrefab;
    }

    public class ST_StageTerrain
    {
        public int nTerrainID, nX, nY;
    }

    /// <summary>Cells (x, y) of the 13x13 grid, -6..6.</summary>
    public class ST_Stage
    {
        public int nID, nLev, nAIRotate, nSelfX, nSelfY;
        public ST_StageEnemy[] aryEnemy;
        public ST_StageTerrain[] aryTerrain;
    }

    /// <summary>nType 1 coin, 2 cash, 3 prop nID; icon a common icon id.</summary>
    public class ST_Income
    {
        public int nType, nID, nNum, icon;
        public string strName;

        public string GetIncomeDes()
        {
            return strName + " x" + nNum;
        }
    }

    public class ST_Achievement
    {
        public int nID;
        public string strTitle, strQuestDes;
        public ST_Income[] income;
    }

    public class ST_CommonIcon
    {
        public int nID;
        public string szAltas, szIcon;
    }

    public class Reward
    {
        public int nNum, nProgress, nComIcon;
        public string strItemDes;
    }

    public class ST_Chapter
    {
        public int nID;
        public Reward[] aryReward;
    }

    public class ST_Combo
    {
        public int nCount, nScore;
    }
    #endregion

    #region Load
    private static CTBLInfo m_Inst = null;
    public static CTBLInfo Inst
    {
        get
        {
            if (m_Inst == null)
            {
                m_Inst = new CTBLInfo();
            }
            return m_Inst;
        }
    }

    private Dictionary<int, ST_Tank> m_dicTank;
    private Dictionary<int, ST_PlayerTank> m_dicPlayerTank;
    private Dictionary<int, ST_Equip> m_dicEquip;
    private Dictionary<int, ST_Skill> m_dicSkill;
    private Dictionary<int, ST_Supply> m_dicSupply;
    private Dictionary<int, ST_Terrain> m_dicTerrain;
    private Dictionary<int, ST_Stage> m_dicStage;
    private Dictionary<int, ST_Achievement> m_dicAchievement;
    private Dictionary<int, ST_CommonIcon> m_dicCommonIcon;
    private Dictionary<int, ST_Chapter> m_dicChapter;
    private List<ST_Combo> m_listCombo;

    private CTBLInfo()
    {
        // Tank rows share an nID across star levels, so the key folds both together. nID 12 at
        // nLev 3 gives 12003. GetTank builds the same key, and keys stay distinct while nLev is
        // between 0 and 999.
        m_dicTank = Load<ST_Tank>("Tank", r => r.nID * 1000 + r.nLev);
        m_dicPlayerTank = Load<ST_PlayerTank>("PlayerTank", r => r.nID);
        m_dicEquip = Load<ST_Equip>("Equip", r => r.nID);
        m_dicSkill = Load<ST_Skill>("Skill", r => r.nID);
        m_dicSupply = Load<ST_Supply>("Supply", r => r.nID);
        m_dicTerrain = Load<ST_Terrain>("Terrain", r => r.nID);
        m_dicStage = Load<ST_Stage>("Stage", r => r.nID);
        m_dicAchievement = Load<ST_Achievement>("Achievement", r => r.nID);
        m_dicCommonIcon = Load<ST_CommonIcon>("CommonIcon", r => r.nID);
        m_dicChapter = Load<ST_Chapter>("Chapter", r => r.nID);
        // Combo rows are keyed by nCount, so rows with an equal count leave only the later one.
        // The list is sorted ascending for GetCombo.
        m_listCombo = new List<ST_Combo>(Load<ST_Combo>("Combo", r => r.nCount).Values);
        m_listCombo.Sort((a, b) => a.nCount - b.nCount);
    }

    private static Dictionary<int, T> Load<T>(string name, Func<T, int> key)
    {
        Dictionary<int, T> dic = new Dictionary<int, T>();
        // Each table is read from the resource Tables/<name>.
        JSONNode json = JSON.Parse((Resources.Load("Tables/" + name) as TextAsset).text);
        for (int i = 0; i < json.Count; i++)
        {
            T row = (T)Fill(typeof(T), json[i]);
            // A repeated key overwrites the earlier row.
            dic[key(row)] = row;
        }
        return dic;
    }

    /// <summary>Sets each public field from the JSON key of the same name.</summary>
    private static object Fill(Type type, JSONNode json)
    {
        // Every row type relies on its implicit public parameterless constructor here.
        object row = Activator.CreateInstance(type);
        // Public fields of a type not handled below keep their default value.
        foreach (FieldInfo field in type.GetFields())
        {
            JSONNode value = json[field.Name];
            Type t = field.FieldType;
            int n;
            if (t == typeof(int))
                field.SetValue(row, value.AsInt);
            else if (t == typeof(float))
                field.SetValue(row, (float)value.AsDouble);
            else if (t == typeof(bool))
                field.SetValue(row, value.Value == "true");
            else if (t == typeof(string))
                field.SetValue(row, value.Value);
            else if (t.IsEnum)
                field.SetValue(row, int.TryParse(value.Value, out n) || value.Value == "" ? Enum.ToObject(t, n) : Enum.Parse(t, value.Value));
            else if (t.IsArray)
            {
                // Array elements are built by the same Fill, so nested rows such as aryEnemy or
                // aryReward are filled field by field.
                Array ary = Array.CreateInstance(t.GetElementType(), value.Count);
                for (int i = 0; i < value.Count; i++)
                {
                    ary.SetValue(Fill(t.GetElementType(), value[i]), i);
                }
                field.SetValue(row, ary);
            }
        }
        return row;
    }

    private static T Find<T>(Dictionary<int, T> dic, int key) where T : class
    {
        T row;
        // On a miss TryGetValue leaves row at its default, which is null because T is a class.
        dic.TryGetValue(key, out row);
        return row;
    }
    #endregion

    #region Getters
    public ST_Tank GetTank(int nID, int nLev) { return Find(m_dicTank, nID * 1000 + nLev); }
    public ST_PlayerTank GetPlayerTank(int nID) { return Find(m_dicPlayerTank, nID); }
    public ST_Equip GetEquip(int nID) { return Find(m_dicEquip, nID); }
    public ST_Skill GetSkill(int nID) { return Find(m_dicSkill, nID); }
    public ST_Supply GetSupply(int nID) { return Find(m_dicSupply, nID); }
    /// <summary>The row of the highest count not above nCombo (the lowest row below that).</summary>
    public ST_Combo GetCombo(int nCombo)
    {
        // Starting from the lowest row means a combo below every count still gets the lowest row.
        // The loop keeps the last row whose count is not above nCombo, and the ascending sort
        // makes that the highest. With counts 5, 10 and 20, combo 12 gives 10 and combo 3 gives 5.
        // An empty Combo table makes this index throw.
        ST_Combo combo = m_listCombo[0];
        foreach (ST_Combo row in m_listCombo)
        {
            if (row.nCount <= nCombo)
                combo = row;
        }
        return combo;
    }

    public ST_Terrain GetTerrain(int nID) { return Find(m_dicTerrain, nID); }
    public ST_Stage GetStageByID(int nID) { return Find(m_dicStage, nID); }
    public ST_Achievement GetAchievement(int nID) { return Find(m_dicAchievement, nID); }
    public ST_CommonIcon GetCommonIcon(int nID) { return Find(m_dicCommonIcon, nID); }
    public ST_Chapter GetChapter(int nID) { return Find(m_dicChapter, nID); }
    #endregion
}
