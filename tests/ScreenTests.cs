/*
 * Opens the game's menus through CUIManager on the profile that GameFixture.StartGame logs in. It
 * checks that each screen fills its labels and grids from that data, reacts to clicks and hides on
 * close. Open creates a screen and Touch sends OnClick; both then run 0.1 s so replies, layout and
 * any follow-up screens settle before assertions. Row reads a component from one grid element.
 */
using UnityEngine;
using Xunit;
using UI = CUIManager.EM_UIList;

/// <summary>The screens, opened as the game's menus open them, on the player the server stand-in starts with.</summary>
[Collection("Game")]
public class ScreenTests
{
    public ScreenTests()
    {
        GameFixture.StartGame();
    }

    /// <summary>
    /// The short run after CreateUI lets the screen receive its data and lay out its grid before
    /// the component is returned.
    /// </summary>
    internal static T Open<T>(UI id) where T : CUIBase
    {
        CUIManager.Inst.CreateUI(id);
        StandIn.Run(0.1f);
        return CUIManager.Inst.GetUIComponent<T>(id);
    }

    /// <summary>
    /// OnClick is sent by name, as the UI's buttons receive it, and the following run lets any
    /// server round trip complete.
    /// </summary>
    internal static void Touch(Component target)
    {
        target.gameObject.SendMessage("OnClick");
        StandIn.Run(0.1f);
    }

    static T Row<T>(UIGrid grid, int idx) where T : Component
    {
        return grid.GetItemByIdx(idx).ele.GetComponent<T>();
    }

    [Fact]
    public void NoticeBoardListsTheNoticesShowsTheClickedOneAndCloses()
    {
        CUIBillboard board = Open<CUIBillboard>(UI.EM_UIList_Billboard);

        Assert.Equal("Commander", board.m_uiBaseInfo.m_uiLabelName.text);
        Assert.Equal("5000", board.m_uiBaseInfo.m_uiLabelMoney.text);
        Assert.Equal("300", board.m_uiBaseInfo.m_uiLabelGold.text);
        Assert.Equal("20/30", board.m_uiBaseInfo.m_uiLabelSP.text);
        // Three notices are listed, spaced 60 apart, with the first selected and its text shown.
        Assert.Equal(3, board.m_uiGrid.GetItemCount());
        CUIBillboardItem first = Row<CUIBillboardItem>(board.m_uiGrid, 0), second = Row<CUIBillboardItem>(board.m_uiGrid, 1);
        Assert.Equal("Welcome, Commander", first.m_uiLabelSecondTitle.text);
        Assert.Equal("NEWboomUI200", first.m_uiSpriteType.spriteName);
        Assert.Equal("NEWboomUI199", second.m_uiSpriteType.spriteName);
        Assert.Equal("NEWboomUI202", second.m_uiSpriteTag.spriteName);
        Assert.False(Row<CUIBillboardItem>(board.m_uiGrid, 2).m_uiSpriteTag.gameObject.activeSelf);
        Assert.Equal(-60, second.transform.localPosition.y);
        Assert.Equal("Welcome", board.m_uiLabelTitle.text);
        Assert.Equal("Thanks for playing.\nGood luck on the battlefield!", Row<UILabel>(board.m_uiGridText, 0).text);
        Assert.True(first.m_uiSpriteSquare.gameObject.activeSelf);

        // Clicking the second notice moves the selection marker to it and replaces the title and
        // body.
        Touch(second);
        Assert.Equal("Update 1.0.21", board.m_uiLabelTitle.text);
        Assert.StartsWith("The Drill tank has arrived.\n", Row<UILabel>(board.m_uiGridText, 0).text);
        Assert.False(first.m_uiSpriteSquare.gameObject.activeSelf);
        Assert.True(second.m_uiSpriteSquare.gameObject.activeSelf);

        Touch(board.m_uiBtnClose);
        Assert.False(board.gameObject.activeSelf);
    }

