/*
 * Chapter reward list. Refresh only records the target chapter. The grid is rebuilt when the panel
 * becomes visible, and only if that target differs from the chapter last built, so Refresh must be
 * called before showing.
 */
using UnityEngine;

public class CUICharpterRewrad : CUIBase
{
    public UIButton m_btnClose;
    public GameObject SoltItem;
    public UIDraggablePanel panel;
    public UIGrid grid;
    /// <summary>
    /// The requested chapter and the chapter last built. Both start at -1, so nothing is built
    /// until Refresh sets a different value.
    /// </summary>
    private int tarChapter = -1;
    private int nCharpter = -1;

    void Start()
    {
        UIEventListener.Get(m_btnClose.gameObject).onClick = OnClose;
    }

    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_CharRewrad, false);
    }

    public override void OnVisibleChange(bool visible)
    {
        if(visible)
        {
            if (nCharpter != tarChapter)
            {
                CTBLInfo.ST_Chapter pChapter = CTBLInfo.Inst.GetChapter(tarChapter);
                int i = 0;
                for (; i < pChapter.aryReward.Length; i++)
                {
                    // Existing slots are reused and refilled; a slot is created only where the
                    // grid has none at that index.
                    UIGrid.ST_GridItem item = grid.GetItemByIdx(i);
                    if(item == null)//没有，创建
                    {
                        GameObject obj = Instantiate(SoltItem) as GameObject;
                        obj.SetActive(true);
                        obj.GetComponent<CUICharpterRewardSlot>().Refresh(pChapter.aryReward[i]);
                        grid.AddItem(i, obj);
                    }
                    else
                    {
                        item.ele.SetActive(true);
                        item.ele.GetComponent<CUICharpterRewardSlot>().Refresh(pChapter.aryReward[i]);
                    }
                }
                //多余的隐藏
                for(; i < grid.GetItemCount();i++)
                {
                    // Leftover slots are hidden, not destroyed, so they can be reused. For
                    // example, 5 slots and a 3-reward chapter hide slots 3 and 4.
                    grid.GetItemByIdx(i).ele.SetActive(false);
                }
                grid.Reposition();
                panel.ResetPosition();
                // Recording the built chapter makes a later show of the same chapter skip the
                // rebuild.
                nCharpter = tarChapter;
            }
        }
    }

    #region 接口
    public void Refresh(int charpter)
    {
        tarChapter = charpter;
    }
    #endregion

}
