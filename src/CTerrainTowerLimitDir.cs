/*
 * A tower that turns only among a fixed set of directions and fires enemy bullets along its
 * facing. Update rotates it every frame. Timers, direction picks and attacks run only while the
 * battle has started and is not over, and only after the initial wait has run out.
 */
using UnityEngine;

public class CTerrainTowerLimitDir : CTerrainTower {

    public int[] nLimitDir;
	
	// Update is called once per frame
    void Update()
    {
        if (bCheckDirection)
        {
            // Eases the rotation toward m_nDirection quarter turns about the Y axis, e.g. 2 gives
            // 180 degrees. This step runs even before the battle starts.
            transform.transform.localRotation = Quaternion.Slerp(gameObject.transform.localRotation, Quaternion.Euler(0, m_nDirection * 90, 0), m_fRonateSpeed * Time.deltaTime);
        }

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

        if (bCheckDirection)
        {
            OnCheckDirection();
        }

        OnAttackCheck();
    }

    protected override void OnCheckDirection()
    {
        if (CTankManager.Instance.Self == null)
        {
            return;
        }

        if (m_fCurSearchInterval > 0)
        {
            m_fCurSearchInterval -= Time.deltaTime;
            return;
        }

        // Every m_fSearchInterval seconds, picks a random entry of nLimitDir. An empty array keeps
        // the current direction but still restarts the interval.
        if (nLimitDir.Length > 0)
        {
            int nIndex = Random.Range(0, nLimitDir.Length);
            Direction(nLimitDir[nIndex]);
        }

        m_fCurSearchInterval = m_fSearchInterval;
    }

    protected override void OnFire()
    {
        GameObject objBullet = Instantiate(m_objBullet, m_tranFirePoint.position, Quaternion.identity) as GameObject;

        CBullet bullet = objBullet.GetComponent<CBullet>();
        // The bullet direction comes from where the fire point faces right now, which may lag the
        // chosen direction while the tower is still turning.
        int nDir = Constants.GetIntByDirection(m_tranFirePoint.forward);
        bullet.m_nDirection = nDir;
        bullet.m_emBulletType = CBullet.EM_BulletType.EM_BulletType_Enemy;
        bullet.m_nLevel = 1;
        bullet.m_pTank = null;
        bullet.m_nDamage = m_nDamage;
    }
}
