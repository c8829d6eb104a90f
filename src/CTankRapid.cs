/*
 * Implements a charge burst for the rapid-fire tank. Holding works as in the other charge tanks:
 * ContinueFire builds charge, shows the effect and bar, and cancels at fMaxStorageTime. A release
 * past fMinStorageTime starts a timed burst instead of queuing a bullet count.
 * OnContinueFireUpdate fires one weak, slightly scattered bullet per interval until the burst time
 * runs out.
 */
using UnityEngine;

public class CTankRapid : CTankBase
{
    public GameObject objRapidlBullet;
    public GameObject objStorageEffect;
    public Transform tranStoragePoint;

    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 2.0f;
    public float fMaxStorageTime = 5.0f;
    public float fMaxStorageAtkTime = 3.0f;

    

    protected float fCurStorageTime = 0;
    protected GameObject objCurStorageEffect;
    protected float fStorageAtkTime = 0;
    protected float fStorageAtkCD = 0;

    protected bool bStorageEnable = true;

    public CTankRapid()
    {

    }

    protected override void OnContinueFireUpdate()
    {
        // Firing continues while burst time remains, and the last interval can fire with the timer
        // just below zero.
        if (fStorageAtkTime > 0)
        {
            fStorageAtkTime -= Time.deltaTime;

            fStorageAtkCD += Time.deltaTime;
            if (fStorageAtkCD >= m_fAtkSpeed / 4f / m_fBulletAdt)
            {
                if (objRapidlBullet == null)
                    return;
                Vector3 vDir = Constants.GetDirectionByInt(m_nDirection);
                Vector3 vRight = Vector3.Cross(Vector3.up, vDir);
                float revise = Random.Range(0, 0.3f);
                // Sideways offset is between -0.15 and +0.15 along the tank's right axis, which
                // scatters the stream.
                GameObject objBullet = Instantiate(objRapidlBullet, transform.position + vDir * 0.5f + (revise - 0.15f) * vRight + Vector3.up * 0.5f, Quaternion.LookRotation(vDir)) as GameObject;
                CBullet bullet = objBullet.GetComponent<CBullet>();
                bullet.m_nDirection = m_nDirection;
                bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
                bullet.m_nLevel = m_pTankInfo.nLevel;
                bullet.m_pTank = this;
                // Each burst bullet carries 30% of attack, truncated: attack 25 gives 7, 14 with a
                // power-up, then the skill bonus is added.
                int nDamage = (int)((float)m_nAtk * 0.3f);
                bullet.m_nDamage = nDamage + (m_fPowerUpTime > 0 ? nDamage : 0);
                bullet.m_nDamage += m_nSkillDamageAdt;
                bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0 ? (m_pTankInfo.fAtkSpeed * 0.3f) : 0) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5.5f;
                // Each bullet is set to hit terrain and to hit one target.
                bullet.bHitToTerrain = true;
                bullet.m_HitCount = 1;
                m_listBullets.Add(bullet);

                
                fStorageAtkCD = 0;
            }
        }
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
            // Same fill as the other charge tanks: 0 at min, 1 at pow, and above 1 beyond that.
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
        // Releasing at or below pow gives a one-second burst; a longer hold gives
        // fMaxStorageAtkTime seconds.
        if (fCurStorageTime <= fPowStorageTime)
            fStorageAtkTime = 1;
        else
            fStorageAtkTime = fMaxStorageAtkTime;
        // Starting the counter at a third of the cooldown lets the first burst bullet fire almost
        // at once.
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
