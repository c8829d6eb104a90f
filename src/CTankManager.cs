/*
 * Keeps the single registry of tanks in a battle: the player tank in Self and every spawned
 * enemy-side tank in a dictionary keyed by the tank's Guid. All AddEnemy overloads end in the
 * stage-record version, which loads the tank prefab, parents it under the battle scene and fills
 * in level-scaled stats. DestoryEnemy unregisters a tank and, for ordinary enemies, advances a
 * kill combo whose timer Update counts down. The input methods pass player commands to the player
 * tank once the battle has started, and Destory tears everything down.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

public class CTankManager
{
    /// <summary>
    /// Created when the class is first used; the private constructor keeps this the only instance,
    /// so every caller shares the same Self, enemies and combo state.
    /// </summary>
    private static CTankManager _instance = new CTankManager();
    private CTankBase m_objSelfTank = null;

    /// <summary>
    /// Keyed by each tank's own Guid, which is the value AddEnemy returns and the key DestoryEnemy
    /// removes.
    /// </summary>
    private Dictionary<System.Guid, CTankBase> m_dicEnemys = new Dictionary<System.Guid, CTankBase>();

    private CTankManager()
    {

    }

    public static CTankManager Instance
    {
        get { return _instance; }
    }

    public CTankBase Self
    {
        get { return m_objSelfTank; }
    }

    public Dictionary<System.Guid, CTankBase> Enemys
    {
        get { return m_dicEnemys; }
    }

    /// <summary>
    /// Seconds left in the current combo window; DestoryEnemy refills it and Update counts it down.
    /// </summary>
    public float m_fComboTime = 0;
    public int m_nCombo = 0;

    public bool IsEnemyEmpty()
    {
        return m_dicEnemys.Count <= 0;
    }

    public int CurEnemyCount()
    {
        return m_dicEnemys.Count;
    }

    /// <summary>
    /// Returns Guid.Empty when the level-1 tank row is missing or the prefab has no CTankBase
    /// component; otherwise returns the new tank's Guid.
    /// </summary>
    public System.Guid AddEnemy(CTBLInfo.ST_StageEnemy enemy, Vector3 position, int direction = -1, int dropPropID = 0, 
        CTankBase.EM_TankType emTankType = CTankBase.EM_TankType.EM_TankType_Enemy, CTankBase.DeadCallback dlgDead = null, bool posTip = false)
    {
        int nID = enemy.nTankID;
        CTBLInfo.ST_Tank tankInfo = CTBLInfo.Inst.GetTank(nID, 1);
        if (tankInfo == null)
        {
            Debug.Log("enemy tank not exists!! id: " + nID);
            return System.Guid.Empty;
        }

        // Vector3 is a struct, so flattening to the ground plane changes only this copy, not the
        // caller's vector.
        position.y = 0;
        GameObject objEnemy = GameObject.Instantiate(Resources.Load(tankInfo.strMaterial)) as GameObject;
        objEnemy.transform.parent = BattleScene.Instance.ObjParent.transform;
        objEnemy.transform.position = position;
        
        CTankBase tank = objEnemy.GetComponent<CTankBase>();
        if (tank == null)
        {
            Debug.LogError("enemy tank load error!! id: " + nID);
            return System.Guid.Empty;
        }
        m_dicEnemys.Add(tank.Guid, tank);

        tank.Direction(direction);
        tank.m_emType = emTankType;
        tank.m_pTankInfo = tankInfo;

        // Stats grow linearly from the base row, and level 1 keeps the base. Example: nHP 100,
        // nHPLvUp 20, level 3 gives 100 + 20 * 2 = 140, which also becomes the maximum.
        tank.m_fHP = tankInfo.nHP + (tankInfo.nHPLvUp * (enemy.nLevel - 1));
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_fAtkSpeed = tankInfo.fAtkCD;
        tank.m_fMoveSpeed = tankInfo.fMoveSpeed + (tankInfo.fMoveSpeedAdt * (enemy.nLevel - 1));
        tank.m_nAtk = tankInfo.nDamage + (tankInfo.nDamageLvUp * (enemy.nLevel - 1));
        tank.m_nDropPropID = dropPropID;
        // The cast truncates, so a fractional score such as 12.5 is stored as 12.
        tank.m_nScore = (int)(tankInfo.nScore + tankInfo.nScoreAdt * (enemy.nLevel - 1));
        tank.nLev = enemy.nLevel;
        tank.m_dlgDead = dlgDead;

        if (emTankType == CTankBase.EM_TankType.EM_TankType_Enemy)
        {
            tank.ToggleTexture();

            if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_Endless)
            {
                // Only nLev is replaced; the stats above were already computed from the stage
                // level.
                tank.nLev = BattleScene.EndlessLevel;
            }

            if (BattleScene.m_emBattleType == BattleScene.EM_BattleType.EM_BattleType_TopBoard)
            {
                // Current and maximum HP are both doubled, so 140 becomes 280 and the tank still
                // starts at full health.
                tank.m_fHP = tank.m_fHP * 2f;
                tank.m_fMaxHP = tank.m_fMaxHP * 2f;
            }
        }

        if (posTip)
        {
            tank.InitPosTip();
        }

        return tank.Guid;
    }

    

    /// <summary>
    /// Adds up the bonuses of every entry in the array, each scaled by its level as base +
    /// per-level * (level - 1). Example: fAtk 10, fAtkAdt 2, level 4 adds 16. An empty array
    /// returns the new ST_EquipGainData as constructed.
    /// </summary>
    public CPlayerInfo.ST_EquipGainData GainEnemyEquipGain(JSONArray jsonEnemyEquips)
    {
        CPlayerInfo.ST_EquipGainData gainData = new CPlayerInfo.ST_EquipGainData();
        for(int i = 0; i < jsonEnemyEquips.Count; ++ i)
        {
            CTBLInfo.ST_Equip equip = CTBLInfo.Inst.GetEquip(jsonEnemyEquips[i]["equipID"].AsInt);
            int level = jsonEnemyEquips[i]["level"].AsInt;
            gainData.fAtk += equip.fAtk + equip.fAtkAdt * (level - 1) ;
            gainData.fHP += equip.fHp + equip.fHpAdt * (level - 1);
            gainData.fAtkSpeed += equip.fAtkSpeed + equip.fAtkSpeedAdt * (level - 1);
            gainData.fMoveSpeed += equip.fMoveSpeed + equip.fMoveSpeedAdt * (level - 1);
            // A skill ID of 0 means the equipment has no skill, so nothing is added to the list.
            if (equip.nSkillID != 0)
            {
                gainData.listSkills.Add(CTBLInfo.Inst.GetSkill(equip.nSkillID));
            }
        }
        return gainData;
    }

    /// <summary>
    /// Wraps a PVP record as a stage record, keeping its drop prop, and uses direction -1.
    /// </summary>
    public System.Guid AddEnemy(CTBLInfo.ST_PVPEnemy enemy, Vector3 position, CTankBase.EM_TankType emTankType = CTankBase.EM_TankType.EM_TankType_Enemy, CTankBase.DeadCallback dlgDead = null, bool posTip = false)
    {
        CTBLInfo.ST_StageEnemy stageEnemy = new CTBLInfo.ST_StageEnemy();
        stageEnemy.nTankID = enemy.nEnemyID;
        stageEnemy.nLevel = enemy.nLevel;
        stageEnemy.nDropPropID = enemy.nDropPropID;

        return AddEnemy(stageEnemy, position, -1, stageEnemy.nDropPropID, emTankType, dlgDead, posTip);
    }

    public System.Guid AddEnemy(int nTankID, int nLevel, Vector3 position, CTankBase.EM_TankType emTankType = CTankBase.EM_TankType.EM_TankType_Enemy, CTankBase.DeadCallback dlgDead = null, bool posTip = false)
    {
        CTBLInfo.ST_StageEnemy stageEnemy = new CTBLInfo.ST_StageEnemy();
        stageEnemy.nTankID = nTankID;
        stageEnemy.nLevel = nLevel;
        stageEnemy.nDropPropID = 0;

        return AddEnemy(stageEnemy, position, -1, stageEnemy.nDropPropID, emTankType, dlgDead, posTip);
    }

    /// <summary>
    /// With bDestroy false the tank is only unregistered and its GameObject stays in the scene.
    /// Killing an EM_TankType_Enemy tank also advances the combo, triggers combo skills and adds
    /// the combo table's score.
    /// </summary>
    public void DestoryEnemy(CTankBase tank, bool bDestroy = true)
    {
        if (bDestroy)
            GameObject.Destroy(tank.gameObject);
        m_dicEnemys.Remove(tank.Guid);

        if (tank.m_emType == CTankBase.EM_TankType.EM_TankType_Enemy)
        {
            // After the window has expired the chain restarts: the counter resets, and the
            // increment below makes this kill combo 1. While time remains the chain continues,
            // e.g. 3 becomes 4.
            if (Instance.m_fComboTime <= 0)
            {
                Instance.m_nCombo = 0;
            }

            // Each kill restarts the full window from the fight UI, so a chain lasts as long as
            // kills keep coming within that time.
            Instance.m_fComboTime = BattleScene.Instance.m_uiFight.m_fMaxComboTime;
            Instance.m_nCombo++;
            CSkillManager.ST_Result result = CSkillManager.TriggerSkill(CSkillManager.EM_TriggerType.EM_TriggerType_Combo, new CSkillManager.ST_Param() { pMainTank = tank, pOtherTank = Self, nCombo = Instance.m_nCombo });
            BattleScene.Instance.Score += CTBLInfo.Inst.GetCombo(Instance.m_nCombo).nScore;

            // The combo display is updated only from the second kill of a chain onward.
            if (Instance.m_nCombo > 1)
            {
                BattleScene.Instance.m_uiFight.SetCombo(Instance.m_nCombo);
            }
        }
    }

    /// <summary>
    /// Builds the player's tank from the selected tank and its saved level. Modifiers are layered
    /// in a fixed order: level scaling, then AddEquipData, then the table rates, then supply
    /// bonuses, then revise. Each step multiplies the result of the earlier ones, so reordering
    /// them changes the numbers.
    /// </summary>
    public void InitSelfTank(Vector3 position, int direction = -1, float revise = 1, CTankBase.DeadCallback dlgDead = null)
    {
        int nID = CPlayerInfo.Instance.CurTank;
        position.y = 0;
        CPlayerInfo.CTankInfo tankData = CPlayerInfo.Instance.GetTankInfo(nID);
        CTBLInfo.ST_Tank tankInfo = CTBLInfo.Inst.GetTank(nID, tankData.nLev);
        GameObject objTank = GameObject.Instantiate(Resources.Load(tankInfo.strMaterial)) as GameObject;
        objTank.transform.parent = BattleScene.Instance.ObjParent.transform;
        objTank.transform.position = position;
        
        CTankBase tank = objTank.GetComponent<CTankBase>();
        if (tank == null)
        {
            Debug.LogError("self tank load error!! id: " + nID);
            return;
        }
        m_objSelfTank = tank;

        tank.Direction(direction);
        tank.m_emType = CTankBase.EM_TankType.EM_TankType_Self;
        tank.m_pTankInfo = tankInfo;

        tank.m_fHP = tankInfo.nHP + (tankInfo.nHPLvUp * (tankData.nLev - 1));
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_fAtkSpeed = tankInfo.fAtkCD;
        tank.m_fMoveSpeed = tankInfo.fMoveSpeed + (tankInfo.fMoveSpeedAdt * (tankData.nLev - 1));
        tank.m_nAtk = tankInfo.nDamage + (tankInfo.nDamageLvUp * (tankData.nLev - 1));
        tank.nLev = tankData.nLev;
        tank.m_dlgDead = dlgDead;

        tank.AddEquipData(CPlayerInfo.Instance.GetEquipGainData());

        // The rates apply to whatever AddEquipData left. HP and move speed grow by their rates,
        // but attack speed holds the fAtkCD cooldown, so its rate shrinks it. Example: HP 200 with
        // fHPRate 0.1 becomes 220.
        tank.m_fHP = tank.m_fHP * (1 + tankInfo.fHPRate);
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_fAtkSpeed = tank.m_fAtkSpeed * (1 - tankInfo.fATKCDRate);
        tank.m_fMoveSpeed = tank.m_fMoveSpeed * (1 + tankInfo.fMSRate);
        tank.m_nAtk = (int)(tank.m_nAtk * (1 + tankInfo.fDMGRate));

        // 加成
        tank.m_fHP += tank.m_fHP * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_HP);
        // Supply and revise compound. HP 220 with an HP supply of 0.5 becomes 330, and revise 0.8
        // makes it 264, which is also set as the maximum.
        tank.m_fHP = tank.m_fHP * revise;
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_nAtk += (int)(tank.m_nAtk * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Power));
        // Attack is truncated at each step: 16 plus (int)(16 * 0.5) gives 24, and revise 0.8 turns
        // that into 19.2, stored as 19. revise is not applied to attack speed.
        tank.m_nAtk = (int)(tank.m_nAtk * revise);
        tank.m_fAtkSpeed -= tank.m_fAtkSpeed * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Speed);

    }

    /// <summary>
    /// Same layering as the other overload, but the ID and level come from the arguments; equipment
    /// gains still come from the player's data.
    /// </summary>
    public void InitSelfTank(int nID, int nLev, Vector3 position, int direction = -1, float revise = 1, CTankBase.DeadCallback dlgDead = null)
    {
        position.y = 0;
        CTBLInfo.ST_Tank tankInfo = CTBLInfo.Inst.GetTank(nID, nLev);
        GameObject objTank = GameObject.Instantiate(Resources.Load(tankInfo.strMaterial)) as GameObject;
        objTank.transform.parent = BattleScene.Instance.ObjParent.transform;
        objTank.transform.position = position;

        CTankBase tank = objTank.GetComponent<CTankBase>();
        if (tank == null)
        {
            Debug.LogError("self tank load error!! id: " + nID);
            return;
        }
        m_objSelfTank = tank;

        tank.Direction(direction);
        tank.m_emType = CTankBase.EM_TankType.EM_TankType_Self;
        tank.m_pTankInfo = tankInfo;

        tank.m_fHP = tankInfo.nHP + (tankInfo.nHPLvUp * (nLev - 1));
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_fAtkSpeed = tankInfo.fAtkCD;
        tank.m_fMoveSpeed = tankInfo.fMoveSpeed + (tankInfo.fMoveSpeedAdt * (nLev - 1));
        tank.m_nAtk = tankInfo.nDamage + (tankInfo.nDamageLvUp * (nLev - 1));
        tank.nLev = nLev;
        tank.m_dlgDead = dlgDead;

        tank.AddEquipData(CPlayerInfo.Instance.GetEquipGainData()); 

        tank.m_fHP = tank.m_fHP * (1 + tankInfo.fHPRate);
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_fAtkSpeed = tank.m_fAtkSpeed * (1 - tankInfo.fATKCDRate);
        tank.m_fMoveSpeed = tank.m_fMoveSpeed * (1 + tankInfo.fMSRate);
        tank.m_nAtk = (int)(tank.m_nAtk * (1 + tankInfo.fDMGRate));

        // 加成
        tank.m_fHP += tank.m_fHP * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_HP);
        tank.m_fHP = tank.m_fHP * revise;
        tank.m_fMaxHP = tank.m_fHP;
        tank.m_nAtk += (int)(tank.m_nAtk * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Power));
        tank.m_nAtk = (int)(tank.m_nAtk * revise);
        tank.m_fAtkSpeed -= tank.m_fAtkSpeed * BattleScene.Instance.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Speed);
    }

    /// <summary>
    /// Nothing else here lowers the timer, so combos expire only through calls to this method. The
    /// timer may end slightly below zero, which DestoryEnemy treats as expired.
    /// </summary>
    public void Update()
    {
        if (m_fComboTime > 0)
        {
            m_fComboTime -= Time.deltaTime;
        }
    }

    public void InputDirection(int direction)
    {
        if (BattleScene.Instance.IsStarted() && m_objSelfTank != null)
        {
            m_objSelfTank.Direction(direction);
        }
    }

    public void InputFire()
    {
        if (BattleScene.Instance.IsStarted() && m_objSelfTank != null)
        {
            m_objSelfTank.Fire();
        }
    }

    public void ContinueInputFire()
    {
        if (BattleScene.Instance.IsStarted() && m_objSelfTank != null)
        {
            m_objSelfTank.ContinueFire();
        }
    }

    /// <summary>  
    /// 按钮抬起，这表明不再按下  
    /// </summary>  
    public void OverContinueInputFire()
    {
        if (BattleScene.Instance.IsStarted() && m_objSelfTank != null)
        {
            m_objSelfTank.OverContinueFire();
        }
    }

    /// <summary>
    /// Destroys the player tank and every registered enemy, then empties the dictionary. The combo
    /// fields are left as they are.
    /// </summary>
    public void Destory()
    {
        if (m_objSelfTank != null && m_objSelfTank.gameObject != null)
        {
            GameObject.Destroy(m_objSelfTank.gameObject);
        }

        foreach (CTankBase tank in m_dicEnemys.Values)
        {
            GameObject.Destroy(tank.gameObject);
        }

        m_dicEnemys.Clear();
    }
}
