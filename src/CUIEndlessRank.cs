/*
 * Endless-mode leaderboard. On load it requests the ranking, and on an OK code it rebuilds the
 * grid with one cloned row per entry and fills the fixed self row with the player's rank and
 * highest level. Any other code leaves the panel unchanged. Only LoadComplete fetches, because
 * OnVisibleChange does nothing.
 */
using UnityEngine;
using Assets.Common;

public class CUIEndlessRank : CUIBase
{
    public CUIEndlessRankItem endlessRankItem;
    public CUIEndlessRankItem selfRankItem;
    public UIButton m_uiBtnClose;
    public UIGrid m_uiGrid;
    void Start()
    {
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClose;
    }

    void Update()
    {
    }

    private void OnClose(GameObject go)
    {
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_EndlessRank, false);
    }

    public override void LoadComplete(object obj)
    {
        Server.Instance.SendToPlayer("endlessRank_getInfo", null, delegate (JSONNode json)
        {
            if (json["code"].AsInt == (int)EM_ENDLESS_RANK_CODE.EERC_OK)
            {
                m_uiGrid.CleanUp();
                for (int i = 0; i < json["list"].Count; i++)
                {
                    // The serialized row serves as the template; each entry gets its own clone.
                    CUIEndlessRankItem item = (CUIEndlessRankItem)Instantiate(endlessRankItem);
                    item.InitData(i, json["list"][i]);
                    m_uiGrid.AddItem(i, item.gameObject);
                }
                m_uiGrid.Reposition();
                CUIManager.Inst.RefreshUIDepth(this);
                selfRankItem.InitSelfData(json["rank"].AsInt, json["endlessMaxLevel"].AsInt);
            }
        });
    }

    public override void OnVisibleChange(bool visible)
    {

    }
}
