/*
 * Checks the player profile: login and loading through GameMain, the SP refill timer,
 * CPlayerInfo's rules for money, tanks, props, wingmen, bag and equipment, supply filtering by
 * battle type, and the encoded save files and error log. The constructor resets all shared state
 * before every test. GameFixture.StartGame is used where a logged-in profile is needed.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class PlayerTests
{
    public PlayerTests()
    {
        GameFixture.Reset();
    }

    [Fact]
    public void StartLogsInAndLoadsTheProfile()
    {
        // The delegate is registered before GameMain starts, so loading the profile must call it
        // at least once.
        int told = 0;
        CPlayerInfo.Instance.RegisterBaseInfoDlg(() => told++);
        new GameObject("GameMain").AddComponent<GameMain>();
        StandIn.Run(0.1f);

        CPlayerInfo p = CPlayerInfo.Instance;
        Assert.NotEmpty(p.PlayerID);
        Assert.Equal(30, CGlobalConfig.GetConfigAsInt(Constants.SZMAXSP));
        Assert.Equal("Commander", p.Name);
        Assert.Equal("Avatar1", p.Icon);
        Assert.Equal(new[] { 5000, 300, 20, 1, 2 }, new[] { p.Money, p.Gold, p.SP, p.CurTank, p.StageProgress });
        Assert.Equal(6, p.GetAllTank().Count);
        Assert.Equal(2, p.GetTankInfo(1).nLev);
        Assert.Equal("w1", p.m_strWingmanPos1ActiveID);
        Assert.Equal(2, p.m_dicWingmans.Count);
        Assert.True(p.GetEquip("e2").bIsActive);
        Assert.Equal(CTBLInfo.EM_EquipType.EM_EquipType_Armor, p.GetEquip("e2").emType);
        Assert.Equal(3, p.GetBagPropNum(1));
        Assert.Equal(1, p.GetSupply(5));
        Assert.Equal(20, CStartHelperMgr.Instance.nStartHelpProgress);
        Assert.True(told > 0);
        // Logging in also writes the account file.
        Assert.True(File.Exists(CGameDataMgr.PATH_DATA + CGameDataMgr.FILE_ACCOUNT));
    }

    [Fact]
    public void SpRefillsOnTheTimerUpToTheMax()
    {
        GameFixture.StartGame();
        CPlayerInfo p = CPlayerInfo.Instance;
        // The running timer is stopped first, so the new recovery time of 1000 and the
        // last-recover value of 500 take effect from here.
        p.m_timeCtrlSP.Stop();
        CGlobalConfig.SetConfig(Constants.SZSPRECOVERYTIME, "1000");
        p.m_pBaseInfo.lLastSpRecover = 500;
        p.SP = 28;

        // The first point arrives between 0.4 s and 0.6 s, consistent with 1000 - 500 leaving half
        // a second. Another second reaches the max of 30, and the timer then stops, with no
        // further gain.
        StandIn.Run(0.4f);
        Assert.Equal(28, p.SP);
        StandIn.Run(0.2f);
        Assert.Equal(29, p.SP);
        StandIn.Run(1f);
        Assert.Equal(30, p.SP);
        Assert.False(p.m_timeCtrlSP.IsActive());
        StandIn.Run(2f);
        Assert.Equal(30, p.SP);
    }

    [Fact]
    public void ProfileRules()
    {
        CPlayerInfo p = CPlayerInfo.Instance;
        int told = 0;
        p.RegisterBaseInfoDlg(() => told++);
        p.AddMoney(100);
        p.AddGold(5);
        // By this point the registered delegate has run four times.
        Assert.Equal(new[] { 100, 5, 4 }, new[] { p.Money, p.Gold, told });

        p.AddNewTank(2, 2);
        // A level-up call with 2 leaves tank 2 at level 2, and one with 1 raises it to 3. Adding a
        // tank the player already has throws.
        p.TankLvUp(2, 2);
        Assert.Equal(2, p.GetTankInfo(2).nLev);
        p.TankLvUp(2, 1);
        Assert.Equal(3, p.GetTankInfo(2).nLev);
        Assert.Throws<ArgumentException>(() => p.AddNewTank(2));

        p.AddPropItem(CPlayerInfo.EM_PROPITEM.EM_PROPITEM_PROUP, 2);
        p.CostPropItem(CPlayerInfo.EM_PROPITEM.EM_PROPITEM_PROUP);
        Assert.Equal(1, p.GetPropItem(CPlayerInfo.EM_PROPITEM.EM_PROPITEM_PROUP).nNum);

        // Adding wingman "a" with position 2 makes it that position's active one; "b" becomes the
        // current wingman at position 3.
        p.AddWingman("a", 1, 1, 2);
        p.AddWingman("b", 2, 1, 3);
        Assert.Equal("a", p.m_strWingmanPos2ActiveID);
        Assert.Equal("b", p.GetCurWingman(3).strTID);

        // Adds to a bag prop accumulate (2 + 3 = 5), Set overwrites, and an unheld prop reads 0.
        p.AddBagProp(1, 2);
        p.AddBagProp(1, 3);
        p.SetBagProp(2, 7);
        Assert.Equal(new[] { 5, 7, 0 }, new[] { p.GetBagPropNum(1), p.GetBagPropNum(2), p.GetBagPropNum(3) });
    }

    [Fact]
    public void EquipmentGainsCombatAndQueries()
    {
        CPlayerInfo p = CPlayerInfo.Instance;
        // With no current tank, combat is 0.
        Assert.Equal(0, p.GetCurCombat());
        p.AddNewTank(1, 2);
        p.CurTank = 1;
        p.AddEquip("g1", 1001, 3, 0, true);
        p.AddEquip("g2", 1004, 1, 0, false);
        p.AddEquip("a1", 1002, 2, 0, true);

        // Only active equipment counts: the inactive g2 adds no attack and no skill. Combat is the
        // tank's table value plus 140 and 120.
        CPlayerInfo.ST_EquipGainData gain = p.GetEquipGainData();
        Assert.Equal(14f, gain.fAtk);
        Assert.Equal(40f, gain.fHP);
        Assert.Empty(gain.listSkills);
        Assert.Equal(CTBLInfo.Inst.GetTank(1, 2).nCombat + 140 + 120, p.GetCurCombat());

        // These queries leave out the equipment named by the second argument. Deleting the active
        // armour leaves none of that type.
        Assert.Equal("g2", Assert.Single(p.GetEquipByBaseID(1, "x")).strTID);
        Assert.Empty(p.GetEquipByBaseID(1, "g2"));
        Assert.Equal("g2", Assert.Single(p.GetEquipByType(CTBLInfo.EM_EquipType.EM_EquipType_Gun, "g1")).strTID);
        Assert.Equal("a1", p.GetActiveEquipByType(CTBLInfo.EM_EquipType.EM_EquipType_Armor).strTID);
        p.DeleteEquip("a1");
        Assert.Null(p.GetActiveEquipByType(CTBLInfo.EM_EquipType.EM_EquipType_Armor));
    }

    [Fact]
    public void SuppliesMatchTheBattleTypeBits()
    {
        CPlayerInfo p = CPlayerInfo.Instance;
        p.AddSupply(2, 1);
        p.AddSupply(3, 1);
        p.AddSupply(6, 0);

        // Each query returns only supplies whose allowed battle types include the asked type,
        // keyed by supply type: two for normal, only supply 2 for random, none for endless.
        var normal = p.GetSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Normal);
        var random = p.GetSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Random);
        var endless = p.GetSupplys(CPlayerInfo.EM_SupplyBattleType.EM_SupplyBattleType_Endless);
        Assert.Equal(2, normal.Count);
        Assert.Equal(2, random[CPlayerInfo.EM_SupplyType.EM_SupplyType_Speed].nID);
        Assert.Single(random);
        Assert.Empty(endless);
    }

    [Fact]
    public void AccountAndConfigFilesRoundTripEncoded()
    {
        CGameDataMgr data = CGameDataMgr.Instance;
        data.SaveAccount("pilot", "secret");
        byte[] raw = File.ReadAllBytes(CGameDataMgr.PATH_DATA + CGameDataMgr.FILE_ACCOUNT);
        // The saved account must not contain the name as plain UTF-16 text, yet LoadAccount
        // returns both values unchanged.
        Assert.DoesNotContain("pilot", System.Text.Encoding.Unicode.GetString(raw));
        string account, password;
        Assert.Equal(CGameDataMgr.EM_LoadRet.EM_LoadRet_Succ, data.LoadAccount(out account, out password));
        Assert.Equal("pilot", account);
        Assert.Equal("secret", password);

        CUISimRocker.bShadowOpen = true;
        CUISimRocker.emSimRockerType = CUISimRocker.EM_SIMROCKER.EM_SIMROCKER_Follow;
        // The statics are changed after saving, so a successful load has to restore the saved
        // values.
        data.SaveGameConfig();
        CUISimRocker.bShadowOpen = false;
        CUISimRocker.emSimRockerType = CUISimRocker.EM_SIMROCKER.EM_SIMROCKER_Fixed;
        Assert.Equal(CGameDataMgr.EM_LoadRet.EM_LoadRet_Succ, data.LoadGameConfig());
        Assert.True(CUISimRocker.bShadowOpen);
        Assert.Equal(CUISimRocker.EM_SIMROCKER.EM_SIMROCKER_Follow, CUISimRocker.emSimRockerType);

        // Random bytes give FileErr, and a missing file gives NoFile.
        File.WriteAllBytes(CGameDataMgr.PATH_DATA + CGameDataMgr.FILE_CONFIG, new byte[] { 1, 2, 3, 4, 5 });
        Assert.Equal(CGameDataMgr.EM_LoadRet.EM_LoadRet_FileErr, data.LoadGameConfig());
        File.Delete(CGameDataMgr.PATH_DATA + CGameDataMgr.FILE_CONFIG);
        Assert.Equal(CGameDataMgr.EM_LoadRet.EM_LoadRet_NoFile, data.LoadGameConfig());
    }

    [Fact]
    public void WarningsAndErrorsGoToTheDatedLog()
    {
        DateTime now = DateTime.Now;
        // The folder is year-month-day with no zero padding. Deleting the file first stops old
        // content from passing the checks.
        string file = Path.Combine(CGameDataMgr.LOGPATH, now.Year + "-" + now.Month + "-" + now.Day, "Log.txt");
        if (File.Exists(file)) File.Delete(file);
        CGameDataMgr.Instance.ProcessException("plain note", "", LogType.Log);
        CGameDataMgr.Instance.ProcessException("tank missing", "at Battle", LogType.Error);
        // A Log-type message is not written; an Error is written with its stack trace, read back
        // as UTF-16.
        string log = File.ReadAllText(file, System.Text.Encoding.Unicode);
        Assert.Contains("[Error]:tank missing", log);
        Assert.Contains("at Battle", log);
        Assert.DoesNotContain("plain note", log);
    }
}
