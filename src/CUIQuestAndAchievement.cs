/*
 * Shows a panel with two tabs, quests and achievements, each a grid of rows built from CQuest
 * data. On the first LoadComplete the instance stores itself in the static field, wires the close
 * button and registers the base-info callback. Each time the panel becomes visible it calls
 * SyncQuest and, in its callback, redraws whichever tab firstPage remembers. SyncRefreshUI repeats
 * that sync only while the panel is shown. Both refresh methods reuse existing grid rows and clone
 * new ones from a template when the list outgrows the grid.
 */
using UnityEngine;

public class CUIQuestAndAchievement : CUIBase
{
    /// <summary>
    /// Set only by the first LoadComplete call. CUIQuestItem calls SyncRefreshUI through it after a
    /// reward is claimed.
    /// </summary>
    public static CUIQuestAndAchievement mInstance;

    public UIButton btnClose;
    public UIToggle toggleQuest;
    public UIToggle toggleAchievement;

    public GameObject goQuest;
    public GameObject goAchievement;

    public CUICommonRoot goQuestNode;
    public CUICommonRoot goAchievementNode;

	public UIGrid gridQuest;
	public UIDraggablePanel svQuest;

	public UIGrid gridAchievement;
	public UIDraggablePanel svAchievement;

    public CUIMainBoard_BaseInfo m_pBoardBaseInfo;

    /// <summary>
    /// Set by OnVisibleChange. SyncRefreshUI does nothing while this is false.
    /// </summary>
    bool mShow;

    /// <summary>
    /// True selects the quest tab and false the achievement tab. It is kept across hide and show,
    /// so reopening restores the last tab.
    /// </summary>
    bool firstPage = true;

    void Start()
    {
        UIEventListener.Get(toggleQuest.gameObject).onClick = OnClickQuest;
        UIEventListener.Get(toggleAchievement.gameObject).onClick = OnClickAchievement;
    }

    void OnClickQuest(GameObject go)
    {
        // The handlers are also called with null from the sync callbacks. The argument is never
        // read.
        firstPage = true;
        NGUITools.SetActive(goQuest, true);
        NGUITools.SetActive(goAchievement, false);
        RefreshQuest();
        CUIManager.Inst.RefreshUIDepth(this);
    }

    void OnClickAchievement(GameObject go)
    {
        firstPage = false;
        NGUITools.SetActive(goQuest, false);
        NGUITools.SetActive(goAchievement, true);
        RefreshAchievement();
        CUIManager.Inst.RefreshUIDepth(this);
    }

    public override void LoadComplete(object obj)
    {
        // Only the first loaded instance wires the button and registers the callback. Later calls
        // do nothing.
        if (mInstance == null)
        {
            mInstance = this;

            UIEventListener.Get(btnClose.gameObject).onClick = OnClose;

            CPlayerInfo.Instance.RegisterBaseInfoDlg(m_pBoardBaseInfo.InitBaseInfo, true);
        }
    }

    public override void OnVisibleChange(bool visible)
    {
        if (visible)
        {
            m_pBoardBaseInfo.InitBaseInfo();

            // The list is redrawn only when SyncQuest invokes this callback, not at the moment the
            // panel is shown.
            CQuest.Instance.SyncQuest(() =>
            {
                if (firstPage)
                    OnClickQuest(null);
                else
                    OnClickAchievement(null);
            });
        }
        mShow = visible;
    }

    public void SyncRefreshUI()
    {
        if (mShow)
        {
            // Only runs while the panel is shown, so a refresh requested while it is hidden is
            // dropped.
            CQuest.Instance.SyncQuest(() =>
            {
                if (firstPage)
                    OnClickQuest(null);
                else
                    OnClickAchievement(null);
            });
        }
    }

    void RefreshAchievement()
    {
        CQuest.ST_QuestInfo[] info = CQuest.Instance.GetAchievement();

		// Existing rows are reused. For example, with 3 rows and 5 entries, rows 0 to 2 are
		// rebuilt and entries 3 and 4 get new clones.
		int nChildCnt = gridAchievement.GetItemCount ();
		// Rows beyond the list, left from a longer one, are hidden.
		for (int i = info.Length; i < nChildCnt; i++)
			NGUITools.SetActive(gridAchievement.GetItemByIdx(i).ele, false);

		for (int i = 0, imax = info.Length; i < imax; i++)
		{
			CUIAchievementItem item = null;
			if (i >= nChildCnt) 
			{
				// New rows are cloned from goAchievementNode.objTarget and added to the grid at
				// index i.
				GameObject newChild = GameObject.Instantiate(goAchievementNode.objTarget) as GameObject;
				gridAchievement.AddItem(i, newChild);
				item = newChild.GetComponent<CUIAchievementItem>();
			} 
			else
			{
                item = gridAchievement.GetItemByIdx(i).ele.GetComponent<CUIAchievementItem>();
			}
            NGUITools.SetActive(item.gameObject, true);
			if(item != null)
			{
                item.BuildQuest(info[i]);
			}
		}
		// Lays out the grid again after rows were shown, hidden or added.
		gridAchievement.Reposition();
    }

	void RefreshQuest()
	{
        // Unlike RefreshAchievement, this hides every row first, then reactivates the first
        // info.Length rows.
        HideQuestChild();
		CQuest.ST_QuestInfo[] info = CQuest.Instance.GetQuest ();
		
		int nChildCnt = gridQuest.GetItemCount ();
		
		for (int i = 0, imax = info.Length; i < imax; i++)
		{
			CUIQuestItem item = null;
			if (i >= nChildCnt) 
			{
				GameObject newChild = GameObject.Instantiate(goQuestNode.objTarget) as GameObject;
				gridQuest.AddItem(i, newChild);
				item = newChild.GetComponent<CUIQuestItem>();
			} 
			else
			{
                item = gridQuest.GetItemByIdx(i).ele.GetComponent<CUIQuestItem>();
			}
            NGUITools.SetActive(item.gameObject, true);
			if(item != null)
			{
                item.BuildQuest(info[i]);
			}
		}
		gridQuest.Reposition();
		// The quest list scrolls back to its start. The achievement list keeps its scroll
		// position.
		svQuest.ResetPosition ();
	}

    void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_Quest, false);
    }

    void HideQuestChild()
    {
        for (int i = 0, imax = gridQuest.GetItemCount(); i < imax; i++)
        {
            NGUITools.SetActive(gridQuest.GetItemByIdx(i).ele, false);
        }
    }
}
