// Skeleton: behaviour to be written.
using UnityEngine;

public class CBulletMortar : CBulletMissile
{
    public enum EM_BOOMTYPE
    {
        CROSS,
        ONE,
    }

    public Transform transfTarget;
    public Vector3 vTargetPos;
    public EM_BOOMTYPE emBoomType = EM_BOOMTYPE.CROSS;

    public void CreateSign(Vector3 pos)
    {
    }
}
