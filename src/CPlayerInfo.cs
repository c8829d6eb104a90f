/*
 * Holds the player's in-memory profile as a lazily created singleton: base currencies and stats,
 * owned tanks, prop items, wingmen, equipment, bag props and supplies, each in its own dictionary.
 * The setters for money, gold, SP, current tank, icon and combat invoke the base-info delegate so
 * listeners can refresh, and bag-prop changes raise a separate prop-change delegate. SP
 * regeneration runs on a CTimerCtrl that the SP setter starts below the configured maximum and
 * stops at or above it; Update forwards each call to that timer. Init loads saved data through
 * CGameDataMgr and seeds starting currency when there is no file or it fails to load. Equipment
 * queries combine owned entries with CTBLInfo table rows to compute stat gains and combat.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlayerInfo
{
    /// <summary>
    /// Listeners get no arguments, so they must re-read whatever values they display.
    /// </summary>
    public delegate void DlgBaseInfoChg();
    public delegate void EquipChangeDlg(CTBLInfo.EM_EquipType emEquipType);
    public delegate void PropChangeDlg();

    /// <summary>
    /// Values start at 0, so EM_PROPITEM_MAX equals the number of real items before it (4).
    /// </summary>
    public enum EM_PROPITEM
    {
        EM_PROPITEM_DOUBLEGOLD,
        EM_PROPITEM_PROUP,
        EM_PROPITEM_STEADY,
        EM_PROPITEM_BULLETUP,

        EM_PROPITEM_MAX,
    }

    /// <summary>
    /// Each value is a single bit, so one supply's nApplyBattleType can allow several battle types;
    /// for example 5 means Normal and Random. GetSupplys tests them with a bitwise AND.
    /// </summary>
    public enum EM_SupplyBattleType
    {
        EM_SupplyBattleType_Normal = 1,
        EM_SupplyBattleType_Endless = 2,
        EM_SupplyBattleType_Random = 4,
        EM_SupplyBattleType_Topboard = 8
    }

    /// <summary>
    /// Numbering starts at 1, so Power is 1 through PropTime at 6; GetSupplys casts a table nType
    /// to this enum and keys its result by it.
    /// </summary>
    public enum EM_SupplyType
    {
        EM_SupplyType_Power =1,
        EM_SupplyType_Speed,
        EM_SupplyType_Steady,
        EM_SupplyType_Coin,
        EM_SupplyType_HP,
        EM_SupplyType_PropTime,
    }

    /// <summary>
    /// lLastSpRecover is divided by 1000 before it reaches the SP timer, so it is held in
    /// milliseconds. Stage progress and endless level start at 1, not 0.
    /// </summary>
    public class ST_BaseInfo
    {
        public int nMoney;
        public int nGold;
        public int nSp;
        public long lLastSpRecover;
        public long lOlpresentTime;
        public int nRecSpCount;
        public int nCombat;
        public int nFriendPoint;
        public string strNickname = string.Empty;
        public string strAvatar = string.Empty;

        public int nStageProgress = 1;
        public int nEndlessMaxLevel = 1;

        public bool bFirstReward = true;
        public bool bTotalReward = true;
    }

    public class CTankInfo {
        public int nID;
        public int nLev;
    }
    public class ST_PropItem
    {
        public EM_PROPITEM nID;
        public int nNum;
    }

    public class ST_WingmanInfo
    {
        public string strTID;
        public int nWingmanID;
        public int nLevel;
        public int nIsActive;
    }

    public class ST_EquipInfo
    {
        public string strTID;
        public int nEquipID;
        public int nLevel;
        public CTBLInfo.EM_EquipType emType;
        public int nExp;
        public bool bIsActive;
    }

    /// <summary>
    /// GetEquipGainData fills these totals by summing over every active equipment entry.
    /// </summary>
    public class ST_EquipGainData
    {
        public float fAtk;
        public float fHP;
        public float fAtkSpeed;
        public float fMoveSpeed;

        public List<CTBLInfo.ST_Skill> listSkills = new List<CTBLInfo.ST_Skill>();
    }


    /// <summary>
    /// Built on first access through Instance; Destroy clears it, so the next access yields a
    /// fresh, empty profile.
    /// </summary>
    private static CPlayerInfo m_Instance;
    /// <summary>
    /// The SP setter and RecoverySP start and stop this timer, and Update advances it.
    /// </summary>
    public CTimerCtrl m_timeCtrlSP = new CTimerCtrl();
	public ST_BaseInfo m_pBaseInfo = new ST_BaseInfo();
    protected Dictionary<int, CTankInfo> m_dicTank = new Dictionary<int, CTankInfo>();
    private string m_strPlayerID;
    public DlgBaseInfoChg m_dlgBaseInfo;
    private bool bCostSPRes;
    public bool bSPRecovery;
    public Dictionary<EM_PROPITEM, ST_PropItem> m_dicPropItems = new Dictionary<EM_PROPITEM, ST_PropItem>();
    /// <summary>
    /// Both start empty; SetCurWingman writes a wingman TID here for position 1 or 2.
    /// </summary>
    public string m_strWingmanPos1ActiveID = string.Empty;
    public string m_strWingmanPos2ActiveID = string.Empty;
    /// <summary>
    /// Keyed by strTID; AddWingman uses Add, so a repeated TID throws ArgumentException.
    /// </summary>
    public Dictionary<string, ST_WingmanInfo> m_dicWingmans = new Dictionary<string, ST_WingmanInfo>();
    public Dictionary<string, ST_EquipInfo> m_dicEquips = new Dictionary<string, ST_EquipInfo>();
    public int m_nCurTankID;
    public EquipChangeDlg m_dlgEquipChange;

    /// <summary>
    /// Bag prop counts keyed by prop ID; GetBagPropNum reads a missing ID as 0.
    /// </summary>
    public Dictionary<int, int> m_dicBagProps = new Dictionary<int, int>();
    public PropChangeDlg m_dlgPropChange;

    /// <summary>
    /// Supply counts keyed by supply ID; GetSupplys only considers entries whose count is above 0.
    /// </summary>
    public Dictionary<int, int> m_dicSupplys = new Dictionary<int, int>();

    public CPlayerInfo()
    {

    }

    /// <summary>
    /// Creates the instance on first read with no locking, so it assumes single-threaded access.
    /// </summary>
    public static CPlayerInfo Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new CPlayerInfo();
			}
			return m_Instance;
		}
	}

	public static void Destroy()
	{
		m_Instance = null;
	}

    /// <summary>
    /// AddMoney goes through this setter, so every change made through it notifies base-info
    /// listeners.
    /// </summary>
    public int Money
    {
        get
        {
            return m_pBaseInfo.nMoney;
        }
        set
        {
            m_pBaseInfo.nMoney = value;
            if (m_dlgBaseInfo != null)
            {
                m_dlgBaseInfo();
            }
        }
    }

    public int Gold
    {
        get
        {
            return m_pBaseInfo.nGold;
        }
        set
        {
            m_pBaseInfo.nGold = value;
            if (m_dlgBaseInfo != null)
            {
                m_dlgBaseInfo();
            }
        }
    }

    public int CurTank
    {
        get
        {
            return m_nCurTankID;
        }
        set
        {
            m_nCurTankID = value;
            if (m_dlgBaseInfo != null)
            {
                m_dlgBaseInfo();
            }
        }
    }

    public int SP
    {
        get
        {
            return m_pBaseInfo.nSp;
        }

        set
        {
            m_pBaseInfo.nSp = value;
            // After storing the value, SP is compared with the configured maximum. Below it, the
            // timer starts only if it is idle, so repeated SP writes do not restart the countdown.
            // The timer gets the last recovery value and the recovery interval, both converted
            // from milliseconds to seconds, with RecoverySP as its callback. At or above the
            // maximum, the timer is stopped. For example, with a maximum of 100, setting 60 starts
            // an idle timer and setting 100 stops it.
            if (m_pBaseInfo.nSp < CGlobalConfig.GetConfigAsInt(Constants.SZMAXSP))
            {
                if (!m_timeCtrlSP.IsActive())
                {
                    m_timeCtrlSP.Start(((float)m_pBaseInfo.lLastSpRecover) / 1000f, ((float)CGlobalConfig.GetConfigAsInt(Constants.SZSPRECOVERYTIME)) / 1000f, RecoverySP);
                }
            }
            else
            {
                m_timeCtrlSP.Stop();
            }

            if (m_dlgBaseInfo != null)
            {
                m_dlgBaseInfo();
            }
        }
    }

    /// <summary>
    /// Unlike Money, this setter raises no base-info notification, and neither do Name or PlayerID.
    /// </summary>
    public int StageProgress
    {
        get
        {
            return m_pBaseInfo.nStageProgress;
        }
        set
        {
            m_pBaseInfo.nStageProgress = value;
        }
    }

    public string Name
    {
        get
        {
            return m_pBaseInfo.strNickname;
        }
        set
        {
            m_pBaseInfo.strNickname = value;
        }
    }

    public string Icon
    {
        get
        {
            return m_pBaseInfo.strAvatar;
        }

        set
        {
            m_pBaseInfo.strAvatar = value;

            if (m_dlgBaseInfo != null)
            {
                m_dlgBaseInfo();
            }
        }
    }

    public int Combat
    {
        get
        {
            return m_pBaseInfo.nCombat;
        }

        set
        {
            m_pBaseInfo.nCombat = value;

            if (m_dlgBaseInfo != null)
            {
                m_dlgBaseInfo();
            }
        }
    }


    public string PlayerID
    {
        get
        {
            return m_strPlayerID;
        }

        set
        {
            m_strPlayerID = value;
        }
    }

    public string SessionID
    {
        get;
        set;
    }

    public string UserID
    {
        get;
        set;
    }

    public int TopFightCount
    {
        get;
        set;
    }

    public int TopRank
    {
        get;
        set;
    }

    /// <summary>
    /// With bReg false the delegate is removed; removing one that was never added leaves the list
    /// unchanged.
    /// </summary>
    public void RegisterBaseInfoDlg(DlgBaseInfoChg dlg, bool bReg = true)
    {
        if (bReg)
        {
            m_dlgBaseInfo += dlg;
        }
        else
        {
            m_dlgBaseInfo -= dlg;
        }
    }

	/// <summary>
	/// The Money setter already notifies, so listeners run twice per AddMoney. A negative amount
	/// subtracts, and there is no lower bound.
	/// </summary>
	public void AddMoney(int money)
	{
		Money += money;

        if (m_dlgBaseInfo != null)
        {
            m_dlgBaseInfo();
        }
	}

	public void AddGold(int gold)
	{
		Gold += gold;

        if (m_dlgBaseInfo != null)
        {
            m_dlgBaseInfo();
        }
	}


    /// <summary>
    /// This is the timer callback. While SP is below the maximum, it stores the full recovery
    /// interval in lLastSpRecover and adds Constants.EVERYSPRECOVERY through the SP setter, which
    /// stops the timer once the maximum is reached. The sum is not capped at the maximum.
    /// </summary>
    public void RecoverySP()
    {
        if (SP < CGlobalConfig.GetConfigAsInt(Constants.SZMAXSP))
        {
            m_pBaseInfo.lLastSpRecover = CGlobalConfig.GetConfigAsInt(Constants.SZSPRECOVERYTIME);
            SP += Constants.EVERYSPRECOVERY;
        }
        else
        {
            m_timeCtrlSP.Stop();
        }
    }

    /// <summary>
    /// The SP setter already notifies, so this causes a second notification.
    /// </summary>
    public void SetCurSP(int nSP)
    {
        SP = nSP;

        if (m_dlgBaseInfo != null)
        {
            m_dlgBaseInfo();
        }
    }

	/// <summary>
	/// Passes callback on to LoadPlayerInfo. When there is no file, it seeds 2000 money and 1000
	/// gold and saves. When the file fails to load, it deletes the file, resets only money, gold
	/// and tanks, then seeds and saves the same way. Any other load result leaves the profile
	/// untouched here.
	/// </summary>
	public void Init(CGameDataMgr.LoadOver callback)
	{
        CGameDataMgr.EM_LoadRet retLoad = CGameDataMgr.Instance.LoadPlayerInfo(callback);
		switch(retLoad)
		{
            case CGameDataMgr.EM_LoadRet.EM_LoadRet_NoFile:
			{
				AddMoney(2000);
				AddGold(1000);
				CGameDataMgr.Instance.SavePlayerInfo();
			}
			break;
            case CGameDataMgr.EM_LoadRet.EM_LoadRet_FileErr:
			{
				CGameDataMgr.Instance.ClearPlayerDataFile();
				
				// Zeroing first makes the seeded totals exactly 2000 and 1000 whatever was partly
				// loaded; writing the fields directly skips notifications.
				m_pBaseInfo.nMoney = 0;
				m_pBaseInfo.nGold = 0;
				m_dicTank.Clear();
				
				AddMoney(2000);
				AddGold(1000);
				CGameDataMgr.Instance.SavePlayerInfo();
			}
			break;
		}
	}

    public void Update()
    {
        if (m_timeCtrlSP != null)
        {
            m_timeCtrlSP.Update();
        }
    }

    /// <summary>
    /// Add throws if the player already owns this tank ID; the level defaults to 1.
    /// </summary>
    public void AddNewTank(int nID, int nLev = 1)
    {
        CTankInfo tank = new CTankInfo();
        tank.nID = nID;
        tank.nLev = (int)nLev;
        m_dicTank.Add(tank.nID, tank);
    }

    /// <summary>
    /// Returns null when the tank is not owned.
    /// </summary>
    public CTankInfo GetTankInfo(int nID)
    {
        CTankInfo info = null;
        if (!m_dicTank.TryGetValue(nID, out info))
        {
        }

        return info;
    }

    /// <summary>
    /// An unowned ID does nothing. The level rises only if the result stays within the table's
    /// nMaxStar, otherwise nothing changes and no one is notified. For example, at level 3 with
    /// nMaxStar 5, adding 2 gives 5, but adding 3 is rejected.
    /// </summary>
    public void TankLvUp(int nID, int addLev)
    {
        CTankInfo cTank = GetTankInfo(nID);
        if (cTank != null)
        {
            CTBLInfo.ST_PlayerTank playTank = CTBLInfo.Inst.GetPlayerTank(nID);
            if (cTank.nLev + addLev <= playTank.nMaxStar)
            {
                cTank.nLev += addLev;

                if (m_dlgBaseInfo != null)
                {
                    m_dlgBaseInfo();
                }
            }
        }
    }

    public bool HasTank(int nID)
    {
        return m_dicTank.ContainsKey(nID);
    }

    /// <summary>
    /// Returns the live dictionary, so changes by the caller alter the profile directly.
    /// </summary>
    public Dictionary<int, CTankInfo> GetAllTank()
    {
        return m_dicTank;
    }

    /// <summary>
    /// Adds to an existing entry's count, or creates the entry with nNum.
    /// </summary>
    public void AddPropItem(EM_PROPITEM emType, int nNum)
    {
        ST_PropItem item = null;
        if(m_dicPropItems.TryGetValue(emType, out item))
        {
            item.nNum += nNum;
        }
        else
        {
            item = new ST_PropItem();
            item.nID = emType;
            item.nNum = nNum;
            m_dicPropItems.Add(item.nID, item);
        }
    }

    /// <summary>
    /// A missing entry is ignored, and the subtraction has no floor, so the count can fall below
    /// zero.
    /// </summary>
    public void CostPropItem(EM_PROPITEM emType, int nNum = 1)
    {
        ST_PropItem item = null;
        if(m_dicPropItems.TryGetValue(emType, out item))
        {
            item.nNum -= nNum;
        }
    }

    public ST_PropItem GetPropItem(EM_PROPITEM emType)
    {
        ST_PropItem item = null;
        if(m_dicPropItems.TryGetValue(emType, out item))
        {
        }

        return item;
    }

    /// <summary>
    /// A positive nIsActive is treated as a slot number, but SetCurWingman records only slots 1 and
    /// 2. The slot is recorded before the Add, so a duplicate TID that throws still leaves the slot
    /// ID set.
    /// </summary>
    public void AddWingman(string strTID, int nWingmanID, int nLevel, int nIsActive)
    {
        ST_WingmanInfo wingmanInfo = new ST_WingmanInfo();
        wingmanInfo.strTID = strTID;
        wingmanInfo.nWingmanID = nWingmanID;
        wingmanInfo.nLevel = nLevel;
        wingmanInfo.nIsActive = nIsActive;
        if (wingmanInfo.nIsActive > 0)
        {
            SetCurWingman(wingmanInfo.strTID, wingmanInfo.nIsActive);
        }

        m_dicWingmans.Add(wingmanInfo.strTID, wingmanInfo);
    }

    public ST_WingmanInfo GetWingman(string strTID)
    {
        ST_WingmanInfo wingmanInfo = null;
        m_dicWingmans.TryGetValue(strTID, out wingmanInfo);

        return wingmanInfo;
    }

    /// <summary>
    /// Scans for a wingman whose nIsActive equals nPos and returns null if none matches. If several
    /// share a slot, which one returns depends on dictionary enumeration order.
    /// </summary>
    public ST_WingmanInfo GetCurWingman(int nPos)
    {
        ST_WingmanInfo info = null;
        foreach(ST_WingmanInfo item in m_dicWingmans.Values)
        {
            if(item.nIsActive == nPos)
            {
                return item;
            }
        }

        return info;
    }

    /// <summary>
    /// Only the slot ID fields change, not nIsActive in m_dicWingmans, so GetCurWingman and these
    /// fields agree only if callers keep them in step.
    /// </summary>
    public void SetCurWingman(string strTID, int nPos)
    {
        if( nPos == 1 )
        {
            m_strWingmanPos1ActiveID = strTID;
        }
        else if( nPos == 2 )
        {
            m_strWingmanPos2ActiveID = strTID;
        }
    }

    public void RegisterEquipChgDlg(EquipChangeDlg dlg, bool bReg = true)
    {
        if (bReg)
        {
            m_dlgEquipChange += dlg;
        }
        else
        {
            m_dlgEquipChange -= dlg;
        }
    }

    /// <summary>
    /// emType is copied from the equipment table row for nEquipID. Add throws on a repeated TID.
    /// </summary>
    public void AddEquip(string strTID, int nEquipID, int nLevel, int nExp, bool bIsActive)
    {
        CTBLInfo.ST_Equip equipInfo = CTBLInfo.Inst.GetEquip(nEquipID);
        ST_EquipInfo equip = new ST_EquipInfo();
        equip.strTID = strTID;
        equip.nEquipID = nEquipID;
        equip.nLevel = nLevel;
        equip.emType = equipInfo.emType;
        equip.nExp = nExp;
        equip.bIsActive = bIsActive;

        m_dicEquips.Add(strTID, equip);
    }

    public ST_EquipInfo GetEquip(string strTID)
    {
        ST_EquipInfo equip = null;
        m_dicEquips.TryGetValue(strTID, out equip);

        return equip;
    }

    /// <summary>
    /// Collects inactive equipment with a matching table nBaseID, excluding the entry whose TID
    /// equals tid; entries with no table row are skipped.
    /// </summary>
    public List<ST_EquipInfo> GetEquipByBaseID(int nBaseID, string tid)
    {
        List<ST_EquipInfo> list = new List<ST_EquipInfo>();
        foreach (ST_EquipInfo equip in m_dicEquips.Values)
        {
            CTBLInfo.ST_Equip equipInfo = CTBLInfo.Inst.GetEquip(equip.nEquipID);
            if (tid != equip.strTID && !equip.bIsActive && equipInfo != null && equipInfo.nBaseID == nBaseID)
            {
                list.Add(equip);
            }
        }
        return list;
    }

    /// <summary>
    /// Same filter as GetEquipByBaseID, but it matches the table's equipment type instead of the
    /// base ID.
    /// </summary>
    public List<ST_EquipInfo> GetEquipByType(CTBLInfo.EM_EquipType emType, string tid)
    {
        List<ST_EquipInfo> list = new List<ST_EquipInfo>();
        foreach (ST_EquipInfo equip in m_dicEquips.Values)
        {
            CTBLInfo.ST_Equip equipInfo = CTBLInfo.Inst.GetEquip(equip.nEquipID);
            if (tid != equip.strTID && !equip.bIsActive && equipInfo != null && equipInfo.emType == emType)
            {
                list.Add(equip);
            }
        }
        return list;
    }

    /// <summary>
    /// Removing a TID that is not present does nothing.
    /// </summary>
    public void DeleteEquip(string strTID)
    {
        m_dicEquips.Remove(strTID);
    }

    /// <summary>
    /// Filters a copy of the equipment list down to active entries. Each stat adds the base value
    /// plus the per-level increment times (level − 1); for example, fAtk 10 with fAtkAdt 2 at level
    /// 4 gives 10 + 2×3 = 16. A skill is added only when nSkillID is nonzero.
    /// </summary>
    public ST_EquipGainData GetEquipGainData()
    {
        List<ST_EquipInfo> list = new List<ST_EquipInfo>(m_dicEquips.Values).FindAll(delegate(ST_EquipInfo equipInfo){
            return equipInfo.bIsActive;
        });

        ST_EquipGainData gainData = new ST_EquipGainData();
        list.ForEach(delegate(ST_EquipInfo equipInfo){
            CTBLInfo.ST_Equip equipTable = CTBLInfo.Inst.GetEquip(equipInfo.nEquipID);
            gainData.fAtk += equipTable.fAtk + equipTable.fAtkAdt * (equipInfo.nLevel - 1);
            gainData.fHP += equipTable.fHp + equipTable.fHpAdt * (equipInfo.nLevel - 1);
            gainData.fAtkSpeed += equipTable.fAtkSpeed + equipTable.fAtkSpeedAdt * (equipInfo.nLevel - 1);
            gainData.fMoveSpeed += equipTable.fMoveSpeed + equipTable.fMoveSpeedAdt * (equipInfo.nLevel - 1);
            if (equipTable.nSkillID != 0)
                gainData.listSkills.Add(CTBLInfo.Inst.GetSkill(equipTable.nSkillID));
        });

        return gainData;
    }

    /// <summary>
    /// Returns the first active entry whose stored emType matches, or null when none does.
    /// </summary>
    public ST_EquipInfo GetActiveEquipByType(CTBLInfo.EM_EquipType emEquipType)
    {
        return new List<ST_EquipInfo>(m_dicEquips.Values).Find(delegate(ST_EquipInfo equipInfo)
        {
            return equipInfo.bIsActive && equipInfo.emType == emEquipType;
        });
    }

    /// <summary>
    /// TryGetValue sets nNum to 0 on a miss, so unknown IDs read as 0.
    /// </summary>
    public int GetBagPropNum(int nPropID)
    {
        int nNum = 0;
        m_dicBagProps.TryGetValue(nPropID, out nNum);

        return nNum;
    }

    /// <summary>
    /// Creates or increments the count, then raises the prop-change delegate.
    /// </summary>
    public void AddBagProp(int nPropID, int nNum)
    {
        if(!m_dicBagProps.ContainsKey(nPropID) )
        {
            m_dicBagProps.Add(nPropID, nNum);
        }
        else
        {
            m_dicBagProps[nPropID] += nNum;
        }

        if (m_dlgPropChange != null)
        {
            m_dlgPropChange();
        }
    }

    /// <summary>
    /// Overwrites the count instead of adding to it, and notifies the same way as AddBagProp.
    /// </summary>
    public void SetBagProp(int nPropID, int nNum)
    {
        if (!m_dicBagProps.ContainsKey(nPropID))
        {
            m_dicBagProps.Add(nPropID, nNum);
        }
        else
        {
            m_dicBagProps[nPropID] = nNum;
        }

        if (m_dlgPropChange != null)
        {
            m_dlgPropChange();
        }
    }

    public int GetSupply(int nID)
    {
        int nNum = 0;
        m_dicSupplys.TryGetValue(nID, out nNum);

        return nNum;
    }

    /// <summary>
    /// Unlike the bag-prop methods, supply changes raise no notification.
    /// </summary>
    public void AddSupply(int nID, int nNum)
    {
        if (!m_dicSupplys.ContainsKey(nID))
        {
            m_dicSupplys.Add(nID, nNum);
        }
        else
        {
            m_dicSupplys[nID] += nNum;
        }
    }

    public void SetSupply(int nID, int nNum)
    {
        if (!m_dicSupplys.ContainsKey(nID))
        {
            m_dicSupplys.Add(nID, nNum);
        }
        else
        {
            m_dicSupplys[nID] = nNum;
        }
    }

    /// <summary>
    /// A supply is kept when its count is above 0 and (nApplyBattleType &amp; type) == type. For
    /// example, nApplyBattleType 5 passes for Random (5&amp;4=4) but fails for Endless (5&amp;2=0).
    /// Only the first supply found for each type is kept, in key enumeration order; later ones with
    /// the same type are logged by ID through Debug.Log and skipped.
    /// </summary>
    public Dictionary<EM_SupplyType, CTBLInfo.ST_Supply> GetSupplys(EM_SupplyBattleType emBattleType)
    {
        Dictionary<EM_SupplyType, CTBLInfo.ST_Supply> dicSuppliesType = new Dictionary<EM_SupplyType, CTBLInfo.ST_Supply>();
        foreach(int nID in m_dicSupplys.Keys)
        {
            CTBLInfo.ST_Supply info = CTBLInfo.Inst.GetSupply(nID);
            if (m_dicSupplys[nID] > 0)
            {
                if (dicSuppliesType.ContainsKey((EM_SupplyType)info.nType)) Debug.Log(info.nID);

                if ((info.nApplyBattleType & (int)emBattleType) == (int)emBattleType && !dicSuppliesType.ContainsKey((EM_SupplyType)info.nType))
                {
                    dicSuppliesType.Add((EM_SupplyType)info.nType, info);
                }
            }
        }

        return dicSuppliesType;
    }

    /// <summary>
    /// Total combat is the table combat for the current tank at its owned level plus
    /// GetCurEquipCombat.
    /// </summary>
    public int GetCurCombat()
    {
        CTankInfo curTankInfo = GetTankInfo(CurTank);
        CTBLInfo.ST_Tank tankInfo = curTankInfo == null ? null : CTBLInfo.Inst.GetTank(CurTank, curTankInfo.nLev);
        if(tankInfo == null)
        {
            // An unowned current tank, or no table row for this tank and level, gives 0, without
            // adding equipment combat.
            return 0;
        }
        int totalCombat = tankInfo.nCombat;
        int equipCombat = GetCurEquipCombat();

        return totalCombat + equipCombat;
    }

    /// <summary>
    /// Sums nCombat plus nCombatLvUp times (level − 1) over active equipment; for example, nCombat
    /// 50 with nCombatLvUp 5 at level 3 gives 60.
    /// </summary>
    public int GetCurEquipCombat()
    {
        int combat = 0;
        List<ST_EquipInfo> list = new List<ST_EquipInfo>(m_dicEquips.Values).FindAll(delegate(ST_EquipInfo equipInfo){
            return equipInfo.bIsActive;
        });

        foreach(ST_EquipInfo info in list)
        {
            CTBLInfo.ST_Equip equipTable = CTBLInfo.Inst.GetEquip(info.nEquipID);
            combat += equipTable.nCombat + equipTable.nCombatLvUp * (info.nLevel-1);
        }

        return combat;
    }
}