    [Fact]
    public void ChapterRewardsReuseTheirRowsAndHideTheExtras()
    {
        // The screen is created hidden, filled with Refresh and only then shown.
        CUIManager.Inst.CreateUI(UI.EM_UIList_CharRewrad, false);
        CUICharpterRewrad win = CUIManager.Inst.GetUIComponent<CUICharpterRewrad>(UI.EM_UIList_CharRewrad);
        win.Refresh(1);
        CUIManager.Inst.SetUIVisible(UI.EM_UIList_CharRewrad, true);
        StandIn.Run(0.1f);
        Assert.Equal(4, win.grid.GetItemCount());
        CUICharpterRewardSlot slot = Row<CUICharpterRewardSlot>(win.grid, 1);
        Assert.Equal("Cash", slot.m_txtItemDes.text);
        Assert.Equal("10", slot.m_ItemNum.text);
        Assert.Equal("6", slot.m_StarNum.text);
        Assert.Equal("Icon_Cash", slot.m_imgIcon.spriteName);
        Assert.Equal("Common", slot.m_imgIcon.atlas.name);
        // Rows sit 80 apart, so row 3 is at -240.
        Assert.Equal(-240, Row<Transform>(win.grid, 3).localPosition.y);

        CUIManager.Inst.SetUIVisible(UI.EM_UIList_CharRewrad, false);
        // Refresh(2) reuses the same row objects: the count stays 4, the unused rows 2 and 3 are
        // hidden rather than removed, and the reused slot shows the new reward.
        win.Refresh(2);
        CUIManager.Inst.SetUIVisible(UI.EM_UIList_CharRewrad, true);
        StandIn.Run(0.1f);
        Assert.Equal(4, win.grid.GetItemCount());
        Assert.Same(slot, Row<CUICharpterRewardSlot>(win.grid, 1));
        Assert.Equal("Prop-2", slot.m_txtItemDes.text);
        Assert.True(slot.gameObject.activeSelf);
        Assert.False(Row<Transform>(win.grid, 2).gameObject.activeSelf);
        Assert.False(Row<Transform>(win.grid, 3).gameObject.activeSelf);

        Touch(win.m_btnClose);
        Assert.False(win.gameObject.activeSelf);
    }

    [Fact]
    public void FriendsRankingSortsBothTabsAndRemovesExtraRows()
    {
        CUICommonRankList list = Open<CUICommonRankList>(UI.EM_UIList_CommonRankList);
        string[] names = { "Sparrow", "Viper", "Ironclad", "Boulder" };
        Assert.Equal(4, list.m_uiGridList.GetItemCount());
        for (int i = 0; i < 4; i++)
        {
            CUIMainBoardListInfo row = Row<CUIMainBoardListInfo>(list.m_uiGridList, i);
            Assert.Equal(names[i], row.m_uiLabelName.text);
            Assert.Equal((i + 1).ToString(), row.m_uiLabelValue.text);
            Assert.Equal(-80 * i, row.transform.localPosition.y);
        }
        Assert.Equal("Avatar3", Row<CUIMainBoardListInfo>(list.m_uiGridList, 0).m_uiSpriteAvatar.spriteName);

        // rows left from an earlier, longer list
        GameObject[] extra = new GameObject[2];
        // Two extra rows are added at indices 4 and 5, as if left from a longer list. Switching
        // tabs must destroy them; Unity's == null is true for destroyed objects.
        for (int i = 0; i < 2; i++)
            list.m_uiGridList.AddItem(4 + i, extra[i] = (GameObject)Object.Instantiate(list.m_uiPlayerListInfoRoot.objTarget));
        Touch(list.m_uiToggleEndless);
        Assert.False(list.m_uiTogglePK.value);
        Assert.Equal(4, list.m_uiGridList.GetItemCount());
        Assert.True(extra[0] == null && extra[1] == null);
        // The endless tab sorts by score, highest first, and shows each score as "Floor N".
        int[] scores = { 40, 15, 8, 5 };
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(scores[i], Row<CUIMainBoardListInfo>(list.m_uiGridList, i).Score);
            Assert.Equal("Floor " + scores[i], Row<CUIMainBoardListInfo>(list.m_uiGridList, i).m_uiLabelValue.text);
        }

