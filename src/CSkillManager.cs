// Skeleton: behaviour to be written.
public class CSkillManager
{
    public enum EM_TriggerType
    {
        EM_TriggerType_Combo,
    }

    public class ST_Param
    {
        public CTankBase pMainTank;
        public CTankBase pOtherTank;
        public int nCombo;
    }

    public class ST_Result
    {
    }

    public static ST_Result TriggerSkill(EM_TriggerType type, ST_Param param)
    {
        return null;
    }
}
