/*
 * Drives the tank bag, the showcase slot, UI effects, the grid and window depth through simulated
 * frames, then checks what the scene holds. Each test starts from GameFixture.Reset in the
 * constructor, and tests that need a logged-in profile call StartGame first. Time moves only
 * through StandIn.Tick and StandIn.Run, so every assertion follows a known number of simulated
 * seconds. Swipe fakes a press and a release at two x positions. MinDepth and MaxDepth fold widget
 * depths so the order of two windows can be compared.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using UI = CUIManager.EM_UIList;

/// <summary>The tank previews and showcases, the UI effects, and the grid and depth rules the screens rest on.</summary>
[Collection("Game")]
public class ScreenShowTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset gives every test an empty scene and
    /// fresh singletons even though the collection shares one fixture.
    /// </summary>
    public ScreenShowTests()
    {
        GameFixture.Reset();
    }

    /// <summary>
    /// Sets UICamera.currentTouch before each OnPress message, so the press and the release carry
    /// the given x positions; y stays 0. One frame is ticked afterwards.
    /// </summary>
    static void Swipe(GameObject target, float fromX, float toX)
    {
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(fromX, 0) };
        target.SendMessage("OnPress", true);
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(toX, 0) };
        target.SendMessage("OnPress", false);
        StandIn.Tick(StandIn.FrameTime);
    }

    [Fact]
    public void TankBagShowsTheTanksInTurnAndLoopsTheShowcase()
    {
        GameFixture.StartGame();
        CUITankBag bag = ScreenTests.Open<CUITankBag>(UI.EM_UIList_TankBag);
        CUITankSlot slot = bag.m_uiTankSlot;
        Assert.Equal(1, slot.nTankID);
        Assert.Equal("Tank-1", slot.m_uiLabelName.text);
        // Exactly one tank sits under the preview root, and its CTankBase component is disabled.
        Assert.False(Assert.Single(slot.m_tranTankRoot.GetComponentsInChildren<CTankBase>(false)).enabled);

        // A leftward drag of 14 units (100 to 86) leaves the tank unchanged, while 20 units (100
        // to 80) moves to tank 2. A rightward drag of 15 units goes back to tank 1.
        Swipe(slot.m_objBoxCollider, 100, 86);
        Assert.Equal(1, slot.nTankID);
        Swipe(slot.m_objBoxCollider, 100, 80);
        Assert.Equal(2, slot.nTankID);
        Assert.Equal("Tank-2", slot.m_uiLabelName.text);
        Assert.Single(slot.m_tranTankRoot.GetComponentsInChildren<CTankBase>(false));
        Swipe(slot.m_objBoxCollider, 100, 115);
        Assert.Equal(1, slot.nTankID);
        // The buttons wrap: left from tank 1 lands on tank 6, and two presses of right from 6 pass
        // 1 to reach 2.
        ScreenTests.Touch(bag.m_uiBtnLeft);
        Assert.Equal(6, slot.nTankID);
        ScreenTests.Touch(bag.m_uiBtnRight);
        ScreenTests.Touch(bag.m_uiBtnRight);
        Assert.Equal(2, slot.nTankID);

        // Tank 2 (Beam) at star 1: move right, turn, fire left, then charge and fire the beam.
        Transform root = slot.m_tranTankRoot;
        // Times add up from when tank 2 was shown. At 1.1 s the root sits at x 130; by 1.6 s it
        // faces left; by 2.6 s a shot and the charge effect exist; by 4.7 s the beam has replaced
        // the charge effect; by 6.0 s the root has moved back past zero.
        StandIn.Run(1.1f);
        Assert.Equal(130, root.localPosition.x);
        StandIn.Run(0.5f);
        Assert.True(root.right.x < -0.99f);
        StandIn.Run(1f);
        Assert.NotEmpty(root.GetComponentsInChildren<CTankShowBullet>(false));
        Assert.NotEmpty(root.GetComponentsInChildren<StorageEffectColor>(false));
        StandIn.Run(2.1f);
        Assert.NotEmpty(root.GetComponentsInChildren<CTankShowBulletBeam>(false));
        Assert.Empty(root.GetComponentsInChildren<StorageEffectColor>(false));
        StandIn.Run(1.3f);
        Assert.True(root.localPosition.x < 0);
    }

    [Fact]
    public void SlotShowcaseFiresChargesAndShootsEachKindsChargedShot()
    {
        // Index kind - 1 picks the charged-shot prefab for each EM_STORGE value from 1 to 6, so
        // the array order must follow the enum.
        string[] bullets = { "BulletBoom", "BulletBeam", "BulletBoom", "BulletCyc", "BulletMortar", "BulletBoom" };
        for (int kind = 1; kind <= 6; kind++)
        {
            GameFixture.Reset();
            // Each pass rebuilds the slot from the prefab after a reset, so no state from the
            // previous kind carries into the next.
            GameObject root = (GameObject)Object.Instantiate(Resources.Load("UI/TankShowSlot"));
            CTankShowSlot slot = root.GetComponentInChildren<CTankShowSlot>();
            slot.m_emStorge = (CTankShowSlot.EM_STORGE)kind;
            slot.m_objSpecialBullet = (GameObject)Resources.Load("Effects/Show/" + bullets[kind - 1]);
            GameObject[] walls = slot.m_objSpecialWall;
            slot.StartShow();
            // Per kind: by 1.1 s one normal shot is left of the shoot root and wall 0 is off. By
            // 3.1 s the storage effect and all three walls are on. By 5.2 s charging has ended. By
            // 6.3 s the charged shot is out. By 6.7 s wall 1 is off and the slot is back at x 0.
            StandIn.Run(1.1f);
            CTankShowBullet[] shots = slot.m_tranShootRoot.GetComponentsInChildren<CTankShowBullet>(false);
            Assert.Single(shots);
            Assert.True(shots[0].transform.position.x < slot.m_tranShootRoot.position.x);
            Assert.False(walls[0].activeSelf);

            StandIn.Run(2f);
            Assert.True(slot.m_objStorageEffect.activeSelf);
            Assert.True(walls[0].activeSelf && walls[1].activeSelf && walls[2].activeSelf);
            StandIn.Run(2.1f);
            Assert.False(slot.m_objStorageEffect.activeSelf);

            StandIn.Run(1.1f);
            Assert.False(walls[0].activeSelf);
            // Walls 1 and 2 are both off at this point only for the mortar kind; every other kind
            // keeps at least one of them on.
            Assert.Equal(kind == (int)CTankShowSlot.EM_STORGE.MOTAR, !walls[1].activeSelf && !walls[2].activeSelf);
            switch ((CTankShowSlot.EM_STORGE)kind)
            {
                case CTankShowSlot.EM_STORGE.RAPID:
                    Assert.True(slot.m_tranShootRoot.GetComponentsInChildren<CTankShowBullet>(false).Length >= 5);
                    break;
                case CTankShowSlot.EM_STORGE.CYCLOTRON:
                    Assert.Equal(Vector3.right, slot.m_tranShootRoot.GetComponentsInChildren<CTankShowBulletCyc>(false)[0].m_vDirection);
                    break;
                case CTankShowSlot.EM_STORGE.Drill:
                    // The drill kind has moved the whole slot to x -720, and the check at 6.7 s
                    // expects it back at 0.
                    Assert.Equal(-720, slot.transform.localPosition.x);
                    break;
            }
            StandIn.Run(0.4f);
            Assert.False(walls[1].activeSelf);
            Assert.Equal(0, slot.transform.localPosition.x);
        }
    }

    [Fact]
    public void UIEffectsGoOnTheTransformOrAtIt()
    {
        Transform button = new GameObject("Button").transform;
        button.position = new Vector3(5, 6, 0);
        // CreateClickEff with its default argument and CreateTankUnLock parent their effects under
        // the button, the unlock effect at local zero. CreateEquipLvUp(..., false) and
        // CreateClickEff(..., false) instead leave root objects at the button's world position.
        CEffectMgr.Instance.CreateClickEff(button);
        CEffectMgr.Instance.CreateTankUnLock(button);
        CEffectMgr.Instance.CreateEquipLvUp(button, false);
        CEffectMgr.Instance.CreateClickEff(button, false);
        Assert.Equal(new[] { "Eff_Click(Clone)", "Eff_TankUnlock(Clone)" }, new[] { button.GetChild(0).name, button.GetChild(1).name });
        Assert.Equal(Vector3.zero, button.GetChild(1).localPosition);
        // Filtering the scene roots on the Eff_ prefix finds the two effects that were not
        // parented.
        List<GameObject> loose = StandIn.Roots.FindAll(go => go.name.StartsWith("Eff_"));
        Assert.Equal(2, loose.Count);
        Assert.All(loose, go => Assert.Equal(button.position, go.transform.position));
    }

    [Fact]
    public void GridLaysOutShownItemsInListOrderOnceStarted()
    {
        UIGrid grid = new GameObject("Grid").AddComponent<UIGrid>();
        grid.bDebug = false;
        // With two items per line and item 1 hidden, the visible items 0, 2 and 3 fill (0,0),
        // (200,0) and (0,-200). Cells are 200 apart, and hidden items take no cell.
        grid.maxPerLine = 2;
        GameObject[] items = new GameObject[4];
        for (int i = 0; i < 4; i++)
            grid.AddItem(i, items[i] = new GameObject("Item" + i));
        items[1].SetActive(false);
        // Before the grid's first frame, Reposition only sets repositionNow, and the tick does the
        // layout. Once started, the later call below lays items out at once.
        grid.Reposition();
        Assert.True(grid.repositionNow);
        StandIn.Tick(StandIn.FrameTime);
        Assert.Equal(new Vector3(200, 0, 0), items[2].transform.localPosition);
        Assert.Equal(new Vector3(0, -200, 0), items[3].transform.localPosition);

        // Sorting by id descending gives the order 3, 2, 1, 0. Item 1 stays hidden and is skipped,
        // so item 3 lands at zero and item 0 in the third cell, (0,-200).
        grid.SortList(Comparer<UIGrid.ST_GridItem>.Create((a, b) => b.id - a.id));
        grid.Reposition();
        Assert.Equal(Vector3.zero, items[3].transform.localPosition);
        Assert.Equal(new Vector3(0, -200, 0), items[0].transform.localPosition);
    }

    [Fact]
    public void WindowShownLastDrawsAboveTheOthers()
    {
        GameFixture.StartGame();
        CUIBase board = ScreenTests.Open<CUIBillboard>(UI.EM_UIList_Billboard);
        CUIBase quest = ScreenTests.Open<CUIQuestAndAchievement>(UI.EM_UIList_Quest);
        // Quest, opened after the billboard, draws entirely above it. Showing the billboard again
        // and running 0.1 s must lift it back above quest.
        Assert.True(MinDepth(quest) > MaxDepth(board));
        CUIManager.Inst.SetUIVisible(UI.EM_UIList_Billboard, true);
        StandIn.Run(0.1f);
        Assert.True(MinDepth(board) > MaxDepth(quest));
    }

    /// <summary>
    /// Starts at int.MaxValue, so any widget lowers it; a window with no widgets returns
    /// int.MaxValue. MaxDepth starts at 0, so it never reports a negative depth.
    /// </summary>
    static int MinDepth(CUIBase ui)
    {
        int n = int.MaxValue;
        foreach (UIWidget w in ui.GetComponentsInChildren<UIWidget>(true)) n = Mathf.Min(n, w.depth);
        return n;
    }

    static int MaxDepth(CUIBase ui)
    {
        int n = 0;
        foreach (UIWidget w in ui.GetComponentsInChildren<UIWidget>(true)) n = Mathf.Max(n, w.depth);
        return n;
    }
}
