// Skeleton: behaviour to be written.
using UnityEngine;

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

    public static EM_BattleType m_emBattleType;
    public static int EndlessLevel;
    public static int StageID;
    public static BattleScene Instance;

    public GameObject ObjParent;
    public CTBLInfo.ST_Stage m_objCurStage;
    public CUIFight m_uiFight;
    public int Score;

    public bool IsGameOver
    {
        get { return false; }
    }

    public bool IsStarted()
    {
        return false;
    }

    public void GameOver(bool win, EMGameOverType type)
    {
    }

    public void RemoveHome(CTerrainBase home)
    {
    }

    public float GetSupplyValue(CPlayerInfo.EM_SupplyType type)
    {
        return 0;
    }
}
