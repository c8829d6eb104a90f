using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle: Start builds the stage StageID (terrain, towers, a border ring, the player's tank, the enemies,
/// the difficulty, the fight screen) and starts it; Update ticks the combo and wins once no enemy is left.
/// </summary>
public class BattleScene : MonoBehaviour
{
    public enum EM_BattleType
    {
        EM_BattleType_Normal,
        EM_BattleType_Endless,
        EM_BattleType_Random,
        EM_BattleType_TopBoard,
    }

    public enum EMGameOverType
    {
        HOMEOVER,
        SELFDEAD,
        WIN,
    }

    #region Variable
    public static EM_BattleType m_emBattleType;
    public static int EndlessLevel;
    public static int StageID = 1;
    public static BattleScene Instance;

    /// <summary>The field's cells run -FIELD..FIELD on both axes; the border ring lies just outside.</summary>
    private const int FIELD = 6;

    public GameObject ObjParent;
    public CTBLInfo.ST_Stage m_objCurStage;
    public CUIFight m_uiFight;
    public int Score;

    private bool m_bStarted;
    private bool m_bGameOver;
    private List<CTerrainBase> m_listHome = new List<CTerrainBase>();
    #endregion

    public bool IsGameOver
    {
        get { return m_bGameOver; }
    }

    #region Unity3D Default Function
    void Awake()
    {
        Instance = this;
        ObjParent = gameObject;
    }

    void Start()
    {
        // The combo of an earlier battle does not carry over.
        CTankManager.Instance.m_nCombo = 0;
        CTankManager.Instance.m_fComboTime = 0;
        CTerrainManager.Instance.ResetTerrainPos(-FIELD, FIELD, -FIELD, FIELD);
        m_objCurStage = CTBLInfo.Inst.GetStageByID(StageID);
        foreach (CTBLInfo.ST_StageTerrain terrain in m_objCurStage.aryTerrain)
        {
            AddTerrain(terrain.nTerrainID, terrain.nX, terrain.nY);
        }
        for (int i = -FIELD - 1; i <= FIELD + 1; i++)
        {
            AddTerrain(4, i, -FIELD - 1);
            AddTerrain(4, i, FIELD + 1);
            if (i > -FIELD - 1 && i < FIELD + 1)
            {
                AddTerrain(4, -FIELD - 1, i);
                AddTerrain(4, FIELD + 1, i);
            }
        }

        CTankManager.Instance.InitSelfTank(new Vector3(m_objCurStage.nSelfX, 0, m_objCurStage.nSelfY));
        foreach (CTBLInfo.ST_StageEnemy enemy in m_objCurStage.aryEnemy)
        {
            CTankManager.Instance.AddEnemy(enemy, new Vector3(enemy.nX, 0, enemy.nY), -1, enemy.nDropPropID);
        }

        if (m_emBattleType == EM_BattleType.EM_BattleType_Endless)
            CGameDiffculty.Strengthen(EndlessLevel);
        else
            CGameDiffculty.SetLevelByStage(StageID);

        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_Fight);
        m_uiFight = CUIManager.Inst.GetUIComponent<CUIFight>(CUIManager.EM_UIList.EM_UIList_Fight);
        m_bStarted = true;
    }

    void Update()
    {
        if (!m_bStarted || m_bGameOver)
            return;
        CTankManager.Instance.Update();
        if (CTankManager.Instance.IsEnemyEmpty())
        {
            GameOver(true, EMGameOverType.WIN);
        }
    }
    #endregion

    #region Public Function
    public bool IsStarted()
    {
        return m_bStarted;
    }

    /// <summary>Once: stops the battle and shows the result; its OK leaves the battle.</summary>
    public void GameOver(bool win, EMGameOverType type)
    {
        if (m_bGameOver)
            return;
        m_bGameOver = true;
        CUIMsgBox.Show((win ? "Victory! Score " : "Defeat (" + type + "). Score ") + Score, false, OnResultClose);
    }

    public void RemoveHome(CTerrainBase home)
    {
        m_listHome.Remove(home);
    }

    /// <summary>The fraction of the player's supply of that type that applies to this battle type, else 0.</summary>
    public float GetSupplyValue(CPlayerInfo.EM_SupplyType type)
    {
        CTBLInfo.ST_Supply supply;
        CPlayerInfo.EM_SupplyBattleType emBattleType = (CPlayerInfo.EM_SupplyBattleType)(1 << (int)m_emBattleType);
        return CPlayerInfo.Instance.GetSupplys(emBattleType).TryGetValue(type, out supply) ? supply.fValue : 0f;
    }
    #endregion

    private void AddTerrain(int nID, int nX, int nY)
    {
        CTBLInfo.ST_Terrain info = CTBLInfo.Inst.GetTerrain(nID);
        GameObject obj = Instantiate(Resources.Load(info.strPrefab), new Vector3(nX, 0, nY), Quaternion.identity) as GameObject;
        obj.transform.parent = ObjParent.transform;
        CTerrainBase terrain = obj.GetComponent<CTerrainBase>();
        terrain.nXIdx = nX;
        terrain.nYIdx = nY;
        terrain.InitData(nID);
        CTerrainManager.Instance.AddTerrain(terrain, true);
        if (info.bGameoverOnDestory)
        {
            m_listHome.Add(terrain);
        }
    }

    private void OnResultClose(bool isOK)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Fight, false);
        CTankManager.Instance.Destory();
        CTerrainManager.Instance.ClearAllTerrain();
        Destroy(gameObject);
    }
}