        Touch(list.m_uiButtonClose);
        Assert.False(list.gameObject.activeSelf);
    }

    [Fact]
    public void EndlessRankingShowsTheBoardAndOwnRowAndKeepsThemOnAnotherCode()
    {
        CUIEndlessRank rank = Open<CUIEndlessRank>(UI.EM_UIList_EndlessRank);
        Assert.Equal(5, rank.m_uiGrid.GetItemCount());
        CUIEndlessRankItem top = Row<CUIEndlessRankItem>(rank.m_uiGrid, 0);
        Assert.Equal("1", top.m_uiLabelRank.text);
        Assert.Equal("Boulder", top.m_uiLabelName.text);
        Assert.Equal("Floor 40", top.m_uiLabelLevel.text);
        Assert.Equal("TankIcon6", top.m_uiSpriteTank.spriteName);
        Assert.Equal("3 Star", top.m_uiLabelTankLevel.text);
        Assert.Equal("Tank-6", top.m_uiLabelTankName.text);
        Assert.True(top.gameObject.activeInHierarchy);
        CUIEndlessRankItem self = rank.selfRankItem;
        Assert.Equal("4", self.m_uiLabelRank.text);
        Assert.Equal("Floor 12", self.m_uiLabelLevel.text);
        Assert.Equal("Commander", self.m_uiLabelName.text);
        Assert.Equal("2 Star", self.m_uiLabelTankLevel.text);

        // Setting the player's server record to 0 and reloading keeps the same row objects, the
        // five-row board and the player's own rank of 4.
        GameFixture.Server.GetPlayer(CPlayerInfo.Instance.PlayerID)["endlessMaxLevel"] = 0;
        rank.LoadComplete(null);
        StandIn.Run(0.1f);
        Assert.Same(top, Row<CUIEndlessRankItem>(rank.m_uiGrid, 0));
        Assert.Equal(5, rank.m_uiGrid.GetItemCount());
        Assert.Equal("4", self.m_uiLabelRank.text);

        Touch(rank.m_uiBtnClose);
        Assert.False(rank.gameObject.activeSelf);
    }

    [Fact]
    public void QuestsSyncClaimGrantsShowsTheIncomeAndResyncs()
    {
        CUIQuestAndAchievement win = Open<CUIQuestAndAchievement>(UI.EM_UIList_Quest);
        Assert.Equal(3, CQuest.Instance.GetQuest().Length);
        CUIQuestItem quest = Row<CUIQuestItem>(win.gridQuest, 0);
        Assert.Equal("Play 1 battle today", quest.txtQuestDes.text);
        Assert.Equal("3/3", quest.txtProgress.text);
        Assert.Equal("Coin x100", quest.aryValue[0].text);
        Assert.Equal("Icon_Coin", quest.aryIcon[0].spriteName);
        Assert.False(quest.aryIcon[1].gameObject.activeSelf);
        Assert.Equal(0.4f, Row<CUIQuestItem>(win.gridQuest, 1).progress.value);
        Assert.False(Row<CUIQuestItem>(win.gridQuest, 1).btnReceive.gameObject.activeSelf);

        // Claiming the first quest adds 100 money (5000 to 5100), updates the top bar and opens
        // the income window with one reward row.
        Touch(quest.btnReceive);
        Assert.Equal(5100, CPlayerInfo.Instance.Money);
        Assert.Equal("5100", win.m_pBoardBaseInfo.m_uiLabelMoney.text);
        CUIIncomeShow income = CUIManager.Inst.GetUIComponent<CUIIncomeShow>(UI.EM_UIList_IncomeShow);
        Assert.True(income.gameObject.activeSelf);
        Assert.Equal(1, income.m_uiGrid.GetItemCount());
        Assert.Equal("Coin x100", income.m_uiGrid.GetItemByIdx(0).ele.GetComponentInChildren<UILabel>().text);
        Assert.Equal("Icon_Coin", income.m_uiGrid.GetItemByIdx(0).ele.GetComponentInChildren<UISprite>().spriteName);
        Assert.True(CQuest.Instance.GetQuest()[0].reward);
        Touch(income.m_uiBtnClose);
        Assert.False(income.gameObject.activeSelf);

        // quest 3 was claimed before: the reply carries no income
        Touch(Row<CUIQuestItem>(win.gridQuest, 2).btnReceive);
        Assert.Equal(5100, CPlayerInfo.Instance.Money);
        Assert.False(income.gameObject.activeSelf);

        // Switching to achievements unticks the quest tab and hides its panel. Each row's status
        // text and colour follow its state: claim, in progress or claimed.
        Touch(win.toggleAchievement);
        Assert.False(win.toggleQuest.value);
        Assert.False(win.goQuest.activeSelf);
        CUIAchievementItem ach = Row<CUIAchievementItem>(win.gridAchievement, 0);
        Assert.Equal("Veteran", ach.txtTittle.text);
        Assert.Equal("Claim", ach.txtStage.text);
        Assert.Equal(ach.receive.stage, ach.txtStage.color);
        Assert.Equal("In progress", Row<CUIAchievementItem>(win.gridAchievement, 1).txtStage.text);
        Assert.Equal("Claimed", Row<CUIAchievementItem>(win.gridAchievement, 2).txtStage.text);
        Assert.Equal(0, Row<CUIAchievementItem>(win.gridAchievement, 2).progress.value);

        // Claiming adds 20 gold (300 to 320) and marks the row claimed; touching it again adds
        // nothing.
        Touch(ach);
        Assert.Equal(320, CPlayerInfo.Instance.Gold);
        Assert.True(income.gameObject.activeSelf);
        Assert.Equal(1, income.m_uiGrid.GetItemCount());
        Assert.Equal("Claimed", ach.txtStage.text);
        Assert.Equal(ach.completed.backGroup, ach.backGroup.color);
        Touch(ach);
        Assert.Equal(320, CPlayerInfo.Instance.Gold);

        // a shorter list on a resync hides the rows left over
        GameFixture.Server.GetPlayer(CPlayerInfo.Instance.PlayerID)["_achievements"].AsArray().RemoveAt(2);
        win.SyncRefreshUI();
        StandIn.Run(0.1f);
        Assert.False(Row<CUIAchievementItem>(win.gridAchievement, 2).gameObject.activeSelf);
    }
}
