/*
 * Implements a charge-and-release mortar tank. ContinueFire adds charge time on each call. Once
 * charge reaches fMinStorageTime it spawns a charge missile as a child, plus a radar when homing
 * shells are enabled. OnContinueFireUpdate pushes the missile forward until charge reaches
 * fPowStorageTime and scales the radar with that distance. On release, OverContinueFire fires a
 * normal shot for a short charge. A longer charge fires a mortar shell at the missile's position
 * plus homing shells at the nearest enemies within that distance. Reaching fMaxStorageTime
 * discards the charge and blocks charging until release.
 */
using UnityEngine;

public class CTankMortar : CTankBase
{
    public GameObject objMortarBullet;
    public GameObject objStorageMissile;
    public GameObject objRadar;

    /// <summary>
    /// Charge thresholds in seconds: the missile appears at min, stops advancing at pow, and the
    /// charge is cancelled at max.
    /// </summary>
    public float fMinStorageTime = 0.8f;
    public float fPowStorageTime = 3.0f;
    public float fMaxStorageTime = 5.0f;
    public float fMissileSpeed = 2;

    public float fNavigationRadius = 6.0f;
    /// <summary>
    /// Maximum number of extra homing shells on a charged release; 0 also disables the radar.
    /// </summary>
    public int nNavigationCount = 2;

    protected float fCurStorageTime = 0;
    protected float fMissileMoveDistance = 0;
    protected GameObject objCurStorageMissile;
    private GameObject objCurRadar;

    protected bool bStorageEnable = true;

    public CTankMortar() 
    {

    }

    protected override void OnContinueFireUpdate()
    {
        base.OnContinueFireUpdate();

        if (BattleScene.Instance != null && BattleScene.Instance.IsGameOver)
        {
            ClearStorage();
        }

        // Each call adds fMissileSpeed * deltaTime. With the defaults and one call per frame from
        // 0.8 to 3.0 seconds, the distance grows from 1 to about 5.4, and that value later becomes
        // the homing search radius.
        if (objCurStorageMissile != null && fCurStorageTime < fPowStorageTime)
        {
            fMissileMoveDistance += fMissileSpeed * Time.deltaTime;
            objCurStorageMissile.transform.position = transform.position + fMissileMoveDistance * transform.right + Vector3.up * 0.3f;
        }

        if (nNavigationCount != 0 && objCurRadar != null)
        {
            objCurRadar.transform.position = transform.position + Vector3.up * 0.5f;
            objCurRadar.transform.localScale = Vector3.one * fMissileMoveDistance;
        }
    }
    
    public override void ContinueFire()
    {
        if (!bStorageEnable)
            return;

        fCurStorageTime += Time.deltaTime;

        if (fCurStorageTime >= fMinStorageTime && objCurStorageMissile == null && objStorageMissile != null)
        {
            // The missile starts one unit ahead of the tank, and the homing radius starts from
            // this value.
            fMissileMoveDistance = 1;
            objCurStorageMissile = Instantiate(objStorageMissile, transform.position + fMissileMoveDistance * transform.right + Vector3.up * 0.3f, transform.rotation) as GameObject;
            StorageEffectColor effect = objCurStorageMissile.GetComponent<StorageEffectColor>();
            if (effect != null)
            {
                effect.gradient = fPowStorageTime - fMinStorageTime;
            }
            objCurStorageMissile.transform.parent = transform;

            if (nNavigationCount != 0)
            {
                objCurRadar = Instantiate(objRadar) as GameObject;
            }

        }

        // Holding past the maximum drops the charge; bStorageEnable stays false until
        // OverContinueFire sets it back.
        if (fCurStorageTime >= fMaxStorageTime)
        {
            bStorageEnable = false;
            fCurStorageTime = 0;

            ClearStorage();
        }
        
    }

