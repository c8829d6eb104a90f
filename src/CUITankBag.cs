// Skeleton: behaviour to be written.
using UnityEngine;

public class CUITankBag : CUIBase
{
    public void OnClickLeft(GameObject go)
    {
    }

    public void OnClickRight(GameObject go)
    {
    }
}
