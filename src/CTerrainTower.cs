/*
 * Drives a stationary enemy tower. On start it scales damage and HP by stage level and registers
 * with CTerrainManager. Each frame it turns toward one of four facings, re-aims at the player's
 * tank along the dominant axis at intervals, and fires a bullet on a fixed interval. Player
 * bullets cost HP through OnHit, with a short shield window between hits; at zero HP the tower
 * spawns an explosion, may kill the player's tank, and unregisters in Destory. Subclasses override
 * OnInitTower, OnCheckDirection, OnAttackCheck and OnFire, and Stop pauses aiming and firing by
 * setting a wait time.
 */
using UnityEngine;

public class CTerrainTower : CTerrainBase
{
    public GameObject m_objBullet;
    public Transform m_tranFirePoint;
    public Animator m_aniCtrl;

    public int m_nDamage = 100;
    public int m_nDamageLvUp = 50;
    public int m_nHpLvUp = 50;

    /// <summary>
    /// Lets the owner observe destruction: Destory invokes it with this tower's GameObject before
    /// unregistering.
    /// </summary>
    public delegate void DestroyDlg(GameObject go);
    public DestroyDlg dlgDestroy = null;

    public float m_fAtkInterval;
    public float m_fSearchInterval;
    /// <summary>
    /// Countdowns that start at the configured intervals in OnInitTower and drop by deltaTime each
    /// frame; at or below zero the action is due.
    /// </summary>
    protected float m_fCurAtkInterval = 0.0f;
    protected float m_fCurSearchInterval = 0.0f;
    /// <summary>
    /// Facing index: Update rotates the tower to m_nDirection * 90 degrees around Y, so 2 faces 180
    /// degrees.
    /// </summary>
    public int m_nDirection;
    protected int m_nOldDirection;
    protected Vector3 m_vDirection;
    public bool bCheckDirection = true;
    protected bool bDead = false;

    /// <summary>
    /// Seconds of immunity left after a hit; OnOtherCollsion ignores bullets while this is above
    /// zero.
    /// </summary>
    [HideInInspector]
    public float m_fShieldTime = 0.0f;
    public bool bCreateFireEffect = true;
    /// <summary>
    /// Set by Stop. While positive, Update skips the shield countdown, aiming and firing, but the
    /// facing rotation still runs.
    /// </summary>
    protected float m_fWaitTime = 0.0f;
    protected float m_fRonateSpeed = 40.0f;

	// Use this for initialization
    void Start()
    {
        OnInitTower();
    }

