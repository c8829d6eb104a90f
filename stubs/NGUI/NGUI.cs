// Stand-in for the NGUI 3.0 UI library (widgets, events, tools): it can't be had here. UIGrid is the game's own file.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UIAtlas : MonoBehaviour { }

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UISlider : UIWidgetContainer
{
    public float value;
}

public class UIButton : UIWidgetContainer { }

public class UIImageButton : MonoBehaviour { }

public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>
    /// Empty in this stub; in NGUI it moves the panel's contents back to their start position.
    /// </summary>
    public void ResetPosition() { }
    public void UpdateScrollbars(bool recalculateBounds) { }
}

public class UIToggle : UIWidgetContainer
{
    static readonly List<UIToggle> s_list = new List<UIToggle>();

    /// <summary>Toggles of the same non-zero group turn each other off.</summary>
    public int group;
    bool m_bValue;

    public bool value
    {
        get { return m_bValue; }
        set
        {
            m_bValue = value;
            if (!value || group == 0) return;
            s_list.RemoveAll(t => t == null);
            foreach (UIToggle t in s_list)
                if (t != this && t.group == group) t.m_bValue = false;
        }
    }

    void Awake() { s_list.Add(this); }

    /// <summary>
    /// A click here always turns the toggle on, while NGUI flips it, so in NGUI a toggle outside a
    /// group can be turned off.
    /// </summary>
    void OnClick() { value = true; }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static MouseOrTouch currentTouch;
}

public static class NGUITools
{
    /// <summary>Activating also activates every child, as NGUI does.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (state)
            for (int i = 0; i < go.transform.childCount; i++)
                SetActive(go.transform.GetChild(i).gameObject, true);
        go.SetActive(state);
    }

    public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

    public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }
}
