// Skeleton: behaviour to be written.
using UnityEngine;

public class CBulletMissile : CBullet
{
    public bool m_bRandomPos;
}
