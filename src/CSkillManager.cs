/*
 * Applies equipment skills when a battle event fires. TriggerSkill walks the skills kept on the
 * tank in param.pOtherTank. For each skill whose trigger type and combo count both match, it heals
 * that tank, extends its power-up time or raises its skill damage, and it counts the skills that
 * matched.
 */
using UnityEngine;

/// <summary>
/// Equipment skills of the player's tank (kept by CTankBase.AddEquipData), fired by battle events.
/// </summary>
public class CSkillManager
{
    public enum EM_TriggerType
    {
        EM_TriggerType_Combo,
    }

    public enum EM_SkillEffect
    {
        EM_SkillEffect_Heal = 1,
        EM_SkillEffect_PowerUp,
        EM_SkillEffect_Damage,
    }

    public class ST_Param
    {
        public CTankBase pMainTank;
        public CTankBase pOtherTank;
        public int nCombo;
    }

    public class ST_Result
    {
        public int nCount;
    }

    /// <summary>pOtherTank is the player's tank; a combo skill fires when the combo reaches its count.</summary>
    public static ST_Result TriggerSkill(EM_TriggerType type, ST_Param param)
    {
        // With no tank the result goes back with nCount 0.
        ST_Result result = new ST_Result();
        CTankBase tank = param.pOtherTank;
        if (tank == null)
            return result;
        foreach (CTBLInfo.ST_Skill skill in tank.m_listSkills)
        {
            // The combo must match exactly: a skill with nCombo 5 fires at combo 5 but not at 6.
            if (skill.nTriggerType != (int)type || skill.nCombo != param.nCombo)
                continue;
            switch ((EM_SkillEffect)skill.nEffect)
            {
                case EM_SkillEffect.EM_SkillEffect_Heal:
                    // Healing is capped at max HP. For example, max 100, HP 70 and fValue 0.5 give
                    // min(100, 120) = 100.
                    tank.m_fHP = Mathf.Min(tank.m_fMaxHP, tank.m_fHP + tank.m_fMaxHP * skill.fValue);
                    break;
                case EM_SkillEffect.EM_SkillEffect_PowerUp:
                    // This adds to the remaining power-up time.
                    tank.m_fPowerUpTime += skill.fValue;
                    break;
                case EM_SkillEffect.EM_SkillEffect_Damage:
                    // fValue is truncated, so 2.9 adds 2.
                    tank.m_nSkillDamageAdt += (int)skill.fValue;
                    break;
            }
            // The count sits outside the switch, so a skill with an unlisted nEffect still counts.
            result.nCount++;
        }
        return result;
    }
}
