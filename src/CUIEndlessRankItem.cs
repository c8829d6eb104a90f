/*
 * One leaderboard row. InitData fills it from a server entry, while InitSelfData uses the local
 * player's name, icon and current tank plus the rank and level passed in. Both look up the tank
 * table by tank id and level to get the icon and name. InitData doesn't use its index argument.
 */
using UnityEngine;
using Assets.Common;

public class CUIEndlessRankItem : MonoBehaviour
{
    public UISprite m_uiSpriteAvatar;
    public UISprite m_uiSpriteTank;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelLevel;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelTankLevel;
    public UILabel m_uiLabelTankName;

    void Start()
    {
    }

    void Update()
    {
    }

    public void InitData(int i, JSONNode json)
    {
        m_uiSpriteAvatar.spriteName = json["avatar"].Value;
        CTBLInfo.ST_Tank tankData = CTBLInfo.Inst.GetTank(json["tankID"].AsInt, json["tankLevel"].AsInt);
        m_uiSpriteTank.spriteName = tankData.strIcon;
        m_uiLabelRank.text = json["rank"].Value;
        // The floor label is placed before the level number.
        m_uiLabelLevel.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_RankFloor) + json["endlessMaxLevel"].Value;
        m_uiLabelName.text = json["nickName"].Value;
        // The level suffix string is placed after the tank level.
        m_uiLabelTankLevel.text = json["tankLevel"].Value + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
        m_uiLabelTankName.text = tankData.strName;

    }

    public void InitSelfData(int rank,int level)
    {
        m_uiSpriteAvatar.spriteName = CPlayerInfo.Instance.Icon;
        // The current tank's level comes from the player's own tank info, so the self row shows
        // the same model as the player's active tank.
        CTBLInfo.ST_Tank tankData = CTBLInfo.Inst.GetTank(CPlayerInfo.Instance.CurTank,CPlayerInfo.Instance.GetTankInfo(CPlayerInfo.Instance.CurTank).nLev);
        m_uiSpriteTank.spriteName = tankData.strIcon;
        m_uiLabelRank.text = rank.ToString();
        m_uiLabelLevel.text = CStringMgr.GetSString(CStringMgr.CONTENT.UI_RankFloor) + level;
        m_uiLabelName.text = CPlayerInfo.Instance.Name;
        m_uiLabelTankLevel.text = CPlayerInfo.Instance.GetTankInfo(CPlayerInfo.Instance.CurTank).nLev + CStringMgr.GetSString(CStringMgr.CONTENT.Common_Level2);
        m_uiLabelTankName.text = tankData.strName;
    }
}
