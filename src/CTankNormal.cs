/*
 * Implements a charge shot for the standard tank. ContinueFire accumulates hold time, shows a
 * charge effect and bar past fMinStorageTime, and cancels the charge at fMaxStorageTime. On
 * release, OverContinueFire fires a normal shot for a short hold, or queues one or
 * nMaxStorageBullet strong bullets. OnContinueFireUpdate then spends that queue one bullet per
 * interval.
 */
using UnityEngine;

public class CTankNormal : CTankBase
{
    public GameObject objNormalBullet;
    public GameObject objStorageEffect;
    public Transform tranStoragePoint;

    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 2.0f;
    public float fMaxStorageTime = 5.0f;
    public int nMaxStorageBullet = 1;

    

    protected float fCurStorageTime = 0;
    protected GameObject objCurStorageEffect;
    protected int nStorageCount = 0;
    protected float fStorageAtkCD = 0;

    protected bool bStorageEnable = true;

    public CTankNormal()
    {

    }

    protected override void OnContinueFireUpdate()
    {
        if (nStorageCount > 0)
        {
            fStorageAtkCD += Time.deltaTime;
            // Interval is m_fAtkSpeed / 4 / m_fBulletAdt; with 1 and 1 that is 0.25 s. If no
            // bullet prefab is set, the queue is kept and nothing fires.
            if (fStorageAtkCD >= m_fAtkSpeed / 4f / m_fBulletAdt)
            {
                if (objNormalBullet == null)
                    return;
                Vector3 vDir = Constants.GetDirectionByInt(m_nDirection);
                GameObject objBullet = Instantiate(objNormalBullet, transform.position + vDir * 0.5f + Vector3.up * 0.5f, Quaternion.LookRotation(vDir)) as GameObject;
                CBullet bullet = objBullet.GetComponent<CBullet>();
                bullet.m_nDirection = m_nDirection;
                bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
                bullet.m_nLevel = m_pTankInfo.nLevel;
                bullet.m_pTank = this;
                int nDamage = m_nAtk;
                bullet.m_nDamage = nDamage + (m_fPowerUpTime > 0 ? nDamage : 0);
                bullet.m_nDamage += m_nSkillDamageAdt;
                // Charged bullets deal 1.5 times normal damage, truncated. Example: attack 20,
                // doubled by an active power-up to 40, plus skill bonus 5, gives 45, which becomes
                // 67.
                bullet.m_nDamage = (int)(bullet.m_nDamage * 1.5f);
                bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0 ? (m_pTankInfo.fAtkSpeed * 0.3f) : 0) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5;

                if (m_objShootEff != null)
                {
                    GameObject objShootEff = Instantiate(m_objShootEff, transform.position + vDir * 0.5f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
                    objShootEff.transform.parent = this.transform;
                }

                m_listBullets.Add(bullet);
                nStorageCount--;
                fStorageAtkCD = 0;
            }
        }
    }

    public override void ForceContinueFire()
    {
        if (m_bForceStorage)
        {
            OverContinueFire();
            m_fAtkCD = 0;
        }
        fCurStorageTime = fMinStorageTime;
        m_bForceStorage = true;
        m_fForceStorageTime = Random.RandomRange(0, fMaxStorageTime - fMinStorageTime);
    }

    public override void ContinueFire()
    {
        if (!bStorageEnable)
            return;

        fCurStorageTime += Time.deltaTime;

        if (fCurStorageTime >= fMinStorageTime && objCurStorageEffect == null && objStorageEffect != null)
        {
            ShowStorageBar(true);
            objCurStorageEffect = Instantiate(objStorageEffect, tranStoragePoint.position, tranStoragePoint.rotation) as GameObject;
            StorageEffectColor effect = objCurStorageEffect.GetComponent<StorageEffectColor>();
            if (effect != null)
            {
                effect.gradient = fPowStorageTime - fMinStorageTime;
            }
            objCurStorageEffect.transform.parent = tranStoragePoint;
        }

        if (fCurStorageTime >= fMinStorageTime)
        {
            // Fill runs 0 to 1 between min and pow: with the defaults, a hold of 1.4 s gives 0.6 /
            // 1.2 = 0.5. It keeps rising past 1 until max.
            SetStorageBarValue((fCurStorageTime - fMinStorageTime) / (fPowStorageTime - fMinStorageTime));
        }

        if (fCurStorageTime >= fMaxStorageTime)
        {
            bStorageEnable = false;
            fCurStorageTime = 0;
            ClearStorage();
            ShowStorageBar(false);
        }
    }

    /// <summary>  
    /// 按钮抬起，这表明不再按下  
    /// </summary>  
    public override void OverContinueFire()
    {
        if (fCurStorageTime > fMinStorageTime)
        {
            FireStorageBullet();
        }
        else
        {
            Fire();
        }

        fCurStorageTime = 0;
        ClearStorage();
        bStorageEnable = true;
    }

    protected virtual void FireStorageBullet()
    {
        // Releasing at or below pow queues a single bullet; a longer hold queues
        // nMaxStorageBullet.
        if (fCurStorageTime <= fPowStorageTime)
            nStorageCount = 1;
        else
            nStorageCount = nMaxStorageBullet;

        // Starting the counter at a third of the cooldown is already above the quarter-cooldown
        // threshold when m_fBulletAdt is 1, so the first queued bullet fires on the next update.
        fStorageAtkCD = m_fAtkSpeed / 3;

        ShowStorageBar(false);

    }

    public override void Dead(bool real = false)
    {
        ClearStorage();
        base.Dead(real);
    }

    private void ClearStorage()
    {

        if (objCurStorageEffect != null)
        {
            GameObject.Destroy(objCurStorageEffect);
            objCurStorageEffect = null;
        }
    }
}
