/*
 * Fills one chapter reward slot with the item count, required progress and description. Its icon
 * comes from the common icon table, and the icon is left unchanged when the lookup returns null.
 */
using UnityEngine;

public class CUICharpterRewardSlot : MonoBehaviour {
    public UISprite m_imgIcon;
    public UILabel m_txtItemDes;
    public UILabel m_ItemNum;
    public UILabel m_StarNum;

    public void Refresh(CTBLInfo.Reward reward)
    {
        m_ItemNum.text = reward.nNum.ToString();
        m_StarNum.text = reward.nProgress.ToString();
        m_txtItemDes.text = reward.strItemDes;
        CTBLInfo.ST_CommonIcon pIcon = CTBLInfo.Inst.GetCommonIcon(reward.nComIcon);
        if (pIcon != null)
            CUIManager.Inst.SetSprite(ref m_imgIcon, pIcon.szAltas, pIcon.szIcon);
    }
}
