/*
 * Renders one achievement row and claims its reward when the row is tapped. BuildQuest looks up
 * the achievement record, uses its first income entry for the reward name and icon, fills the
 * progress text and slider, and picks one of three colour sets by quest state. A click sends the
 * stored quest id to the server. On a success code it shows the income and refreshes the quest and
 * achievement panel. BuildQuest has to run first, or the click sends id 0.
 */
using UnityEngine;
using System;
using Assets.Common;

/// <summary>
/// Colours for one quest state: the row background, the stage label text and the stage label
/// background. The attribute lets each state be set in the inspector.
/// </summary>
[Serializable]
public class QuestStage
{
    public Color backGroup;
    public Color stage;
    public Color stageBG; 
}

public class CUIAchievementItem : MonoBehaviour {

    public QuestStage notFinished;
    public QuestStage receive;
    public QuestStage completed;
    public UILabel txtTittle;
    public UILabel txtQuestDes;
    public UILabel txtProgress;
    public UILabel txtStage;
    public UILabel txtRewardName;
    public UISprite backGroup;
    public UISprite stageBG;
    public UISprite imgReward;
    public UISlider progress;
 
    /// <summary>
    /// Set by BuildQuest and read by OnReceive; stays 0 if BuildQuest returned early on null input.
    /// </summary>
    private int nQuestID = 0;


    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnReceive;
    }

    public void BuildQuest(CQuest.ST_QuestInfo questInfo)
    {
        if (questInfo == null)
            return;
        nQuestID = questInfo.questID;
        CTBLInfo.ST_Achievement pAchievement = CTBLInfo.Inst.GetAchievement(questInfo.questID);
        // Only the first income entry is shown, even when the achievement lists more.
        CTBLInfo.ST_CommonIcon pCommonIcon = CTBLInfo.Inst.GetCommonIcon(pAchievement.income[0].icon);
        txtRewardName.text = pAchievement.income[0].GetIncomeDes();
        if (pCommonIcon != null)
            CUIManager.Inst.SetSprite(ref imgReward, pCommonIcon.szAltas, pCommonIcon.szIcon);
        txtProgress.text = questInfo.progress + "/" + questInfo.param;
        // The float cast avoids integer division: progress 3 of param 10 gives 0.3 instead of 0.
        progress.value = (float)questInfo.progress / questInfo.param;

        // The claimed flag is checked first, so a claimed quest shows as completed with an empty
        // slider whatever its progress. An unclaimed quest below its target is unfinished, and one
        // at or above its target is ready to receive.
        if (questInfo.reward)
        {
            txtStage.text = CStringMgr.Instance.GetCommonString(141);
            backGroup.color = completed.backGroup;
            txtStage.color = completed.stage;
            stageBG.color = completed.stageBG;
            progress.value = 0;
        }
        else if (questInfo.progress < questInfo.param)
        {
            txtStage.text = CStringMgr.Instance.GetCommonString(140);
            backGroup.color = notFinished.backGroup;
            txtStage.color = notFinished.stage;
            stageBG.color = notFinished.stageBG;
        }
        else
        {
            txtStage.text = CStringMgr.Instance.GetCommonString(139);
            backGroup.color = receive.backGroup;
            txtStage.color = receive.stage;
            stageBG.color = receive.stageBG;
        }
        txtTittle.text = pAchievement.strTitle;
        txtQuestDes.text = pAchievement.strQuestDes;
    }

    void OnReceive(GameObject go)
    {
        Server.Instance.SendToPlayer("achievement_getReward", new object[] { nQuestID },delegate (JSONNode json)
        {
            int code = json["code"].AsInt;
            // Already-claimed and error codes end silently; every other code is treated as a
            // successful claim.
            if (code == (int)EM_QUEST_REWARD.EQR_ALREADY_HAS || code == (int)EM_QUEST_REWARD.EQR_ERR)
                return;
            CIncomeObj obj = CIncomeManager.sendIncome(json["income"]);
            CUIIncomeShow.Show(obj);
            CUIQuestAndAchievement.mInstance.SyncRefreshUI();
        });
    }
}
