using UnityEngine;

/// <summary>
/// Base of every window CUIManager opens. LoadComplete runs once after the window is created, before it is first
/// shown; OnVisibleChange runs each time it is shown or hidden.
/// </summary>
public class CUIBase : MonoBehaviour
{
    public virtual void LoadComplete(object obj)
    {
    }

    public virtual void OnVisibleChange(bool visible)
    {
    }
}
