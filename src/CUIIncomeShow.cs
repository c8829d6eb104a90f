using UnityEngine;

/// <summary>
/// Lists the lines of an income just granted, each with its icon and text.
/// </summary>
public class CUIIncomeShow : CUIBase
{
    public UIGrid m_uiGrid;
    public GameObject m_objItem;
    public UIButton m_uiBtnClose;

    void Start()
    {
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// bForce opens the window whatever the income holds; without it an income with no lines (a reward
    /// the server refused) shows nothing.
    /// </summary>
    public static void Show(CIncomeObj obj, bool bForce = true)
    {
        if (!bForce && obj.listIncome.Count == 0)
            return;
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_IncomeShow);
        CUIManager.Inst.GetUIComponent<CUIIncomeShow>(CUIManager.EM_UIList.EM_UIList_IncomeShow).Refresh(obj);
    }

    private void Refresh(CIncomeObj obj)
    {
        m_uiGrid.CleanUp();
        for (int i = 0; i < obj.listIncome.Count; i++)
        {
            GameObject item = Instantiate(m_objItem) as GameObject;
            NGUITools.SetActive(item, true);
            UISprite icon = item.GetComponentInChildren<UISprite>();
            CTBLInfo.ST_CommonIcon pIcon = CTBLInfo.Inst.GetCommonIcon(obj.listIncome[i].icon);
            if (pIcon != null)
                CUIManager.Inst.SetSprite(ref icon, pIcon.szAltas, pIcon.szIcon);
            item.GetComponentInChildren<UILabel>().text = obj.listIncome[i].GetIncomeDes();
            m_uiGrid.AddItem(i, item);
        }
        m_uiGrid.Reposition();
        CUIManager.Inst.RefreshUIDepth(this);
    }

    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_IncomeShow, false);
    }
}
