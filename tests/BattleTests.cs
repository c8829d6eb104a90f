/*
 * Drives battles frame by frame through StandIn and checks stage setup, stat stacking, each tank's
 * weapon, enemy behaviour, scoring, terrain, towers and the win and loss flow. Each test starts
 * from GameFixture.Reset and builds a battle with Battle. Most then call Freeze so only the player
 * acts and Place to put the player on an exact cell. Time is advanced with Tick, Run, Hold or
 * Watch, and assertions read the shared singletons CTankManager, CTerrainManager, CPlayerInfo and
 * CUIManager. Blast drops a ready-made bullet on a cell, so damage can be dealt without aiming.
 * The "Game" collection keeps these tests from running in parallel with other classes that touch
 * the same singletons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class BattleTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one and clears
    /// the battle, tanks and profile left by the previous test.
    /// </summary>
    public BattleTests()
    {
        GameFixture.Reset();
    }

    /// <summary>
    /// The tank is registered and made current, and the static stage and battle type are set, all
    /// before the component is added, so they are in place when the scene starts. The one 0.02 s
    /// tick lets it start, so the stage, tanks and fight UI exist when BattleScene.Instance is
    /// returned. Defaults give stage 1, tank 1 at level 1 in a normal battle.
    /// </summary>
    static BattleScene Battle(int stage = 1, int tank = 1, int lev = 1, BattleScene.EM_BattleType type = BattleScene.EM_BattleType.EM_BattleType_Normal)
    {
        CPlayerInfo.Instance.AddNewTank(tank, lev);
        CPlayerInfo.Instance.CurTank = tank;
        BattleScene.StageID = stage;
        BattleScene.m_emBattleType = type;
        new GameObject("Battle").AddComponent<BattleScene>();
        StandIn.Tick(0.02f);
        return BattleScene.Instance;
    }

    static CTankBase[] Enemies()
    {
        // Sorting by x makes index 0 the leftmost enemy. On stage 2 that order is x = -6, 0, 6,
        // and tests address enemies[0], enemies[1] and enemies[2] by it.
        return CTankManager.Instance.Enemys.Values.OrderBy(t => t.transform.position.x).ToArray();
    }

    /// <summary>Enemies stop thinking and moving; they can still be hit.</summary>
    static CTankBase[] Freeze()
    {
        CTankBase[] enemies = Enemies();
        // The same x-ordered array is returned, so callers can move or re-enable particular
        // enemies by index.
        foreach (CTankBase t in enemies) t.enabled = false;
        return enemies;
    }

    static CTankBase Place(Vector3 pos, int dir)
    {
        // Only the player tank is moved; enemies keep their stage positions unless a test moves
        // them.
        CTankBase self = CTankManager.Instance.Self;
        self.transform.position = pos;
        // Turning to dir and then passing -1 leaves the tank facing dir. Tests then start any
        // driving explicitly with InputDirection.
        self.Direction(dir);
        self.Direction(-1);
        return self;
    }

    /// <summary>Runs frames and collects every new root object carrying a T.</summary>
    static List<T> Watch<T>(float seconds) where T : Component
    {
        List<T> seen = new List<T>();
        // The small tolerance keeps float rounding in the running sum from adding one extra frame
        // at the end.
        for (float t = 0; t < seconds - 1e-4f; t += StandIn.FrameTime)
        {
            StandIn.Tick(StandIn.FrameTime);
            foreach (GameObject go in StandIn.Roots)
            {
                T c = go.GetComponent<T>();
                // Contains keeps each component once. Objects destroyed in a later frame stay in
                // the list, so a bullet that lived a single frame is still counted. Only root
                // objects are scanned, never children.
                if (c != null && !seen.Contains(c)) seen.Add(c);
            }
        }
        return seen;
    }

    static void Hold(float seconds)
    {
        // The fire input is re-sent every frame, so the hold lasts the whole span. The beam, drill
        // and mortar tests show that the held time sets the charge level.
        for (float t = 0; t < seconds - 1e-4f; t += StandIn.FrameTime)
        {
            CTankManager.Instance.ContinueInputFire();
            StandIn.Tick(StandIn.FrameTime);
        }
        // Releasing after the loop ends the hold. The volley and single-shot results in the
        // driving test are collected only after this release.
        CTankManager.Instance.OverContinueInputFire();
    }

    /// <summary>
    /// The bullet lands at (x, 0, z) with level 1 and a hit count of 1. Passing hitCount sets
    /// bHitToTerrain, which wears bricks one step per blast even with 0 damage: four such blasts
    /// clear (-4, 2). A single frame is ticked so the bullet can collide before it is returned.
    /// </summary>
    static CBullet Blast(float x, float z, int damage, CBullet.EM_BulletType type = CBullet.EM_BulletType.EM_BulletType_Self, bool hitCount = false)
    {
        GameObject obj = Object.Instantiate(Resources.Load("Bullets/Blast"), new Vector3(x, 0, z), Quaternion.identity) as GameObject;
        CBullet b = obj.GetComponent<CBullet>();
        b.m_emBulletType = type;
        b.m_nLevel = 1;
        b.m_nDamage = damage;
        b.bHitToTerrain = hitCount;
        b.m_HitCount = 1;
        StandIn.Tick(StandIn.FrameTime);
        return b;
    }

    static List<T> All<T>() where T : Component
    {
        // Unlike Watch, no frame is run. This is a snapshot of the root objects carrying T at this
        // moment.
        return StandIn.Roots.Select(go => go.GetComponent<T>()).Where(c => c != null).ToList();
    }

    static string MsgText()
    {
        // Both win and loss text appear on this label, and tests match its prefix.
        return CUIManager.Inst.GetUIComponent<CUIMsgBox>(CUIManager.EM_UIList.EM_UIList_MsgBox).m_uiLabelMsg.text;
    }

    [Fact]
    public void StartBuildsTheStageAndItsDifficulty()
    {
        BattleScene b = Battle(2);
        // A second tick, beyond the one inside Battle, lets the stage finish starting before
        // IsStarted is read.
        StandIn.Tick(0.02f);
        Assert.True(b.IsStarted() && !b.IsGameOver);
        Assert.Equal(17 + 56, CTerrainManager.Instance.AllTowers.Count);
        // AllTowers counts every terrain piece of the stage, while GetTerrainTowerCount counts
        // only actual towers: 5 on stage 2.
        Assert.Equal(5, CTerrainManager.Instance.GetTerrainTowerCount());
        // (0, -6) is the home cell, which the terrain test later destroys to lose.
        Assert.False(CTerrainManager.Instance.IsEmptyTerrain(0, -6));
        Assert.True(CTerrainManager.Instance.IsEmptyTerrain(0, 0));
        Assert.IsType<CTankNormal>(CTankManager.Instance.Self);
        Assert.Equal(new Vector3(-2, 0, -6), CTankManager.Instance.Self.transform.position);
        Assert.Equal(new[] { -6f, 0f, 6f }, Enemies().Select(t => t.transform.position.x));
        Assert.All(Enemies(), t => Assert.Equal(2, t.nLev));
        Assert.Equal(40, CGameDiffculty.Rotate);
        Assert.Same(CUIManager.Inst.GetUIComponent<CUIFight>(CUIManager.EM_UIList.EM_UIList_Fight), b.m_uiFight);

        // Resetting in the middle of the test gives a fresh endless battle. EndlessLevel is set
        // before Battle because every enemy's level follows it: 20 here, not the stage value.
        GameFixture.Reset();
        BattleScene.EndlessLevel = 20;
        Battle(1, 1, 1, BattleScene.EM_BattleType.EM_BattleType_Endless);
        Assert.Equal(50, CGameDiffculty.Rotate);
        Assert.All(Enemies(), t => Assert.Equal(20, t.nLev));
    }

    [Fact]
    public void PlayerTankStatsStackLevelEquipmentRatesSuppliesAndRevise()
    {
        CPlayerInfo p = CPlayerInfo.Instance;
        p.AddEquip("e1", 1001, 1, 0, true);
        p.AddEquip("e2", 1002, 2, 0, true);
        p.AddEquip("e3", 1003, 1, 0, false);
        p.AddSupply(1, 1);
        p.AddSupply(2, 1);
        p.AddSupply(5, 1);
        BattleScene b = Battle(1, 1, 2);
        CTankBase t = CTankManager.Instance.Self;
        // (150 + 20 + 40) * 1.1 * 1.2; (int)((35 + 10) * 1.1) = 49, + (int)4.9; 0.8 * 0.95 * 0.9; 2.1 * 1.05
        Assert.Equal(277.2f, t.m_fHP, 3);
        // At start, current HP equals max HP.
        Assert.Equal(t.m_fHP, t.m_fMaxHP);
        Assert.Equal(53, t.m_nAtk);
        Assert.Equal(0.684f, t.m_fAtkSpeed, 4);
        Assert.Equal(2.205f, t.m_fMoveSpeed, 4);

        // Replacing the self tank rebuilds it as the rapid type, with stats recomputed from the
        // same equipment and supplies.
        CTankManager.Instance.InitSelfTank(3, 1, Vector3.zero, 0, 2f);
        t = CTankManager.Instance.Self;
        Assert.IsType<CTankRapid>(t);
        Assert.Equal(408f, t.m_fHP, 3);
        Assert.Equal(66, t.m_nAtk);
        Assert.Equal(0.45f, t.m_fAtkSpeed, 4);

        // Supply 2 applies to normal and random battles only.
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Endless;
        // GetSupplyValue reads the current battle type at call time, so switching to endless after
        // the start makes the speed supply return 0, while the HP supply still returns 0.2.
        Assert.Equal(0f, b.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_Speed));
        Assert.Equal(0.2f, b.GetSupplyValue(CPlayerInfo.EM_SupplyType.EM_SupplyType_HP));
    }

    [Fact]
    public void EnemiesScaleByLevelAndBattleType()
    {
        Battle();
        CTankManager m = CTankManager.Instance;
        // AddEnemy returns the Guid key into Enemys. A stage entry at level 3 yields 100 HP, 30
        // attack, 140 score and drop prop 2.
        CTankBase t = m.Enemys[m.AddEnemy(new CTBLInfo.ST_StageEnemy { nTankID = 101, nLevel = 3 }, new Vector3(3, 0, 3), 1, 2)];
        Assert.Equal(new[] { 100f, 100f, 30f, 140f, 3f, 2f }, new[] { t.m_fHP, t.m_fMaxHP, t.m_nAtk, t.m_nScore, t.nLev, t.m_nDropPropID });
        Assert.Equal(1.7f, t.m_fMoveSpeed, 4);
        Assert.Equal(t.m_colEnemy, t.gameObject.renderer.material.color);
        t = m.Enemys[m.AddEnemy(new CTBLInfo.ST_PVPEnemy { nEnemyID = 102, nLevel = 2, nDropPropID = 3 }, Vector3.zero)];
        Assert.Equal(new[] { 70f, 3f }, new[] { t.m_fHP, t.m_nDropPropID });
        Assert.IsType<CTankRapid>(t);
        // With the last argument true, a PosTip object is attached as the tank's last child.
        t = m.Enemys[m.AddEnemy(102, 1, new Vector3(1, 0, 1), CTankBase.EM_TankType.EM_TankType_Enemy, null, true)];
        Assert.Equal("PosTip(Clone)", t.transform.GetChild(t.transform.childCount - 1).name);
        // An unknown tank id returns Guid.Empty and adds nothing. The count of 6 is the 3 stage
        // enemies plus the 3 added above.
        Assert.Equal(System.Guid.Empty, m.AddEnemy(999, 1, Vector3.zero));
        Assert.Equal(6, m.CurEnemyCount());

        // Battle type is read when each enemy is made: tank 101 at level 1 gets 120 HP on the top
        // board. In endless it gets 60 HP and level 9 from EndlessLevel, not the requested level.
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_TopBoard;
        t = m.Enemys[m.AddEnemy(101, 1, Vector3.zero)];
        Assert.Equal(new[] { 120f, 120f }, new[] { t.m_fHP, t.m_fMaxHP });
        BattleScene.m_emBattleType = BattleScene.EM_BattleType.EM_BattleType_Endless;
        BattleScene.EndlessLevel = 9;
        t = m.Enemys[m.AddEnemy(101, 1, Vector3.zero)];
        Assert.Equal(new[] { 60f, 9f }, new[] { t.m_fHP, t.nLev });

        // The gain is built from a JSON array of equipID and level pairs. Here it sums to 27
        // attack and exactly one skill, the skill coming with equipment 1004.
        CPlayerInfo.ST_EquipGainData gain = m.GainEnemyEquipGain(JSON.Parse("[{\"equipID\":1001,\"level\":2},{\"equipID\":1004,\"level\":1}]").AsArray);
        Assert.Equal(27f, gain.fAtk);
        Assert.Equal(1, gain.listSkills.Single().nID);
    }

    [Fact]
    public void NormalTankDrivesStopsAndFiresAChargedVolley()
    {
        Battle();
        Freeze();
        CTankBase self = Place(new Vector3(0, 0, -3), 3);
        CTankManager.Instance.InputDirection(3);
        // Half a second of driving toward +z and half a second after releasing the input leave the
        // tank near z = -2, one cell on from z = -3.
        StandIn.Run(0.5f);
        CTankManager.Instance.InputDirection(-1);
        StandIn.Run(0.5f);
        Assert.Equal(-2f, self.transform.position.z, 1);

        // A 2.5 s hold yields a volley of three 45-damage bullets in the facing direction. A 0.3 s
        // hold yields one plain 30-damage shot.
        Hold(2.5f);
        List<CBullet> volley = Watch<CBullet>(1f);
        Assert.Equal(3, volley.Count);
        Assert.All(volley, b => Assert.Equal(new[] { 45, 3 }, new[] { b.m_nDamage, b.m_nDirection }));

        Hold(0.3f);
        Assert.Equal(30, Watch<CBullet>(0.1f).Single().m_nDamage);
    }

    [Fact]
    public void RapidTankStreamsHitCountBullets()
    {
        Battle(1, 3);
        Freeze();
        Place(new Vector3(0, 0, -3), 3);
        Hold(2.5f);
        List<CBullet> stream = Watch<CBullet>(3.5f);
        // The range allows for frame timing over 3.5 s. Every bullet in the stream has
        // bHitToTerrain set and deals 6.
        Assert.InRange(stream.Count, 22, 26);
        Assert.All(stream, b => Assert.True(b.bHitToTerrain && b.m_nDamage == 6));
    }

    [Fact]
    public void BeamGrowsWithTheChargeLevelAndRestartsTheCooldown()
    {
        Battle(1, 2);
        CTankBase enemy = Freeze()[0];
        enemy.transform.position = new Vector3(0, 0, 1);
        Place(new Vector3(0, 0, -3), 3);
        int[] lengths = new int[3], damages = new int[3];
        float[] hp = new float[3];
        float[] holds = { 1.7f, 2.5f, 3.4f };
        // Each pass charges, reads the beam's collider length and damage, fires, waits 0.4 s and
        // records the enemy's HP. The enemy sits 4 cells ahead: the length-3 beam misses and HP
        // stays 60, the length-4 beam leaves 60 - 56 = 4, and the length-5 beam's 64 destroys it.
        for (int i = 0; i < 3; i++)
        {
            Hold(holds[i]);
            CBulletBeam beam = All<CBulletBeam>().Single();
            lengths[i] = (int)beam.GetComponent<BoxCollider>().size.z;
            damages[i] = beam.m_nDamage;
            CTankManager.Instance.InputFire();
            StandIn.Run(0.4f);
            hp[i] = enemy.m_fHP;
            // Firing the beam leaves no ordinary bullet in the scene.
            Assert.Empty(All<CBullet>());
        }
        Assert.Equal(new[] { 3, 4, 5 }, lengths);
        Assert.Equal(new[] { 48, 56, 64 }, damages);
        Assert.Equal(new[] { 60f, 4f }, hp.Take(2));
        // Unity's bool operator on a destroyed object gives false, which is how the third beam's
        // kill is checked.
        Assert.False(enemy);
    }

    [Fact]
    public void CyclotronShotSplitsOnItsFirstWall()
    {
        Battle(1, 4);
        Freeze();
        Place(new Vector3(0, 0, 0), 0);
        Hold(1.7f);
        List<CBulletFissionCyclotron> shots = Watch<CBulletFissionCyclotron>(0.3f);
        // From the origin facing 0, the first shot travels in direction 2; at the first wall it
        // splits into directions 1 and 3. The first shot carries cyclotron level 2 after a 1.7 s
        // hold.
        Assert.Equal(new[] { 2, 1, 3 }, shots.Select(s => s.m_nDirection));
        Assert.Equal(2, shots[0].nCyclotronLev);
    }

    [Fact]
    public void DrillDashBreaksBricksAndStopsBeforeTheBorder()
    {
        Battle(1, 6);
        Freeze();
        CTankBase self = Place(new Vector3(-3, 0, 0), 3);
        // The dash starts at (-3, 0, 0) facing +z. It breaks the brick at (-3, 2), ends at z = 4
        // and removes its drill bullet.
        StandIn.Run(1f);
        Hold(1.7f);
        StandIn.Run(1.2f);
        Assert.Equal(new Vector3(-3, 0, 4), self.transform.position);
        Assert.True(CTerrainManager.Instance.IsEmptyTerrain(-3, 2));
        Assert.Empty(All<CBulletDrill>());

        // A second dash stops at z = 6 instead of leaving the field.
        Hold(1.7f);
        StandIn.Run(1.2f);
        Assert.Equal(new Vector3(-3, 0, 6), self.transform.position);
    }

    [Fact]
    public void MortarShellsLandOnTheChargedCellAndHomeOnTheNearestEnemies()
    {
        Battle(1, 5);
        CTankBase[] enemies = Freeze();
        // Two enemies are moved to (1, 2) and (-2, 2), while the third stays where the stage put
        // it.
        enemies[0].transform.position = new Vector3(1, 0, 2);
        enemies[1].transform.position = new Vector3(-2, 0, 2);
        Place(Vector3.zero, 3);
        Hold(2f);
        Vector3 sign = All<Transform>().Single(t => t.name == "Sign(Clone)").position;
        // After a 2 s hold, the target sign sits 3 cells ahead of the player at (0, 3).
        Assert.Equal(new[] { 0f, 3f }, new[] { sign.x, sign.z });
        List<CBulletMortar> shells = Watch<CBulletMortar>(0.1f);
        Assert.Equal(new[] { CBulletMortar.EM_BOOMTYPE.CROSS, CBulletMortar.EM_BOOMTYPE.CROSS, CBulletMortar.EM_BOOMTYPE.CROSS }, shells.Select(s => s.emBoomType));
        StandIn.Run(1.5f);
        // Each of the two nearby enemies loses 35, the far one is untouched, and the sign is gone
        // once the shells land.
        Assert.Equal(new[] { 60f - 35, 50f - 35, 60f }, enemies.Select(e => e.m_fHP));
        Assert.DoesNotContain(All<Transform>(), t => t.name == "Sign(Clone)");

        // a forced charge asked for again while the last one is pending fires that one charged
        CTankBase self = CTankManager.Instance.Self;
        // Asking for a forced charge while one is still pending fires the pending charged shell,
        // so at least one mortar bullet exists afterwards.
        self.ForceContinueFire();
        self.ContinueFire();
        self.ForceContinueFire();
        Assert.NotEmpty(All<CBulletMortar>());
    }

    [Fact]
    public void EnemyAiTurnsToThePlayerAndFiresChargedShots()
    {
        Battle();
        CTankBase[] enemies = Freeze();
        // Strengthen(100) lets one enabled enemy turn toward the player at (-6, 0, 0) within a
        // single tick. The huge HP keeps the player alive for the 30 s that follow.
        CGameDiffculty.Strengthen(100);
        Place(new Vector3(-6, 0, 0), 3).m_fHP = 100000;
        enemies[0].enabled = true;
        StandIn.Tick(0.02f);
        Assert.Equal(1, Constants.GetIntByDirection(enemies[0].transform.right));
        // Difficulty goes back to stage 1 before all enemies are enabled, and only shots with a
        // tank owner are kept.
        CGameDiffculty.SetLevelByStage(1);
        foreach (CTankBase t in enemies) t.enabled = true;
        foreach (CTerrainBase t in BattleScene.Instance.ObjParent.GetComponentsInChildren<CTerrainBase>()) t.Lev = 99; // the home stands, so the match runs on
        List<CBullet> shots = Watch<CBullet>(30f).FindAll(b => b.m_pTank != null);
        // At least one shot must count as charged (bHitToTerrain, or 30 damage) and at least one
        // must be a plain shot dealing less than 30.
        Assert.Contains(shots, b => b.bHitToTerrain || b.m_nDamage == 30);
        Assert.Contains(shots, b => !b.bHitToTerrain && b.m_nDamage < 30);
    }

    [Fact]
    public void KillsScoreAndCountCombosWithinTheWindow()
    {
        // An active equipment 1004 is in place for this test; its effect shows in the 10% heal on
        // the combo kill below.
        CPlayerInfo.Instance.AddEquip("e1", 1004, 1, 0, true);
        BattleScene b = Battle();
        CTankBase[] enemies = Freeze();
        // Enemies stand at z = 0, 2 and 4 in one column in front of the player at z = -3, so each
        // shot hits the nearest survivor.
        for (int i = 0; i < 3; i++) enemies[i].transform.position = new Vector3(0, 0, i * 2);
        CTankBase self = Place(new Vector3(0, 0, -3), 3);
        UILabel combo = b.m_uiFight.m_uiLabelCombo;
        StandIn.Run(1f);
        CTankManager.Instance.InputFire();
        StandIn.Run(0.5f);
        Assert.Equal(60f - 45, enemies[0].m_fHP);
        StandIn.Run(0.4f);
        CTankManager.Instance.InputFire();
        StandIn.Run(0.5f);
        // The first kill scores 110 with combo 1, and the combo label stays hidden at a combo of
        // 1.
        Assert.Equal(new[] { 110, 1, 2 }, new[] { b.Score, CTankManager.Instance.m_nCombo, CTankManager.Instance.CurEnemyCount() });
        Assert.False(combo.gameObject.activeSelf);

        self.m_fHP = 50;
        enemies[1].m_fHP = 1;
        StandIn.Run(0.4f);
        CTankManager.Instance.InputFire();
        StandIn.Run(0.6f);
        // A kill inside the window raises the combo to 2 and scores 120 more (110 to 230). It
        // shows "Combo x2" and heals 10% of max HP.
        Assert.Equal(new[] { 230, 2 }, new[] { b.Score, CTankManager.Instance.m_nCombo });
        Assert.True(combo.gameObject.activeSelf);
        Assert.Equal("Combo x2", combo.text);
        Assert.Equal(50 + self.m_fMaxHP * 0.1f, self.m_fHP, 3);

        // After 3.1 s the window has passed: the label hides, and the next kill scores 110 (230 to
        // 340), resets the combo to 1 and heals nothing. Killing the last enemy ends the battle.
        StandIn.Run(3.1f);
        Assert.False(combo.gameObject.activeSelf);
        enemies[2].m_fHP = 1;
        self.m_fHP = 50;
        CTankManager.Instance.InputFire();
        StandIn.Run(0.9f);
        Assert.Equal(new[] { 340, 1 }, new[] { b.Score, CTankManager.Instance.m_nCombo });
        Assert.Equal(50f, self.m_fHP);
        Assert.True(b.IsGameOver);
    }

    [Fact]
    public void PlayerDeathLosesTheBattleOnce()
    {
        BattleScene b = Battle();
        CTankBase self = Place(Vector3.zero, 0);
        self.m_fHP = 20;
        // Two enemy blasts of 15 against 20 HP: the first leaves 5 and the second kills. The tank
        // is destroyed and the battle is lost.
        Blast(0, 0, 15, CBullet.EM_BulletType.EM_BulletType_Enemy);
        Assert.False(b.IsGameOver);
        Blast(0, 0, 15, CBullet.EM_BulletType.EM_BulletType_Enemy);
        Assert.True(b.IsGameOver);
        Assert.False(self);
        Assert.StartsWith("Defeat (SELFDEAD)", MsgText());
        // A later GameOver call does not replace the first result; the defeat message stays.
        b.GameOver(true, BattleScene.EMGameOverType.WIN);
        Assert.StartsWith("Defeat (SELFDEAD)", MsgText());
    }

    [Fact]
    public void TerrainTakesDamageWearsGatesByLevelHidesAndLosesWithTheHome()
    {
        BattleScene b = Battle();
        Freeze();
        CTerrainManager tm = CTerrainManager.Instance;
        // The brick at (-3, 2) takes two 30-damage blasts to clear and leaves a BioExplosion under
        // ObjParent.
        Blast(-3, 2, 30);
        Assert.False(tm.IsEmptyTerrain(-3, 2));
        Blast(-3, 2, 30);
        Assert.True(tm.IsEmptyTerrain(-3, 2));
        Assert.Contains(b.ObjParent.GetComponentsInChildren<Transform>(), t => t.name == "BioExplosion(Clone)");

        // The piece at (-2, 0) survives even 500 damage.
        Blast(-2, 0, 500);
        Assert.False(tm.IsEmptyTerrain(-2, 0));

        MeshFilter wear = tm.AllTowers.Values.Single(t => t.nXIdx == -4 && t.nYIdx == 2).meshFilter;
        // Hit-count blasts at 0 damage wear the brick at (-4, 2): its mesh becomes Brick2 after
        // one, and it is gone after four.
        Blast(-4, 2, 0, CBullet.EM_BulletType.EM_BulletType_Self, true);
        Assert.Equal("Brick2", wear.mesh.name);
        for (int i = 0; i < 3; i++) Blast(-4, 2, 0, CBullet.EM_BulletType.EM_BulletType_Self, true);
        Assert.True(tm.IsEmptyTerrain(-4, 2));
        // 200 draws check that GetRandomEmptyPos only returns cells that are empty.
        for (int i = 0; i < 200; i++)
        {
            CTerrainManager.ST_TerrainPos pos = tm.GetRandomEmptyPos();
            Assert.True(tm.IsEmptyTerrain(pos.nX, pos.nY));
        }

        // Inside the bush at (4, -4) the player is drawn at 0.3 alpha; back at (2, -4) it is
        // opaque again.
        CTankBase self = Place(new Vector3(4, 0, -4), 0);
        StandIn.Tick(0.02f);
        Assert.Equal(0.3f, self.gameObject.renderer.material.color.a);
        Place(new Vector3(2, 0, -4), 0);
        StandIn.Tick(0.02f);
        Assert.Equal(1f, self.gameObject.renderer.material.color.a);

        // 100 damage from the player's own side leaves the home standing, while 1 enemy damage
        // destroys it, empties (0, -6) and loses with HOMEOVER.
        Blast(0, -6, 100);
        Assert.False(b.IsGameOver);
        Blast(0, -6, 1, CBullet.EM_BulletType.EM_BulletType_Enemy);
        Assert.True(b.IsGameOver);
        Assert.True(tm.IsEmptyTerrain(0, -6));
        Assert.StartsWith("Defeat (HOMEOVER)", MsgText());
    }

    [Fact]
    public void TowersAimFireBurstLobAndMarkThenDie()
    {
        BattleScene b = Battle(2);
        Freeze();
        CTankBase self = Place(new Vector3(-2, 0, -4), 0);
        self.m_fHP = 100000;
        Dictionary<string, CTerrainTower> towers = b.ObjParent.GetComponentsInChildren<CTerrainTower>().ToDictionary(t => t.name);
        Dictionary<string, List<CBullet>> shots = towers.Keys.ToDictionary(k => k, k => new List<CBullet>());
        List<float> rapid = new List<float>();
        bool signed = false;
        List<float> hits = new List<float>();
        // Over 8 s of 0.02 s ticks, damage taken by the player is logged. Every new enemy bullet
        // without an owning tank is credited to the nearest tower by name.
        for (float time = 0; time < 8f; time += 0.02f)
        {
            float hp = self.m_fHP;
            StandIn.Tick(0.02f);
            if (self.m_fHP < hp) hits.Add(hp - self.m_fHP);
            signed |= All<Transform>().Any(t => t.name == "Sign(Clone)" && t.position.Equals(new Vector3(-2, 0, -4)));
            foreach (CBullet bullet in All<CBullet>().Where(c => c.m_pTank == null && c.m_emBulletType == CBullet.EM_BulletType.EM_BulletType_Enemy))
            {
                string key = towers.Keys.OrderBy(k => (towers[k].transform.position - bullet.transform.position).sqrMagnitude).First();
                // A bullet already credited on an earlier frame is skipped, so each shot counts
                // once.
                if (shots.Values.Any(l => l.Contains(bullet))) continue;
                shots[key].Add(bullet);
                if (key == "TowerRapidLimitDir(Clone)") rapid.Add(time);
            }
        }
        Assert.All(new[] { "Tower(Clone)", "TowerLimitDir(Clone)" }, k => Assert.NotEmpty(shots[k]));
        Assert.All(shots["Tower(Clone)"], s => Assert.Equal(new[] { 1, 25 }, new[] { s.m_nDirection, s.m_nDamage }));
        Assert.All(shots["TowerLimitDir(Clone)"], s => Assert.Contains(s.m_nDirection, new[] { 1, 2 }));
        Assert.All(shots["TowerRapidLimitDir(Clone)"], s => Assert.Contains(s.m_nDirection, new[] { 0, 1 }));
        // The rapid tower fires bursts of three about 0.3 s apart, with more than 2 s between
        // bursts; six shots means two bursts within the 8 s.
        Assert.InRange(rapid[1] - rapid[0], 0.29f, 0.33f);
        Assert.InRange(rapid[2] - rapid[1], 0.29f, 0.33f);
        Assert.Equal(6, rapid.Count);
        Assert.True(rapid[3] - rapid[2] > 2f);
        Assert.Contains(shots["TowerMissile(Clone)"], s => s is CBulletMissile);
        Assert.True(signed);
        // Only two hits of 25 reach the player; the lobbed shot's sign is seen on the player's
        // cell at least once.
        Assert.Equal(new[] { 25f, 25f }, hits);

        int count = CTerrainManager.Instance.GetTerrainTowerCount();
        CTerrainTower tower = towers["TowerLimitDir(Clone)"];
        // The tower at (4, 4) survives a 150-damage blast and falls to a further 50, and the tower
        // count drops by one.
        Blast(4, 4, 150);
        Assert.True(tower);
        StandIn.Run(0.1f);
        Blast(4, 4, 50);
        Assert.False(tower);
        Assert.Equal(count - 1, CTerrainManager.Instance.GetTerrainTowerCount());

        // After InitData(5) on the plain tower and a 1-damage blast at (-4, 4), the player is dead
        // and the battle is lost.
        towers["Tower(Clone)"].InitData(5);
        StandIn.Tick(0.1f);
        Blast(-4, 4, 1);
        Assert.False(self);
        Assert.StartsWith("Defeat (SELFDEAD)", MsgText());
    }

    [Fact]
    public void NoEnemyLeftWinsAndStopsTheField()
    {
        BattleScene b = Battle(2);
        StandIn.Run(1f);
        // Killing every enemy and ticking once ends the battle as a win with score 440.
        foreach (CTankBase t in Enemies()) t.Dead(true);
        StandIn.Tick(0.02f);
        Assert.True(b.IsGameOver);
        Assert.StartsWith("Victory! Score 440", MsgText());
        CTankBase self = CTankManager.Instance.Self;
        Vector3 pos = self.transform.position;
        CTankManager.Instance.InputDirection(3);
        List<CBullet> flying = All<CBullet>();
        // Once the battle is won, towers fire no new shots, only bullets already flying remain,
        // and driving input no longer moves the player.
        Assert.DoesNotContain(Watch<CBullet>(5f), c => c.m_pTank == null && !flying.Contains(c));
        Assert.Equal(pos, self.transform.position);

        // Pressing OK destroys the scene, hides the fight screen and empties the tower table.
        GameFixture.Click("OK");
        Assert.False(b);
        Assert.False(CUIManager.Inst.GetUIComponent<CUIFight>(CUIManager.EM_UIList.EM_UIList_Fight).gameObject.activeSelf);
        Assert.Empty(CTerrainManager.Instance.AllTowers);
    }

    [Fact]
    public void ShotsKeepTheCooldownAndSpareTheirOwnSide()
    {
        Battle();
        CTankBase[] enemies = Freeze();
        CTankBase self = Place(new Vector3(0, 0, -3), 0);
        // A shot right after the start is refused, since the cooldown has not passed. After 0.82 s
        // exactly one shot leaves, even with two inputs in the same frame, and it does not hurt
        // the player.
        CTankManager.Instance.InputFire();
        Assert.Empty(All<CBullet>());
        StandIn.Run(0.82f);
        CTankManager.Instance.InputFire();
        CTankManager.Instance.InputFire();
        Assert.Single(All<CBullet>());
        StandIn.Tick(0.02f);
        Assert.Equal(150f, self.m_fHP);

        enemies[1].transform.position = new Vector3(0, 0, 3);
        // An enemy bullet from z = 5 moving in direction 1 passes the enemy at z = 3 without harm
        // and then hits the player.
        CBullet shot = Blast(0, 5, 10, CBullet.EM_BulletType.EM_BulletType_Enemy);
        shot.m_fSpeed = 10;
        shot.m_nDirection = 1;
        shot.m_fLifeTime = 3;
        StandIn.Run(1f);
        Assert.Equal(50f, enemies[1].m_fHP);
        Assert.True(self.m_fHP < 150f);
    }

    [Fact]
    public void AnEnemyHitTwiceInOneFrameDiesOnce()
    {
        BattleScene b = Battle();
        CTankBase enemy = Freeze()[0];
        enemy.transform.position = Vector3.zero;
        enemy.m_fHP = 10;
        // A second bullet with prefab defaults hits in the same frame. The 10-HP enemy is still
        // counted as one kill: score 110, combo 1, two enemies left.
        Object.Instantiate(Resources.Load("Bullets/Blast"), Vector3.zero, Quaternion.identity);
        Blast(0, 0, 10);
        Assert.Equal(new[] { 110, 1, 2 }, new[] { b.Score, CTankManager.Instance.m_nCombo, CTankManager.Instance.CurEnemyCount() });
    }

    [Fact]
    public void TanksStopAtWallsButDriveIntoBushes()
    {
        Battle();
        Freeze();
        // Driving +z from (-3, 0, 0) stops just short of the brick at z = 2. Driving +x from (2,
        // -4) ends inside the bush around x = 4.
        CTankBase self = Place(new Vector3(-3, 0, 0), 3);
        CTankManager.Instance.InputDirection(3);
        StandIn.Run(2f);
        Assert.InRange(self.transform.position.z, 0.9f, 1f);
        Place(new Vector3(2, 0, -4), 0);
        CTankManager.Instance.InputDirection(0);
        StandIn.Run(1f);
        Assert.InRange(self.transform.position.x, 3.9f, 4.2f);
    }
}
