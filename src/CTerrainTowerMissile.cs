/*
 * A tower that launches CBulletMissile shots on the base attack countdown and never changes
 * facing. Its first shot is delayed further for each tower already registered, so towers spawned
 * together fire in sequence rather than all at once.
 */
using UnityEngine;

public class CTerrainTowerMissile : CTerrainTower {

    public float fFireAtkLerp = 0.7f;
    public bool bRandomPos = false;

    public override void OnInitTower()
    {
        OnAnime("idle");

        if (bHPSerials)
        {
            m_nHP = nMaxHpSerials;
        }

        // GetTerrainTowerCount is read before this tower registers. With 2 towers already present
        // and fFireAtkLerp 0.7, the first shot comes 1.4 s after the normal interval.
        m_fCurAtkInterval = m_fAtkInterval + fFireAtkLerp * CTerrainManager.Instance.GetTerrainTowerCount();
        m_fCurSearchInterval = m_fSearchInterval;
        m_bCanAttack = true;

        if (BattleScene.Instance.m_objCurStage != null)
        {
            m_nDamage += m_nDamageLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
            m_nHP += m_nHpLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
        }

        CTerrainManager.Instance.AddTerrainTower(this);
    }


    protected override void OnFire()
    {
        GameObject objBullet = Instantiate(m_objBullet, m_tranFirePoint.position, Quaternion.identity) as GameObject;
        CBulletMissile bulletScript = objBullet.GetComponent<CBulletMissile>();
        bulletScript.m_emBulletType = CBullet.EM_BulletType.EM_BulletType_Enemy;
        bulletScript.m_nLevel = 1;
        bulletScript.m_pTank = null;
        bulletScript.m_nDamage = m_nDamage;
        // No facing index is passed; bRandomPos is handed to the missile unchanged.
        bulletScript.m_bRandomPos = bRandomPos;
    }


    /// <summary>
    /// Same gating as the base Update but without the facing Slerp, so the tower keeps the rotation
    /// it was placed with.
    /// </summary>
    void Update()
    {
        if (!BattleScene.Instance.IsStarted() || BattleScene.Instance.IsGameOver)
        {
            return;
        }

        if (m_fWaitTime > 0.0f)
        {
            m_fWaitTime -= Time.deltaTime;
            return;
        }

        if (m_fShieldTime > 0.0f)
        {
            m_fShieldTime -= Time.deltaTime;
        }

        OnCheckDirection();
        OnAttackCheck();
    }

    /// <summary>
    /// Empty override keeps the aim fixed; Update still calls it before OnAttackCheck.
    /// </summary>
    protected override void OnCheckDirection()
    {
        return;
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        OnOtherCollsion(collisionInfo);
    }

}
