/*
 * Friend ranking panel with PK and endless tabs. Showing the panel calls Init(true), which fetches
 * the friend list, caches it, selects the PK tab and fills the grid through OnTabChange. ShowList
 * reuses existing rows, creates missing ones and removes surplus ones. It then sorts by rank
 * ascending for PK or by score descending for endless. m_bReset decides whether the scroll view is
 * reset once the grid finishes repositioning.
 */
using UnityEngine;
using System.Collections;
using Assets.Common;
using System.Collections.Generic;

public class CUICommonRankList : CUIBase
{
    public UIGrid m_uiGridList;
    public UIDraggablePanel m_uiPanelList;
    public CUICommonRoot m_uiPlayerListInfoRoot;
    public UIToggle m_uiTogglePK;
    public UIToggle m_uiToggleEndless;
    public UIButton m_uiButtonClose;
    /// <summary>
    /// Set by tab clicks and by Init, and read in GridRepositionOver to decide whether the scroll
    /// position goes back to the start.
    /// </summary>
    protected bool m_bReset;
    /// <summary>
    /// Cached so a tab switch re-renders without a new request.
    /// </summary>
    protected JSONArray friendList;
    void Start()
	{
        UIEventListener.Get(m_uiTogglePK.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiToggleEndless.gameObject).onClick += OnTabChange;
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick += OnClickClose;
        m_uiGridList.RegisterReposOver(GridRepositionOver);
    }
    #region 监听函数
    private void OnTabChange(GameObject obj)
    {

        // Each toggle that is on rebuilds the list from the cached data, sorted for its tab.
        if (m_uiTogglePK.value)
        {
            ShowList(friendList, CUIMainBoard_List.EM_TabType.EM_PK);
        }
        if (m_uiToggleEndless.value)
        {
            ShowList(friendList, CUIMainBoard_List.EM_TabType.EM_EndLess);
        }
        // A null sender means the call came from Init, which sets m_bReset itself right after.
        if (obj != null)
            m_bReset = true;
    }
    private void OnClickClose(GameObject obj)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_CommonRankList, false);
    }
    #endregion
    protected void ShowList(JSONArray jsonList, CUIMainBoard_List.EM_TabType type)
    {
        int i = 0;
        for (; i < jsonList.Count; i++)
        {
            CUIMainBoardListInfo pInfo = null;
            // Rows at or beyond the grid's current count are cloned from the template; earlier
            // rows are reused.
            if (i >= m_uiGridList.GetItemCount())
            {
                GameObject obj = Instantiate(m_uiPlayerListInfoRoot.objTarget) as GameObject;
                if (obj != null)
                {
                    pInfo = obj.GetComponent<CUIMainBoardListInfo>();
                }

            }
            else
            {
                pInfo = m_uiGridList.GetItemByIdx(i).ele.GetComponent<CUIMainBoardListInfo>();
            }
            pInfo.SetInfo(jsonList[i], i, type);
            // The grid count hasn't changed since the first check, so only newly cloned rows get
            // Init as their refresh callback and are added.
            if (i >= m_uiGridList.GetItemCount())
            {
                pInfo.m_dlgRefresh = Init;
                m_uiGridList.AddItem(i, pInfo.gameObject);
            }
        }
        // Removes surplus rows at index i while the grid still holds more than i rows. For
        // example, 8 rows and 5 friends removes index 5 three times.
        while (i < m_uiGridList.GetItemCount())
        {
            m_uiGridList.RemoveByIdx(i, true);
        }
        if (type == CUIMainBoard_List.EM_TabType.EM_PK)
        {
            m_uiGridList.SortList(new CompareListInfoByRank());
        }
        else if (type == CUIMainBoard_List.EM_TabType.EM_EndLess)
        {
            m_uiGridList.SortList(new CompareListInfoByScore());
        }
        // Asks the grid to reposition; its finish triggers GridRepositionOver, registered in
        // Start.
        m_uiGridList.repositionNow = true;

        //做一遍刷新，不然后面的widGET也会受影响
        CUICommonRankList pThis = CUIManager.Inst.GetUIComponent<CUICommonRankList>(CUIManager.EM_UIList.EM_UIList_CommonRankList);
        // Refreshes the depth of the instance the manager holds for this panel.
        if (pThis != null)
            CUIManager.Inst.RefreshUIDepth(pThis);
    }

    /// <summary>
    /// With bReset false the current tab is kept; the PK tab is forced only when bReset is true.
    /// </summary>
    public void Init(bool bReset = false)
    {
        Server.Instance.SendToPlayer("friend_list", null, delegate (JSONNode json)
        {
            friendList = json["friendList"].AsArray;
            if (bReset)
            {
                m_uiTogglePK.value = true;              
            }
            OnTabChange(null);
            // Assigned after OnTabChange(null), so the value passed to Init is what
            // GridRepositionOver sees.
            m_bReset = bReset;
        });

    }
    private void GridRepositionOver()
    {
        if (m_bReset)
        {
            m_uiPanelList.ResetPosition();
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if(visible)
        {
            Init(true);
        }
    }
    /// <summary>
    /// Sorts ascending by rank: rank 1 against rank 3 gives -2, so rank 1 comes first. Null items
    /// compare as equal.
    /// </summary>
    public class CompareListInfoByRank : IComparer<UIGrid.ST_GridItem>
    {
        public int Compare(UIGrid.ST_GridItem t1, UIGrid.ST_GridItem t2)
        {
            if (t1 == null || t2 == null)
            {
                return 0;
            }
            CUIMainBoardListInfo pInfo1 = t1.ele.GetComponent<CUIMainBoardListInfo>();
            CUIMainBoardListInfo pInfo2 = t2.ele.GetComponent<CUIMainBoardListInfo>();
            return pInfo1.Rank - pInfo2.Rank;
        }
    }
    public class CompareListInfoByScore : IComparer<UIGrid.ST_GridItem>
    {
        /// <summary>
        /// Null items compare as equal, as in the rank comparer.
        /// </summary>
        public int Compare(UIGrid.ST_GridItem t1, UIGrid.ST_GridItem t2)
        {
            if (t1 == null || t2 == null)
            {
                return 0;
            }
            CUIMainBoardListInfo pInfo1 = t1.ele.GetComponent<CUIMainBoardListInfo>();
            CUIMainBoardListInfo pInfo2 = t2.ele.GetComponent<CUIMainBoardListInfo>();
            // Descending by score, so the highest score is listed first.
            return pInfo2.Score - pInfo1.Score;
        }
    }
}
