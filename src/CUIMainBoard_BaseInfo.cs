// Skeleton: behaviour to be written.
using UnityEngine;

public class CUIMainBoard_BaseInfo : MonoBehaviour
{
    public void InitBaseInfo()
    {
    }
}
