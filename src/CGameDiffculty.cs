/*
 * Holds the AI tuning values read through the static properties: rotate, fire and storage numbers
 * plus a min–max logic time window. Normal loads the base set, SetLevelByStage applies Normal and
 * then replaces only the rotate value with the stage table's nAIRotate, and Strengthen derives
 * every value from the bases by a level.
 */
using UnityEngine;

public static class CGameDiffculty 
{
    private static int nAILookat = 0;
    private static int nAIFire = 0;
    private static int nAIStorage = 0;

    private static readonly int baseLookat = 30;
    private static readonly int baseFire = 60;
    private static readonly int baseStorage = 80;

    private static readonly float baseLogicMin = 0.3f;
    private static readonly float baseLogicMax = 1.3f;
    /// <summary>
    /// Until one of the setters runs, the three ints read 0 and the window is 0.2 to 1.2.
    /// </summary>
    private static float fAILogicMin = 0.2f;
    private static float fAILogicMax = 1.2f;

    public static void Normal()
    {
        nAILookat = baseLookat;
        nAIFire = baseFire;
        nAIStorage = baseStorage;

        fAILogicMin = baseLogicMin;
        fAILogicMax = baseLogicMax;
    }

    public static void SetLevelByStage(int stageID)
    {
        CTBLInfo.ST_Stage st = CTBLInfo.Inst.GetStageByID(stageID);
        Normal();
        if (st != null)
        {
            nAILookat = st.nAIRotate;
        }
    }

    /// <summary>
    /// Example: level 10 gives rotate 40, fire 63, storage 82 (82.8 truncated) and a max time of
    /// 1.14, while the min stays 0.3.
    /// </summary>
    public static void Strengthen(int level)
    {
        nAILookat = baseLookat + level;
        nAIFire = (int)(baseFire + level * 0.3f);
        nAIStorage = (int)(baseStorage + level * 0.28f);

        fAILogicMin = baseLogicMin;
        fAILogicMax = baseLogicMax - level * 0.016f;
    }

    public static int Rotate
    {
        get
        {
            return nAILookat;
        }
    }

    public static int Fire
    {
        get
        {
            return nAIFire;
        }
    }

    public static int Storage
    {
        get
        {
            return nAIStorage;
        }
    }

    public static float LogicMinTime
    {
        get
        {
            return fAILogicMin;
        }
    }

    public static float LogicMaxTime
    {
        get
        {
            return fAILogicMax;
        }
    }
}
