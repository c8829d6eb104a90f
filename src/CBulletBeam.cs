// Skeleton: behaviour to be written.
using UnityEngine;

public class CBulletBeam : CBullet
{
    public void SetFrom(Vector3 pos, Vector3 dir, int n)
    {
    }
}
