/*
 * A tower that shoots at a marked ground position instead of along a facing. Its own Update runs a
 * four-state cycle. It idles for m_fAtkInterval, then turns toward the player's tank for
 * m_fSearchInterval. It then locks the tank's x/z position, places a sign effect there and waits
 * m_fReadyAtkInterval. Finally it removes the sign and fires a beam plus a stationary bullet at
 * the locked spot. OnInitTower resets the three countdowns and the state, and Destory removes any
 * sign still shown.
 */
using UnityEngine;

public class CTerrainTowerArrow : CTerrainTower {

    public GameObject m_objEffectSign;
    public GameObject m_objBeamEffect;

    protected Vector3 m_tranTargetPos;
    /// <summary>
    /// Sign made by CreateSign for the current target; this tower destroys it when firing or in
    /// Destory.
    /// </summary>
    protected GameObject m_objCurSign = null;
    protected float m_fCurIdleInterval = 0, m_fCurReadyAtkInterval = 0;
    public float m_fReadyAtkInterval = 2.0f;
    protected enum EM_STATE
    {
        EM_STATE_IDLE,
        EM_STATE_RONATE,
        EM_STATE_READYFIRE,
        EM_STATE_FIRE
    }
    protected EM_STATE emState;

    void Update()
    {
        // Every state reads the player's tank, so nothing advances while it is absent.
        if (CTankManager.Instance.Self == null)
        {
            return;
        }

        if (!BattleScene.Instance.IsStarted() || BattleScene.Instance.IsGameOver)
        {
            return;
        }

        if (m_fShieldTime > 0.0f)
        {
            m_fShieldTime -= Time.deltaTime;
        }


        // One cycle lasts m_fAtkInterval + m_fSearchInterval + m_fReadyAtkInterval plus a few
        // frames. With 1, 2 and the default 2.0, that is about 5 seconds between shots.
        switch(emState)
        {
            case EM_STATE.EM_STATE_IDLE:
                m_fCurIdleInterval -= Time.deltaTime;
                if(m_fCurIdleInterval <= 0.0f)
                {
                    emState = EM_STATE.EM_STATE_RONATE;
                    m_fCurIdleInterval = 0.0f;
                }
                break;
            case EM_STATE.EM_STATE_RONATE:
                RonateTower();
                m_fCurSearchInterval -= Time.deltaTime;
                if (m_fCurSearchInterval <= 0.0f)
                {
                    // The target is frozen here at y = 0. The tank can still move during the ready
                    // phase, but the shot lands on this spot.
                    m_tranTargetPos = new Vector3(CTankManager.Instance.Self.transform.position.x, 0, CTankManager.Instance.Self.transform.position.z);
                    if (m_objEffectSign != null)
                    {
                        CreateSign(m_tranTargetPos);
                    }
                    emState = EM_STATE.EM_STATE_READYFIRE;
                    m_fCurSearchInterval = 0.0f;
                }
                break;
            case EM_STATE.EM_STATE_READYFIRE:
                m_fCurReadyAtkInterval -= Time.deltaTime;
                if(m_fCurReadyAtkInterval <= 0.0f)
                {
                    emState = EM_STATE.EM_STATE_FIRE;
                    // The sign is removed on the frame the state switches to FIRE, so it is gone
                    // before the shot.
                    m_fCurReadyAtkInterval = 0.0f;
                    if (m_objCurSign != null)
                    {
                        Destroy(m_objCurSign);
                        m_objCurSign = null;
                    }
                }

                break;
            case EM_STATE.EM_STATE_FIRE:
                OnFire();
                // All three countdowns are reset here for the next cycle.
                m_fCurIdleInterval = m_fAtkInterval;
                m_fCurSearchInterval = m_fSearchInterval;
                m_fCurReadyAtkInterval = m_fReadyAtkInterval;
                emState = EM_STATE.EM_STATE_IDLE;
                break;
        }        
    }

    public override void Destory()
    {
        if (m_objCurSign != null)
        {
            Destroy(m_objCurSign);
        }
        base.Destory();
    }

    public override void OnInitTower()
    {
        OnAnime("idle");

        // Turns at half the base speed while tracking the tank.
        m_fRonateSpeed = 20.0f;

        if (bHPSerials)
        {
            m_nHP = nMaxHpSerials;
        }
        // There is no initial Direction call and no separate attack countdown; m_fCurIdleInterval
        // plays that role.
        m_fCurIdleInterval = m_fAtkInterval;
        m_fCurSearchInterval = m_fSearchInterval;
        m_fCurReadyAtkInterval = m_fReadyAtkInterval;
        emState = EM_STATE.EM_STATE_IDLE;

        if (BattleScene.Instance.m_objCurStage != null)
        {
            m_nDamage += m_nDamageLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
            m_nHP += m_nHpLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
        }

        m_bCanAttack = true;
        CTerrainManager.Instance.AddTerrainTower(this);
    }

    protected override void OnFire()
    {
        if (m_objBeamEffect != null)
        {
            // The beam effect spans from the fire point to the locked target through SetFromToPos.
            GameObject objBeam = Instantiate(m_objBeamEffect, m_tranFirePoint.position, m_tranFirePoint.rotation) as GameObject;

            CS_LaserController beamController = objBeam.GetComponent<CS_LaserController>();
            beamController.SetFromToPos(m_tranFirePoint.position, m_tranTargetPos);
        }


        if (m_objBullet != null)
        {
            // The bullet is created directly at the locked target with m_fSpeed 0, not at the fire
            // point.
            GameObject objBullet = Instantiate(m_objBullet, m_tranTargetPos, Quaternion.identity) as GameObject;
            CBullet bullet = objBullet.GetComponent<CBullet>();
            bullet.m_nDirection = m_nDirection;
            bullet.m_emBulletType = CBullet.EM_BulletType.EM_BulletType_Enemy;
            bullet.m_nLevel = 1;
            bullet.m_pTank = null;
            bullet.m_nDamage = m_nDamage;
            bullet.m_fSpeed = 0;
        }
    }

    protected void RonateTower()
    {
        Vector3 dir = CTankManager.Instance.Self.transform.position - transform.position;
        // y is dropped so the tower only yaws and never tilts toward the tank.
        Vector3 realtive = new Vector3(dir.x, 0, dir.z);
        transform.transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(realtive), m_fRonateSpeed * Time.deltaTime);
    }

    protected virtual void CreateSign(Vector3 vPos)
    {
        // The sign is placed flat at y = 0 whatever the input height.
        m_objCurSign = Instantiate(m_objEffectSign, new Vector3(vPos.x, 0, vPos.z), Quaternion.identity) as GameObject;
    }
}
