using UnityEngine;

/// <summary>
/// Message box: a text, an OK button and, when asked for, a Cancel button. Either button hides the box and calls back
/// (true for OK, false for Cancel).
/// </summary>
public class CUIMsgBox : CUIBase
{
    public delegate void MsgBoxCallback(bool isOK);

    public UILabel m_uiLabelMsg;
    public UIButton m_uiBtnOK;
    public UIButton m_uiBtnCancel;
    public UILabel m_uiLabelOK;
    public UILabel m_uiLabelCancel;
    public string m_strOK = "OK";
    public string m_strCancel = "Cancel";

    private MsgBoxCallback m_dlgCallback;

    public override void LoadComplete(object obj)
    {
        UIEventListener.Get(m_uiBtnOK.gameObject).onClick = OnClickOK;
        UIEventListener.Get(m_uiBtnCancel.gameObject).onClick = OnClickCancel;
    }

    /// <summary>
    /// type 0 shows the OK button only; any other type adds Cancel. Empty button texts keep the defaults.
    /// </summary>
    public static void Show(string msg, int type, string okText, string cancelText, MsgBoxCallback callback)
    {
        CUIManager.Inst.CreateUI(CUIManager.EM_UIList.EM_UIList_MsgBox);
        CUIMsgBox pBox = CUIManager.Inst.GetUIComponent<CUIMsgBox>(CUIManager.EM_UIList.EM_UIList_MsgBox);
        pBox.m_uiLabelMsg.text = msg;
        pBox.m_uiLabelOK.text = string.IsNullOrEmpty(okText) ? pBox.m_strOK : okText;
        pBox.m_uiLabelCancel.text = string.IsNullOrEmpty(cancelText) ? pBox.m_strCancel : cancelText;
        NGUITools.SetActive(pBox.m_uiBtnCancel.gameObject, type != 0);
        pBox.m_dlgCallback = callback;
    }

    public static void Show(string msg, bool bCancel, MsgBoxCallback callback)
    {
        Show(msg, bCancel ? 1 : 0, string.Empty, string.Empty, callback);
    }

    private void OnClickOK(GameObject go)
    {
        Close(true);
    }

    private void OnClickCancel(GameObject go)
    {
        Close(false);
    }

    private void Close(bool isOK)
    {
        MsgBoxCallback callback = m_dlgCallback;
        m_dlgCallback = null;
        CUIManager.Inst.SetUIVisible(CUIManager.EM_UIList.EM_UIList_MsgBox, false);
        if (callback != null)
        {
            callback(isOK);
        }
    }
}
