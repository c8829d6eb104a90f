using UnityEngine;

/// <summary>
/// One player row of a ranking list: name, avatar, and the duel rank or the best endless floor.
/// </summary>
public class CUIMainBoardListInfo : MonoBehaviour
{
    public delegate void RefreshDlg(bool bReset);

    public UILabel m_uiLabelName;
    public UISprite m_uiSpriteAvatar;
    public UILabel m_uiLabelValue;

    public RefreshDlg m_dlgRefresh;
    public int Rank;
    public int Score;

    /// <summary>
    /// Rank and Score are kept from the row for the list's sorting, whichever tab is shown.
    /// </summary>
    public void SetInfo(JSONNode json, int idx, CUIMainBoard_List.EM_TabType type)
    {
        Rank = json["rank"].AsInt;
        Score = json["score"].AsInt;
        m_uiLabelName.text = json["nickName"].Value;
        m_uiSpriteAvatar.spriteName = json["avatar"].Value;
        if (type == CUIMainBoard_List.EM_TabType.EM_PK)
            m_uiLabelValue.text = Rank.ToString();
        else
            m_uiLabelValue.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_RankFloor) + Score;
    }
}
