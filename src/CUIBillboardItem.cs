/*
 * One notice tab. SetData stores the tab's index, fills the subtitle and chooses the type and tag
 * sprites from the JSON. A click passes the stored index to m_dlgClick, and nothing happens if no
 * handler is set.
 */
using UnityEngine;
using Assets.Common;

public class CUIBillboardItem : MonoBehaviour
{
    public UISprite m_uiSpriteTag;
    public UISprite m_uiSpriteType;
    public UILabel m_uiLabelSecondTitle;
    public UISprite m_uiSpriteSquare;
    private int id;
    public BillboardClickCallback m_dlgClick;

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnClickItem;
    }

    void Update()
    {

    }

    public void SetData(JSONNode json, int idx)
    {
        id = idx;
        m_uiLabelSecondTitle.text = json["secondTitle"].Value;
        // A type other than 1 or 2 keeps whatever sprite the prefab had.
        switch (json["type"].AsInt)
        {
            case 1:
                m_uiSpriteType.spriteName = "NEWboomUI200";
                break;
            case 2:
                m_uiSpriteType.spriteName = "NEWboomUI199";
                break;
        }
        // The tag is shown first and hidden only for tag 0. Values outside 0 to 3 leave it visible
        // with the prefab's sprite.
        NGUITools.SetActive(m_uiSpriteTag.gameObject, true);
        switch (json["tag"].AsInt)
        {
            case 0:
                NGUITools.SetActive(m_uiSpriteTag.gameObject, false);
                break;
            case 1:
                m_uiSpriteTag.spriteName = "NEWboomUI201";
                break;
            case 2:
                m_uiSpriteTag.spriteName = "NEWboomUI202";
                break;
            case 3:
                m_uiSpriteTag.spriteName = "NEWboomUI203";
                break;
        }
    }
    private void OnClickItem(GameObject go)
    {
        if (m_dlgClick != null)
        {
            m_dlgClick(id);
        }
    }

    public delegate void BillboardClickCallback(int id);
}