    public virtual void OnInitTower()
    {
        OnAnime("idle");

        Direction(m_nDirection);
        // The first shot and the first re-aim come a full interval after start, not at once.
        m_fCurAtkInterval = m_fAtkInterval;
        m_fCurSearchInterval = m_fSearchInterval;

        // Serial HP replaces the inspector value before the level bonus is added on top.
        if (bHPSerials)
        {
            m_nHP = nMaxHpSerials;
        }
        
        m_bCanAttack = true;

        if (BattleScene.Instance.m_objCurStage != null)
        {
            // Level 1 adds nothing. With the defaults and nLev 3, damage is 100 + 50 * 2 = 200 and
            // HP grows by 100.
            m_nDamage += m_nDamageLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
            m_nHP += m_nHpLvUp * (BattleScene.Instance.m_objCurStage.nLev - 1);
        }
        

        CTerrainManager.Instance.AddTerrainTower(this);
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (bCheckDirection)
        {
            // Runs before the battle-state check, so towers settle into their facing even before
            // start or after game over. Slerp clamps 40 * deltaTime to 1, so at low frame rates
            // the turn completes in one frame.
            transform.transform.rotation = Quaternion.Slerp(gameObject.transform.rotation, Quaternion.Euler(0, m_nDirection * 90, 0), m_fRonateSpeed * Time.deltaTime);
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

        // OnCheckDirection changes m_nDirection, which the Slerp above then follows.
        if (bCheckDirection)
        {            
            OnCheckDirection();
        }

        OnAttackCheck();
	}


    void OnCollisionEnter(Collision collisionInfo)
    {
        OnOtherCollsion(collisionInfo);
    }

    protected override void OnOtherCollsion(Collision collisionInfo)
    {
        CBullet bullet;
        // Only CBullet hits matter. Enemy-type bullets, the kind towers fire, are ignored, so
        // towers don't damage one another.
        bool bBullet = (bullet = collisionInfo.gameObject.GetComponent<CBullet>()) != null;
        bool bTank = collisionInfo.gameObject.GetComponent<CTankBase>() != null;

        Debug.Log(collisionInfo.gameObject.name);
        if (!bBullet || bullet.m_emBulletType == CBullet.EM_BulletType.EM_BulletType_Enemy)
        {
            return;
        }

        // Damage needs a bullet level of at least the tower's m_nLevel and no active shield.
        if (bBullet && m_bCanAttack && bullet.m_nLevel >= m_nLevel && m_fShieldTime <= 0.0f)
        {
            OnHit(bullet.m_nDamage);
        }        
    }

    public virtual void OnHit(int damage)
    {
        // Opens a 0.05 s window in which further bullets are ignored, so hits in the next few
        // frames don't stack.
        m_fShieldTime = 0.05f;
        m_nHP -= damage;
        OnAnime("hit");

        Debug.Log(m_nHP + " " + m_nDamage);

        // bDead keeps the explosion and Destory from running twice if more damage arrives after HP
        // has dropped to zero or below.
        if (m_nHP <= 0 && !bDead)
        {
            GameObject objBoom = Instantiate(Resources.Load("Effects/Explosions/BioExplosion"), transform.position, Quaternion.identity) as GameObject;
            objBoom.transform.parent = BattleScene.Instance.ObjParent.transform;


            // A tower flagged m_bGameoverOnDestory ends the game by killing the player's tank,
            // unless the game is already over.
            if (m_bGameoverOnDestory && !BattleScene.Instance.IsGameOver)
            {
                CTankManager.Instance.Self.Dead(true);
            }

            bDead = true;
            Destory();
        }
    }

    protected void OnAnime(string trigger)
    {
        if(m_aniCtrl != null)
        {
            m_aniCtrl.SetTrigger(trigger);
        }
    }

    protected virtual void OnCheckDirection()
    {
        if (CTankManager.Instance.Self == null)
        {
            return;
        }

        // Re-aims at most once per m_fSearchInterval.
        if (m_fCurSearchInterval > 0)
        {
            m_fCurSearchInterval -= Time.deltaTime;
            return;
        }

        Vector3 vMe = transform.position;
        Vector3 vTarget = CTankManager.Instance.Self.transform.position;
        Vector3 vDir = vTarget - vMe;
        // Picks the axis with the larger offset, and ties go to the z branch. For an offset of (3,
        // 0, -5), |z| wins and z < 0, so the direction is 1; +x gives 0, -x gives 2 and +z gives
        // 3.
        if (Mathf.Abs(vDir.x) > Mathf.Abs(vDir.z))
        {
            if (vDir.x > 0)
            {
                Direction(0);
            }
            else
            {
                Direction(2);
            }
        }
        else
        {
            if (vDir.z > 0)
            {
                Direction(3);
            }
            else
            {
                Direction(1);
            }
        }

        m_fCurSearchInterval = m_fSearchInterval;
    }

    protected virtual void OnAttackCheck()
    {
        // Fires once the countdown expires and then restarts it, so shots are spaced by
        // m_fAtkInterval plus up to one frame.
        if (m_fCurAtkInterval > 0)
        {
            m_fCurAtkInterval -= Time.deltaTime;
            return;
        }

        OnFire();
        m_fCurAtkInterval = m_fAtkInterval;
    }

    protected virtual void OnFire()
    {
        GameObject objBullet = Instantiate(m_objBullet, m_tranFirePoint.position, Quaternion.identity) as GameObject;
        CBullet bullet = objBullet.GetComponent<CBullet>();
        // The bullet takes the tower's current facing index. It is marked enemy-type at level 1,
        // so other towers' OnOtherCollsion ignores it.
        bullet.m_nDirection = m_nDirection;
        bullet.m_emBulletType = CBullet.EM_BulletType.EM_BulletType_Enemy;
        bullet.m_nLevel = 1;
        bullet.m_pTank = null;
        bullet.m_nDamage = m_nDamage;
    }

    public void Direction(int direction)
    {
        // -1 keeps m_nDirection but zeroes the direction vector. Any other value is clamped to
        // -1..4 after the previous index is saved in m_nOldDirection.
        if (direction != -1)
        {
            m_nOldDirection = m_nDirection;
            m_nDirection = direction;
            m_nDirection = Mathf.Max(m_nDirection, -1);
            m_nDirection = Mathf.Min(m_nDirection, 4);
            m_vDirection = Constants.GetDirectionByInt(m_nDirection);
        }
        else
        {
            m_vDirection *= 0.0f;
        }
    }

    /// <summary>
    /// Pauses aiming and firing for fSecond seconds; a new call replaces any remaining wait rather
    /// than adding to it.
    /// </summary>
    public virtual void Stop(float fSecond)
    {
        m_fWaitTime = fSecond;
    }

    public override void Destory()
    {
        // The callback runs first, while the tower is still registered and before base cleanup.
        if (dlgDestroy != null)
        {
            dlgDestroy(this.gameObject);
        }
        
        CTerrainManager.Instance.RemoveTerrainTower(this);
        base.Destory();
    }


}
