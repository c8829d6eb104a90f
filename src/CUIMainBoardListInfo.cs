// Skeleton: behaviour to be written.
using UnityEngine;

public class CUIMainBoardListInfo : MonoBehaviour
{
    public delegate void RefreshDlg(bool bReset);

    public RefreshDlg m_dlgRefresh;
    public int Rank;
    public int Score;

    public void SetInfo(JSONNode json, int idx, CUIMainBoard_List.EM_TabType type)
    {
    }
}
