/*
 * Notice board panel that fetches the notice list from the server, builds one clickable tab per
 * notice and shows the selected notice's title and text. LoadComplete registers the base-info
 * callback and fetches once, and each later show fetches again. Every tab's click handler is
 * RefreshText, which gets the tab's index, highlights that tab and rebuilds the text area from the
 * cached list.
 */
using UnityEngine;
using System;
using Assets.Common;

public class CUIBillboard : CUIBase
{
    public CUIMainBoard_BaseInfo m_uiBaseInfo;
    public UILabel m_uiLabelTitle;
    public CUICommonRoot pBillBoardItemRoot;
    public CUICommonRoot pBillBoardLabelRoot;
    public UIButton m_uiBtnClose;
    public UIGrid m_uiGrid;
    public UIGrid m_uiGridText;
    public UIDraggablePanel m_uiPanelText;

    /// <summary>
    /// Keeps the callback registration to one time, and makes OnVisibleChange refetch only after
    /// the first load so the first show doesn't fetch twice.
    /// </summary>
    protected bool bInited = false;
    private JSONNode p_currData;

    void Start()
    {
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClose;
    }



    void Update()
    {

    }

    public override void LoadComplete(object obj)
    {
        if (!bInited)
        {
            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_uiBaseInfo.InitBaseInfo, true);
            Refresh();
            bInited = true;
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_uiBaseInfo.InitBaseInfo();
            if (bInited)
            {
                Refresh();
            }
        }
    }

    private void Refresh()
    {
        Server.Instance.SendToPlayer("notice_get", null, delegate (JSONNode json)
        {
            json = json["list"];
            // Cached so RefreshText can later look up a notice's title and text by tab index.
            this.p_currData = json;
            m_uiGrid.CleanUp();
            for (int i = 0; i < json.Count; i++)
            {
                GameObject item = Instantiate(pBillBoardItemRoot.objTarget) as GameObject;
                CUIBillboardItem billBoardItem = item.GetComponent<CUIBillboardItem>();
                NGUITools.SetActiveSelf(billBoardItem.gameObject, true);
                billBoardItem.SetData(json[i], i);
                billBoardItem.m_dlgClick = RefreshText;
                m_uiGrid.AddItem(i, billBoardItem.gameObject);
            }
            m_uiGrid.Reposition();
            // The first notice is selected by default after each fetch.
            RefreshText(0);
            CUIManager.Inst.RefreshUIDepth(this);
        });
    }

    private void RefreshText(int id)
    {
        for (int i = 0; i < m_uiGrid.GetItemCount(); i++)
        {
            // Only the tab whose index equals id shows its square marker; every other tab's marker
            // is hidden.
            NGUITools.SetActive(m_uiGrid.GetItemByIdx(i).ele.GetComponent<CUIBillboardItem>().m_uiSpriteSquare.gameObject, i == id);
        }
        m_uiGridText.CleanUp();
        GameObject label = Instantiate(pBillBoardLabelRoot.objTarget) as GameObject;
        NGUITools.SetActive(label, true);
        // The server text carries literal backslash-n pairs, which are turned into real line
        // breaks for the label.
        label.GetComponentInChildren<UILabel>().text = p_currData[id]["text"].Value.Replace("\\n", "\n");
        m_uiGridText.AddItem(0, label);
        m_uiGridText.Reposition();
        // Moves the scroll view back to the top for the new text.
        m_uiPanelText.ResetPosition();
        m_uiLabelTitle.text = p_currData[id]["title"].Value;
        CUIManager.Inst.RefreshUIDepth(this);
    }

    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Billboard, false);
    }
}
