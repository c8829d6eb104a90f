/*
 * Runs one tank in battle: while a battle is started and not over, each frame advances the attack
 * cooldown and power-up, steps the tank along its facing unless a Ground or Border hit is near,
 * runs the charge hooks, and lets enemies re-aim and maybe shoot on a random timer. Fire turns the
 * tank's stats, power-up and level into one bullet's damage and speed. Dead acts once, then scores
 * and hands an enemy to CTankManager or destroys the player's tank and ends the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle tank: cooldown, power-up, movement along its facing, the forced charge and, for enemies,
/// the AI that thinks every CGameDiffculty.LogicMinTime..LogicMaxTime seconds.
/// </summary>
public class CTankBase : MonoBehaviour
{
    /// <summary>
    /// Fire casts this to CBullet.EM_BulletType by number, so Self 0 and Enemy 1 must keep matching
    /// that enum.
    /// </summary>
    public enum EM_TankType
    {
        EM_TankType_Self,
        EM_TankType_Enemy,
    }

    /// <summary>
    /// Any state but Default stops both Update's movement and Fire's bullet.
    /// </summary>
    public enum EM_State
    {
        EM_State_Default,
        EM_State_Dush,
    }

    public delegate void DeadCallback(CTankBase tank);

    #region Variable
    public GameObject m_objBullet;
    public GameObject m_objEnemyBullet;
    public GameObject m_objShootEff;
    public UISlider m_pStorageBar;
    public Color m_colEnemy = new Color(1f, 0.35f, 0.35f, 1f);

    public EM_TankType m_emType;
    public CTBLInfo.ST_Tank m_pTankInfo;
    public float m_fHP;
    public float m_fMaxHP;
    /// <summary>
    /// Seconds between shots: Fire needs m_fAtkCD of at least m_fAtkSpeed / m_fBulletAdt, so 0.6
    /// with m_fBulletAdt 2 gives 0.3 s.
    /// </summary>
    public float m_fAtkSpeed;
    public float m_fMoveSpeed;
    public int m_nAtk;
    public int m_nDropPropID;
    public int m_nScore;
    public int nLev;
    public DeadCallback m_dlgDead;
    public List<CTBLInfo.ST_Skill> m_listSkills = new List<CTBLInfo.ST_Skill>();

    protected float m_fAtkCD;
    protected float m_fBulletAdt = 1;
    protected EM_State m_emState;
    protected int m_nDirection;
    /// <summary>
    /// While above zero, Fire doubles the damage and adds 30% of the table's bullet speed.
    /// </summary>
    public float m_fPowerUpTime;
    public int m_nSkillDamageAdt;
    protected List<CBullet> m_listBullets = new List<CBullet>();
    /// <summary>
    /// While set, Update calls ContinueFire every frame for m_fForceStorageTime seconds, then calls
    /// OverContinueFire once and clears the flag.
    /// </summary>
    protected bool m_bForceStorage;
    protected float m_fForceStorageTime;

    private Guid m_guid = Guid.NewGuid();
    private bool m_bMove;
    private bool m_bDead;
    private float m_fThinkTime;
    #endregion

    public Guid Guid
    {
        get { return m_guid; }
    }

    #region Unity3D Default Function
    void Update()
    {
        // Returning before the timers keeps cooldown and power-up frozen before the start and
        // after game over.
        if (!BattleScene.Instance.IsStarted() || BattleScene.Instance.IsGameOver)
            return;

        float dt = Time.deltaTime;
        m_fAtkCD += dt;
        if (m_fPowerUpTime > 0)
            m_fPowerUpTime -= dt;

        if (m_bMove && m_emState != EM_State.EM_State_Dush)
        {
            // Blocks on the Ground and Border layers stop the tank; bushes are not on them.
            Vector3 vDir = Constants.GetDirectionByInt(m_nDirection);
            float fStep = m_fMoveSpeed * dt;
            LayerMask mask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Border"));
            // The ray spans this frame's step plus half a unit, so speed 2 at dt 0.02 casts 0.54,
            // and any hit cancels the whole step rather than shortening it.
            if (Physics.RaycastAll(transform.position + Vector3.up * 0.4f, vDir, 0.5f + fStep, mask).Length == 0)
                transform.position += vDir * fStep;
        }

        OnContinueFireUpdate();

        if (m_bForceStorage)
        {
            ContinueFire();
            m_fForceStorageTime -= dt;
            if (m_fForceStorageTime <= 0)
            {
                OverContinueFire();
                m_bForceStorage = false;
            }
        }

        if (m_emType == EM_TankType.EM_TankType_Enemy)
        {
            m_fThinkTime -= dt;
            if (m_fThinkTime <= 0)
            {
                m_fThinkTime = UnityEngine.Random.Range(CGameDiffculty.LogicMinTime, CGameDiffculty.LogicMaxTime);
                Think();
            }
        }
    }
    #endregion

    #region AI
    private void Think()
    {
        CTankBase self = CTankManager.Instance.Self;
        // Rotate percent of the time the tank faces the player along the larger axis offset;
        // otherwise int Range(0, 4) picks 0..3 and never the -1 stop.
        if (self != null && UnityEngine.Random.Range(0, 100) < CGameDiffculty.Rotate)
            Direction(Constants.GetIntByDirection(self.transform.position - transform.position));
        else
            Direction(UnityEngine.Random.Range(0, 4));

        // The percent checks are nested: with Fire 50 and Storage 20, each think charges 10% of
        // the time and fires plainly 40%.
        if (UnityEngine.Random.Range(0, 100) < CGameDiffculty.Fire)
        {
            if (UnityEngine.Random.Range(0, 100) < CGameDiffculty.Storage)
                ForceContinueFire();
            else
                Fire();
        }
    }
    #endregion

    #region Public Function
    /// <summary>-1 stops the tank and keeps its facing; 0..3 turns it (yaw dir*90, front transform.right) and drives on.</summary>
    public void Direction(int dir)
    {
        m_bMove = dir != -1;
        if (!m_bMove)
            return;
        m_nDirection = dir;
        // For example, dir 1 gives yaw 90, which turns transform.right to -z, the same
        // Vector3.back the move step uses.
        transform.localRotation = Quaternion.Euler(0, dir * 90, 0);
    }

    public void ToggleTexture()
    {
        gameObject.renderer.material.color = m_colEnemy;
    }

    public void InitPosTip()
    {
        GameObject objTip = Instantiate(Resources.Load("Effects/PosTip"), transform.position + Vector3.up, Quaternion.identity) as GameObject;
        objTip.transform.parent = transform;
    }

    public void AddEquipData(CPlayerInfo.ST_EquipGainData data)
    {
        // The cast truncates, so an fAtk of 2.9 adds 2. HP and max HP rise together, and skills
        // are appended even if already present.
        m_nAtk += (int)data.fAtk;
        m_fHP += data.fHP;
        m_fMaxHP += data.fHP;
        m_fAtkSpeed += data.fAtkSpeed;
        m_fMoveSpeed += data.fMoveSpeed;
        m_listSkills.AddRange(data.listSkills);
    }

    /// <summary>A block this tank's drill breaks: attackable, not above its bullet level, not guarding its own side.</summary>
    public bool CanBreak(CTerrainBase terrain)
    {
        // A null terrain is never breakable, and self-protecting blocks stop only the player's
        // tank.
        return terrain != null && terrain.CanAttack && terrain.Lev <= m_pTankInfo.nLevel
            && !(terrain.bSelfProtect && m_emType == EM_TankType.EM_TankType_Self);
    }

    public virtual void Fire()
    {
        if (!(BattleScene.Instance.IsStarted()))
            return;
        // The cooldown resets before the state check, so an attempt in a non-default state spends
        // it without a bullet.
        if (m_fAtkCD < m_fAtkSpeed / m_fBulletAdt)
            return;
        m_fAtkCD = 0;

        if (m_emState != EM_State.EM_State_Default)
            return;

        Vector3 vNormalDir = Constants.GetDirectionByInt(m_nDirection);
        GameObject objBullet = Instantiate(m_emType == EM_TankType.EM_TankType_Self ? m_objBullet : m_objEnemyBullet,
            transform.position + vNormalDir * 0.1f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;

        if (m_objShootEff != null)
        {
            GameObject objShootEffect = Instantiate(m_objShootEff, transform.position + vNormalDir * 0.5f + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
            objShootEffect.transform.parent = transform;
        }

        CBullet bullet = objBullet.GetComponent<CBullet>();
        bullet.m_nDirection = m_nDirection;
        bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
        bullet.m_nLevel = m_pTankInfo.nLevel;
        bullet.m_pTank = this;
        // For example, m_nAtk 10 under power-up with skill bonus 3 gives 10 + 10 + 3 = 23.
        bullet.m_nDamage = m_nAtk + (m_fPowerUpTime > 0f ? m_nAtk : 0) + m_nSkillDamageAdt;
        // Speed uses the table's fAtkSpeed, not m_fAtkSpeed: 4 with power-up, fAtkSpeedAdt 0.5 and
        // nLev 3 gives 4 + 1.2 + 1 + 5 = 11.2.
        bullet.m_fSpeed = m_pTankInfo.fAtkSpeed + (m_fPowerUpTime > 0f ? m_pTankInfo.fAtkSpeed * 0.3f : 0f) + m_pTankInfo.fAtkSpeedAdt * (nLev - 1) + 5f;
        m_listBullets.Add(bullet);
    }

    public virtual void ContinueFire()
    {
    }

    public virtual void OverContinueFire()
    {
        // The base ends a charge with one ordinary shot, which is still subject to the cooldown.
        Fire();
    }

    public virtual void ForceContinueFire()
    {
    }

    /// <summary>Without real the tank only dies when its HP is gone.</summary>
    public virtual void Dead(bool real = false)
    {
        if (m_bDead || (!real && m_fHP > 0))
            return;
        m_bDead = true;

        // The explosion is parented to the battle's object parent, not the tank, so it outlives
        // the tank's destruction.
        GameObject objBoom = Instantiate(Resources.Load("Effects/Explosions/BioExplosion"), transform.position, Quaternion.identity) as GameObject;
        objBoom.transform.parent = BattleScene.Instance.ObjParent.transform;

        if (m_dlgDead != null)
            m_dlgDead(this);

        if (m_emType == EM_TankType.EM_TankType_Enemy)
        {
            BattleScene.Instance.Score += m_nScore;
            CTankManager.Instance.DestoryEnemy(this);
        }
        else
        {
            Destroy(gameObject);
            BattleScene.Instance.GameOver(false, BattleScene.EMGameOverType.SELFDEAD);
        }
    }
    #endregion

    #region Storage
    protected virtual void OnContinueFireUpdate()
    {
    }

    protected void ShowStorageBar(bool bShow)
    {
        NGUITools.SetActive(m_pStorageBar.gameObject, bShow);
    }

    protected void SetStorageBarValue(float value)
    {
        m_pStorageBar.value = value;
    }

    /// <summary>False when the hit blocks the dash.</summary>
    protected bool TerrainCheck(RaycastHit hit)
    {
        // A hit object without CTerrainBase gives null, so CanBreak returns false and the object
        // blocks.
        return CanBreak(hit.transform.GetComponent<CTerrainBase>());
    }
    #endregion
}