    /// <summary>
    /// If a forced charge is already running, it is released first. A new one then starts at the
    /// minimum threshold with a random duration of 0 to max minus min seconds.
    /// </summary>
    public override void ForceContinueFire()
    {
        if (m_bForceStorage)
        {
            OverContinueFire();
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
            // A charged shot resets the attack cooldown, so a normal shot is available at once.
            m_fAtkCD = 0f;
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
        if (objMortarBullet == null || objCurStorageMissile == null)
            return;

        CreateBulletMortar(objCurStorageMissile.transform.position, null);
        NavigationTraget(nNavigationCount, fMissileMoveDistance);
    }

    public class Navigation
    {
        public float radius;
        public Transform traget;
    }

    /// <summary>
    /// Keeps up to count enemies inside the radius, sorted nearest first in radius2. The radius
    /// field stores the squared distance, matching the radius * radius test. One homing shell is
    /// created per filled slot.
    /// </summary>
    private void NavigationTraget(int count, float radius)
    {
        if (count < 1)
            return;
        Navigation[] radius2 = new Navigation[count];

        foreach (CTankBase tank in CTankManager.Instance.Enemys.Values)
        {
            if (tank != null)
            {
                float distance = (transform.position - tank.transform.position).sqrMagnitude;
                if (distance < radius * radius)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        if (radius2[i] == null)
                        {
                            radius2[i] = new Navigation();
                            radius2[i].radius = distance;
                            radius2[i].traget = tank.transform;
                            break;
                        }
                        else if (radius2[i].radius > distance)
                        {
                            // Shifts the entries from slot i onward one place right, and the last
                            // one falls off. Example with count 2: [4] plus a new distance of 1
                            // moves 4 into slot 1 and puts 1 in slot 0, giving [1, 4].
                            for (int j = count - 2; j >= i; --j)
                            {
                                if (radius2[j] == null)
                                    continue;
                                if (radius2[j + 1] == null)
                                    radius2[j + 1] = new Navigation();
                                radius2[j + 1].radius = radius2[j].radius;
                                radius2[j + 1].traget = radius2[j].traget;
                            }
                            radius2[i].radius = distance;
                            radius2[i].traget = tank.transform;
                            break;
                        }
                            
                    }
                }
            }
        }

        foreach (Navigation nav in radius2)
        {
            if (nav != null && nav.traget != null)
            {
                CreateBulletMortar(Vector3.zero, nav.traget);
            }
        }
    }

    /// <summary>
    /// Spawns a shell 1.5 units above the tank. With no transform target, the position is snapped
    /// to whole x and z values and marked. With a target, the position is ignored, and the ONE boom
    /// type is used only when homing is limited to a single shell.
    /// </summary>
    private void CreateBulletMortar(Vector3 target, Transform transfTarget)
    {
        GameObject objBullet = Instantiate(objMortarBullet, transform.position + Vector3.up * 1.5f, Quaternion.identity) as GameObject;
        CBulletMortar bullet = objBullet.GetComponent<CBulletMortar>();
        // The bullet type is a direct cast of the tank type, so the two enums' values must line
        // up.
        bullet.m_emBulletType = (CBullet.EM_BulletType)m_emType;
        bullet.m_nLevel = 1;
        bullet.m_pTank = this;
        bullet.m_nDamage = m_nAtk + m_nSkillDamageAdt;
        bullet.m_bRandomPos = false;
        bullet.transfTarget = transfTarget;
        if (transfTarget == null)
        {
            bullet.vTargetPos = target;
            bullet.vTargetPos.x = Mathf.RoundToInt(bullet.vTargetPos.x);
            bullet.vTargetPos.z = Mathf.RoundToInt(bullet.vTargetPos.z);
            bullet.CreateSign(bullet.vTargetPos);
        }
        else if (nNavigationCount < 2)
        {
            bullet.emBoomType = CBulletMortar.EM_BOOMTYPE.ONE;
        }
        m_listBullets.Add(bullet);
    }

    /// <summary>
    /// Removes the charge missile and radar before the base death handling.
    /// </summary>
    public override void Dead(bool real = false)
    {
        ClearStorage();
        base.Dead(real);
    }

    private void ClearStorage()
    {

        if (objCurStorageMissile != null)
        {
            GameObject.Destroy(objCurStorageMissile);
            objCurStorageMissile = null;
        }

        if (objCurRadar != null)
        {
            GameObject.Destroy(objCurRadar);
            objCurRadar = null;
        }
    }
}
