/*
 * Fills one quest row from an achievement table entry found by the quest's ID. The row shows
 * reward icons and values, a description, a progress label and slider, and a receive button.
 * Clicking the button sends the stored ID to the server, shows the returned income and asks the
 * open panel to re-sync.
 */
using UnityEngine;

public class CUIQuestItem : MonoBehaviour
{
    public UILabel txtQuestDes;
    public UILabel txtProgress;

    public UISprite[] aryIcon;
    public UILabel[] aryValue;

    public UISlider progress;

    public UIImageButton btnReceive;

    /// <summary>
    /// Set by BuildQuest and sent by OnReceive.
    /// </summary>
    int nQuestID;

    void Start()
    {
        UIEventListener.Get(btnReceive.gameObject).onClick = OnReceive;
    }

    public void BuildQuest(CQuest.ST_QuestInfo questInfo)
    {
        nQuestID = questInfo.questID;

        CTBLInfo.ST_Achievement info = CTBLInfo.Inst.GetAchievement(questInfo.questID);
        var incomeCnt = info.income.Length;
        // With 2 incomes and 3 icon slots, slots 0 and 1 are filled and shown, and slot 2 is
        // hidden. aryValue is indexed in step with aryIcon.
        for (int i = 0; i < aryIcon.Length; i++)
        {
            if (i < incomeCnt)
            {
                CTBLInfo.ST_CommonIcon icon = CTBLInfo.Inst.GetCommonIcon(info.income[i].icon);
                aryValue[i].text = info.income[i].GetIncomeDes();
                // If no icon entry is found, the slot keeps its previous sprite but is still
                // shown.
                if (icon != null)
                {
                    CUIManager.Inst.SetSprite(ref aryIcon[i], icon.szAltas, icon.szIcon);
                }
                NGUITools.SetActive(aryIcon[i].gameObject, true);
                NGUITools.SetActive(aryValue[i].gameObject, true);
            }
            else
            {
                NGUITools.SetActive(aryIcon[i].gameObject, false);
                NGUITools.SetActive(aryValue[i].gameObject, false);
            }
        }

        txtQuestDes.text = info.strQuestDes;

        {
            txtProgress.text = questInfo.progress + "/" + questInfo.param;

            // For progress 3 and param 5, the label reads "3/5" and the slider is set to 0.6.
            progress.value = (float)questInfo.progress / (float)questInfo.param;

            // The button appears once progress reaches or passes param.
            NGUITools.SetActive(btnReceive.gameObject, questInfo.progress >= questInfo.param);
        }
    }

    void OnReceive(GameObject go)
    {
        Server.Instance.SendToPlayer("achievement_getReward", new object[] { nQuestID }, json =>
        {
            CIncomeObj inObj = CIncomeManager.sendIncome(json["income"]);
            CUIIncomeShow.Show(inObj, false);
            // Re-syncs the whole panel so the claimed quest's row is updated.
            CUIQuestAndAchievement.mInstance.SyncRefreshUI();
        });
    }
}
