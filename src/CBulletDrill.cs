// Skeleton: behaviour to be written.
using UnityEngine;

public class CBulletDrill : CBullet
{
    public Transform transfParent;

    public void Destory()
    {
    }
}
