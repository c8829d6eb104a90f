using UnityEngine;

/// <summary>
/// Charged spinning shot: a wall turns it back, up to nCyclotronLev times. In multi mode the first turn also
/// sends shots to both sides, nFission shots in all.
/// </summary>
public class CBulletFissionCyclotron : CBullet
{
    public int nCyclotronLev;
    public int nFission;
    public bool bMulti;

    protected int m_nTurn;

    protected override void OnHit(GameObject obj)
    {
        if (obj.GetComponent<CTankBase>() != null || m_nTurn >= nCyclotronLev)
        {
            base.OnHit(obj);
            return;
        }
        m_nTurn++;
        int nDir = m_nDirection;
        // Back out of the wall so the turned shots do not touch it again.
        transform.position -= Constants.GetDirectionByInt(nDir) * 0.3f;
        m_nDirection = (nDir + 2) % 4;
        if (bMulti)
        {
            bMulti = false;
            for (int i = 1; i < nFission && i < 3; i++)
            {
                GameObject objSplit = Instantiate(gameObject, transform.position, transform.rotation) as GameObject;
                CBulletFissionCyclotron split = objSplit.GetComponent<CBulletFissionCyclotron>();
                split.m_nDirection = (nDir + (i == 1 ? 1 : 3)) % 4;
                split.m_nTurn = m_nTurn;
            }
        }
    }
}
