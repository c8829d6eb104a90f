using UnityEngine;

/// <summary>
/// The battle screen: the combo count, shown from the second kill while the combo window runs.
/// </summary>
public class CUIFight : CUIBase
{
    public float m_fMaxComboTime = 3f;
    public UILabel m_uiLabelCombo;

    void Update()
    {
        if (m_uiLabelCombo.gameObject.activeSelf && CTankManager.Instance.m_fComboTime <= 0)
        {
            NGUITools.SetActive(m_uiLabelCombo.gameObject, false);
        }
    }

    public void SetCombo(int combo)
    {
        m_uiLabelCombo.text = "Combo x" + combo;
        NGUITools.SetActive(m_uiLabelCombo.gameObject, true);
    }
}
