using UnityEngine;

/// <summary>
/// The mortar tank's shell: to transfTarget (homing) or to the cell vTargetPos. A ONE shell blasts its cell,
/// a CROSS shell the cell and its four neighbours.
/// </summary>
public class CBulletMortar : CBulletMissile
{
    public enum EM_BOOMTYPE
    {
        CROSS,
        ONE,
    }

    public EM_BOOMTYPE emBoomType = EM_BOOMTYPE.CROSS;

    /// <summary>The tank gives the target (and marks a fixed one) when it fires.</summary>
    protected override void Start()
    {
    }

    protected override void Boom()
    {
        Blast(vTargetPos);
        if (emBoomType == EM_BOOMTYPE.CROSS)
        {
            for (int i = 0; i < 4; i++)
                Blast(vTargetPos + Constants.GetDirectionByInt(i));
        }
    }
}
