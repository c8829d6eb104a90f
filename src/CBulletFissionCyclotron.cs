// Skeleton: behaviour to be written.
using UnityEngine;

public class CBulletFissionCyclotron : CBullet
{
    public int nCyclotronLev;
    public int nFission;
    public bool bMulti;
}
