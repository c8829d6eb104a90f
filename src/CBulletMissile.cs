using UnityEngine;

/// <summary>
/// Lobbed shell: flies over everything to its target and blasts there (a blast is a speed-0 bullet on the cell).
/// A tower's missile targets the player's cell, or a random empty cell when m_bRandomPos.
/// </summary>
public class CBulletMissile : CBullet
{
    public bool m_bRandomPos;
    public GameObject m_objBlast;
    public GameObject m_objSign;
    public Transform transfTarget;
    public Vector3 vTargetPos;

    protected GameObject m_objCurSign;

    protected virtual void Start()
    {
        if (m_bRandomPos)
        {
            CTerrainManager.ST_TerrainPos pos = CTerrainManager.Instance.GetRandomEmptyPos();
            vTargetPos = new Vector3(pos.nX, 0, pos.nY);
        }
        else
        {
            Vector3 vSelf = CTankManager.Instance.Self.transform.position;
            vTargetPos = new Vector3(Mathf.RoundToInt(vSelf.x), 0, Mathf.RoundToInt(vSelf.z));
        }
        CreateSign(vTargetPos);
    }

    protected override void Update()
    {
        // A homing shell follows its tank; once that is gone it lands where the tank was.
        if (transfTarget != null)
            vTargetPos = new Vector3(transfTarget.position.x, 0, transfTarget.position.z);

        Vector3 vDir = vTargetPos - transform.position;
        float fStep = m_fSpeed * Time.deltaTime;
        if (vDir.magnitude > fStep)
        {
            transform.position += vDir.normalized * fStep;
            return;
        }
        if (m_objCurSign != null)
            Destroy(m_objCurSign);
        Boom();
        Destroy(gameObject);
    }

    public void CreateSign(Vector3 pos)
    {
        m_objCurSign = Instantiate(m_objSign, pos, Quaternion.identity) as GameObject;
    }

    protected virtual void Boom()
    {
        Blast(vTargetPos);
    }

    protected void Blast(Vector3 pos)
    {
        GameObject objBlast = Instantiate(m_objBlast, pos, Quaternion.identity) as GameObject;
        CBullet blast = objBlast.GetComponent<CBullet>();
        blast.m_emBulletType = m_emBulletType;
        blast.m_nLevel = m_nLevel;
        blast.m_pTank = m_pTank;
        blast.m_nDamage = m_nDamage;
    }
}
