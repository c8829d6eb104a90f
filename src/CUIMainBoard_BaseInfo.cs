using UnityEngine;

/// <summary>
/// The profile bar at the top of a window: name, money, gold and SP out of the maximum.
/// </summary>
public class CUIMainBoard_BaseInfo : MonoBehaviour
{
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelMoney;
    public UILabel m_uiLabelGold;
    public UILabel m_uiLabelSP;

    public void InitBaseInfo()
    {
        m_uiLabelName.text = CPlayerInfo.Instance.Name;
        m_uiLabelMoney.text = CPlayerInfo.Instance.Money.ToString();
        m_uiLabelGold.text = CPlayerInfo.Instance.Gold.ToString();
        m_uiLabelSP.text = CPlayerInfo.Instance.SP + "/" + CGlobalConfig.GetConfigAsInt(Constants.SZMAXSP);
    }
}
