using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The xUnit collection keeps these tests from running in parallel with other tests in the Game
/// collection.
/// </summary>
[Collection("Game")]
public class ServerTests
{
    /// <summary>
    /// Runs before every test in this class, so each Fact begins from GameFixture.StartGame.
    /// </summary>
    public ServerTests()
    {
        GameFixture.StartGame();
    }

    /// <summary>
    /// A window counts only when it exists and its GameObject is active, so a hidden window returns
    /// null just like a missing one.
    /// </summary>
    static CUIBase Window(CUIManager.EM_UIList id)
    {
        CUIBase ui = CUIManager.Inst.GetUIComponent<CUIBase>(id);
        return ui != null && ui.gameObject.activeSelf ? ui : null;
    }

    /// <summary>
    /// Returns null when no message box is showing, which lets tests assert that no error appeared.
    /// </summary>
    static string BoxText()
    {
        CUIMsgBox box = (CUIMsgBox)Window(CUIManager.EM_UIList.EM_UIList_MsgBox);
        return box == null ? null : box.m_uiLabelMsg.text;
    }

    [Fact]
    public void RequestShowsLoadingThenCallsBackWithTheReply()
    {
        JSONNode reply = null;
        // The loading window is already up when this returns, but the reply arrives only after one
        // frame is ticked.
        Server.Instance.SendToPlayer("friend_list", null, json => reply = json);
        Assert.NotNull(Window(CUIManager.EM_UIList.EM_UIList_Loading));
        StandIn.Tick(StandIn.FrameTime);
        Assert.Null(Window(CUIManager.EM_UIList.EM_UIList_Loading));
        Assert.Equal(4, reply["friendList"].Count);
        Assert.Null(BoxText());

        // Without a callback, the loading window must still close once the reply is handled.
        Server.Instance.SendToPlayer("friend_list", null);
        StandIn.Tick(StandIn.FrameTime);
        Assert.Null(Window(CUIManager.EM_UIList.EM_UIList_Loading));
    }

    [Fact]
    public void ErrorCodesShowTheirMessageBoxes()
    {
        bool called = false;
        // A raw request for an unknown player must show the server data error box and must not
        // reach the callback.
        Server.Instance.Send(new object[] { "role_getInfo", "nobody", "x" }, json => called = true);
        StandIn.Tick(StandIn.FrameTime);
        Assert.Equal(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ServerDataErr), BoxText());

        // An unknown method shows a box that names the method; clicking OK closes it, and neither
        // failed request ever invokes its callback.
        Server.Instance.SendToPlayer("no_such_method", null, json => called = true);
        StandIn.Tick(StandIn.FrameTime);
        Assert.Contains("no_such_method", BoxText());
        GameFixture.Click("OK");
        Assert.Null(BoxText());
        Assert.False(called);
    }

    [Fact]
    public void OldVersionBoxOpensTheUpdateUrlOnOk()
    {
        List<string> logs = new List<string>();
        Application.RegisterLogCallback((text, stack, type) => logs.Add(text));
        // A minimum version above the client's triggers the update box; the finally block restores
        // it so later tests are not rejected.
        GameFixture.Server.MinVersion = "9.0.0";
        try
        {
            Server.Instance.SendToPlayer("notice_get", null, json => { });
            StandIn.Tick(StandIn.FrameTime);
        }
        finally
        {
            GameFixture.Server.MinVersion = "1.0.0";
        }
        Assert.NotNull(BoxText());
        // The update box offers Cancel as well as OK, and OK writes the update address to the log
        // captured above.
        Assert.NotNull(GameObject.Find("MsgBox/Cancel"));
        GameFixture.Click("OK");
        Assert.Contains("Open: http://update.example.com/tank/download", logs);
    }

    [Fact]
    public void NoAnswerShowsTheDisconnectBox()
    {
        // The restart sits in finally so the server is back for other tests even if the send
        // throws.
        GameFixture.Server.Stop();
        try
        {
            Server.Instance.SendToPlayer("notice_get", null, json => { });
            StandIn.Tick(StandIn.FrameTime);
        }
        finally
        {
            GameFixture.Server.Start(GameFixture.Port);
        }
        Assert.Equal(CStringMgr.GetSString(CStringMgr.CONTENT.Common_ServerDisconnect), BoxText());
        Assert.Null(Window(CUIManager.EM_UIList.EM_UIList_Loading));
    }

    [Fact]
    public void GiftScreenFollowsJumpTypeAfterTheTutorial()
    {
        // At progress 15, ShowGift opens no loading window.
        CStartHelperMgr.Instance.nStartHelpProgress = 15;
        BuyGiftData.ShowGift();
        Assert.Null(Window(CUIManager.EM_UIList.EM_UIList_Loading));

        CStartHelperMgr.Instance.nStartHelpProgress = 16;
        var player = GameFixture.Server.GetPlayer(CPlayerInfo.Instance.PlayerID);
        CUIManager.EM_UIList[] screens = { CUIManager.EM_UIList.EM_UIList_PayGiftJump, CUIManager.EM_UIList.EM_UIList_BuyGift,
            CUIManager.EM_UIList.EM_UIList_FirstReward, CUIManager.EM_UIList.EM_UIList_TotalReward };
        for (int jump = 0; jump <= 5; jump++)
        {
            foreach (CUIManager.EM_UIList id in screens)
                CUIManager.Inst.SetUIVisible(id, false);
            player["jumpType"] = jump;
            BuyGiftData.ShowGift();
            StandIn.Tick(StandIn.FrameTime);
            // Screen i shows only when jumpType is i + 1: for example, 2 opens BuyGift, while 0
            // and 5 open none of the four.
            for (int i = 0; i < screens.Length; i++)
                Assert.Equal(jump == i + 1, Window(screens[i]) != null);
        }
    }

    [Fact]
    public void PayCheckPollsUntilTheOrderIsPaid()
    {
        List<string> orders = GameFixture.Server.QueriedOrders;
        int before = orders.Count;
        // One order query follows almost at once and another within five seconds; gold stays 300
        // while the order is unpaid.
        Server.Instance.OnPayCallback(true);
        StandIn.Run(0.1f);
        Assert.Equal(before + 1, orders.Count);
        StandIn.Run(5f);
        Assert.Equal(before + 2, orders.Count);
        Assert.Equal(300, CPlayerInfo.Instance.Gold);

        // After the order is marked paid with 999, the next poll applies that gold, and no further
        // queries are made.
        GameFixture.Server.MarkPaid(orders[orders.Count - 1], 999);
        StandIn.Run(5f);
        Assert.Equal(999, CPlayerInfo.Instance.Gold);
        int count = orders.Count;
        StandIn.Run(10f);
        Assert.Equal(count, orders.Count);
    }
}
