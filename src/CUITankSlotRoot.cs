using UnityEngine;

/// <summary>
/// Holds a reference to a template object that other UI code reads through objTarget.
/// </summary>
public class CUITankSlotRoot : MonoBehaviour
{
    public GameObject objTarget;
}
