using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the windows: each is cloned once from its prefab "UI/&lt;name&gt;" under one UI root and then only shown or hidden.
/// </summary>
public class CUIManager
{
    public enum EM_UIList
    {
        EM_UIList_Loading,
        EM_UIList_MsgBox,
        EM_UIList_IncomeShow,
        EM_UIList_Fight,
        EM_UIList_PayGiftJump,
        EM_UIList_BuyGift,
        EM_UIList_FirstReward,
        EM_UIList_TotalReward,
        EM_UIList_Billboard,
        EM_UIList_CharRewrad,
        EM_UIList_CommonRankList,
        EM_UIList_EndlessRank,
        EM_UIList_Quest,
        EM_UIList_TankBag,
    }

    public delegate void LoadCallback(CUIBase ui);

    private static CUIManager m_Inst = null;
    public static CUIManager Inst
    {
        get
        {
            if (m_Inst == null)
            {
                m_Inst = new CUIManager();
            }
            return m_Inst;
        }
    }

    private GameObject m_objRoot;
    private Dictionary<EM_UIList, CUIBase> m_dicUI = new Dictionary<EM_UIList, CUIBase>();
    /// <summary>Windows in the order they were last shown, the latest on top.</summary>
    private List<CUIBase> m_listShown = new List<CUIBase>();

    public void CreateUI(EM_UIList ui, bool show = true, object param = null, LoadCallback callback = null)
    {
        if (GetUIComponent<CUIBase>(ui) != null)
        {
            SetUIVisible(ui, show);
            return;
        }

        if (m_objRoot == null)
        {
            m_objRoot = new GameObject("UIRoot");
            m_objRoot.layer = LayerMask.NameToLayer("UI");
            Object.DontDestroyOnLoad(m_objRoot);
        }

        string name = ui.ToString().Substring("EM_UIList_".Length);
        GameObject obj = Object.Instantiate(Resources.Load("UI/" + name)) as GameObject;
        obj.name = name;
        obj.transform.parent = m_objRoot.transform;
        obj.transform.localPosition = Vector3.zero;
        CUIBase pUI = obj.GetComponent<CUIBase>();
        m_dicUI[ui] = pUI;
        // A new window is shown or hidden before LoadComplete runs; CUIBillboard relies on this order.
        SetUIVisible(ui, show);
        pUI.LoadComplete(param);
        if (callback != null)
        {
            callback(pUI);
        }
    }

    public void SetUIVisible(EM_UIList ui, bool visible)
    {
        CUIBase pUI = GetUIComponent<CUIBase>(ui);
        if (pUI == null)
            return;

        pUI.gameObject.SetActive(visible);
        m_listShown.Remove(pUI);
        if (visible)
        {
            m_listShown.Add(pUI);
            RefreshUIDepth(pUI);
        }
        pUI.OnVisibleChange(visible);
    }

    /// <summary>Null when the window has not been created.</summary>
    public T GetUIComponent<T>(EM_UIList ui) where T : CUIBase
    {
        CUIBase pUI;
        if (m_dicUI.TryGetValue(ui, out pUI) && pUI != null)
        {
            return pUI as T;
        }
        return null;
    }

    /// <summary>
    /// Renumbers the window's widget depths, keeping their order, so they all lie above the widgets of every window
    /// shown before it.
    /// </summary>
    public void RefreshUIDepth(CUIBase ui)
    {
        int nDepth = 0;
        m_listShown.RemoveAll(delegate (CUIBase pUI) { return pUI == null; });
        foreach (CUIBase pUI in m_listShown)
        {
            if (pUI == ui)
                break;
            foreach (UIWidget widget in pUI.GetComponentsInChildren<UIWidget>(true))
            {
                nDepth = Mathf.Max(nDepth, widget.depth + 1);
            }
        }

        List<UIWidget> listWidget = new List<UIWidget>(ui.GetComponentsInChildren<UIWidget>(true));
        // Sorted by position in the list when depths are equal, so the hierarchy order breaks ties.
        List<UIWidget> listOrder = new List<UIWidget>(listWidget);
        listOrder.Sort(delegate (UIWidget a, UIWidget b)
        {
            return a.depth != b.depth ? a.depth - b.depth : listWidget.IndexOf(a) - listWidget.IndexOf(b);
        });
        for (int i = 0; i < listOrder.Count; i++)
        {
            listOrder[i].depth = nDepth + i;
        }
    }

    public void SetSprite(ref UISprite sprite, string atlas, string spriteName)
    {
        GameObject objAtlas = Resources.Load("UI/Atlas/" + atlas) as GameObject;
        if (objAtlas != null)
        {
            sprite.atlas = objAtlas.GetComponent<UIAtlas>();
        }
        sprite.spriteName = spriteName;
    }
}
