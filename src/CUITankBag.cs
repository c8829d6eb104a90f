using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tank bag: its slot previews the player's tanks one at a time, in id order, from the current tank.
/// </summary>
public class CUITankBag : CUIBase
{
    public CUITankSlot m_uiTankSlot;
    public UIButton m_uiBtnLeft;
    public UIButton m_uiBtnRight;

    protected List<int> m_listTank = new List<int>();
    protected int m_nIdx;

    void Start()
    {
        UIEventListener.Get(m_uiBtnLeft.gameObject).onClick = OnClickLeft;
        UIEventListener.Get(m_uiBtnRight.gameObject).onClick = OnClickRight;
    }

    /// <summary>
    /// Each opening starts again at the current tank.
    /// </summary>
    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_listTank = new List<int>(CPlayerInfo.Instance.GetAllTank().Keys);
            m_listTank.Sort();
            m_nIdx = m_listTank.IndexOf(CPlayerInfo.Instance.CurTank);
            ShowTank(0);
        }
    }

    #region 监听函数
    public void OnClickLeft(GameObject go)
    {
        ShowTank(-1);
    }

    public void OnClickRight(GameObject go)
    {
        ShowTank(1);
    }
    #endregion

    /// <summary>
    /// Steps through the tanks, wrapping round at either end.
    /// </summary>
    private void ShowTank(int nStep)
    {
        m_nIdx = (m_nIdx + nStep + m_listTank.Count) % m_listTank.Count;
        CPlayerInfo.CTankInfo pTank = CPlayerInfo.Instance.GetTankInfo(m_listTank[m_nIdx]);
        m_uiTankSlot.SetTankInfo(pTank.nID, pTank.nLev);
    }
}
