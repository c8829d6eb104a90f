/*
 * Keeps daily, first and cumulative top-up gift state in one lazily created shared instance, and
 * opens a gift screen chosen by the server. ShowGift sends a "pay_getInfo" request, reads jumpType
 * from the reply and opens the matching screen, so the server, not the local fields, decides which
 * screen appears.
 */
using UnityEngine;
/// <summary>
/// 礼包数据
/// </summary>
public class BuyGiftData
{
    public bool dailyPayGift = false;               //是否有付费每日礼包
    public bool dailyBuyGift = false;               //是否有购买每日礼包
    public bool payToday = false;                   //今日是否付费
    public int giftPrice = 0;                       //每日礼包价格
    public bool isPay = false;                      //是否充值过
    public bool isTotalPay = false;                 //累计充值是否可领奖
    public JSONNode payGiftData = null;             //付费礼包数据
    public JSONNode buyGiftData = null;             //购买礼包数据
    public JSONNode firstRewardData = null;         //首冲奖励数据
    public JSONNode totalRewardData = null;         //累计奖励数据
    public int totalPay = 0;                        //累计充值

    //--------------------------单例
    private static BuyGiftData m_Instance = null;
    /// <summary>
    /// The instance is built on the first read of Inst, and later reads return that same object.
    /// </summary>
    public static BuyGiftData Inst
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new BuyGiftData();
            }

            return m_Instance;
        }
    }
    //--------------------------初始化
    private BuyGiftData()
    {

    }

    private static OnData br;
    /// <summary>
    /// 显示礼包界面
    /// </summary>
    public static void ShowGift()
    {
        // Gift screens stay hidden until the start-helper progress passes 15; at exactly 15 the
        // method returns without a request.
        if (CStartHelperMgr.Instance.nStartHelpProgress <= 15)
        {
            return;
        }

        Server.Instance.SendToPlayer("pay_getInfo", null, new OnData(delegate (JSONNode json)
        {
            int jump = json["jumpType"].AsInt;

            // Only the values 1 to 4 open a screen; any other jumpType value opens nothing.
            switch (jump)
            {
                case 1:
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_PayGiftJump, true, null, null);
                    break;
                case 2:
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_BuyGift, true, null, null);
                    break;
                case 3:
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_FirstReward, true, null, null);
                    break;
                case 4:
                    CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_TotalReward, true, null, null);
                    break;
            }
        }));
    }
}
