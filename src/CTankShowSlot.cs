/*
 * Loops a display of one tank type's attacks as a three-state timer machine. StartShow begins in
 * NORMAL_SHOOT, which fires a normal bullet about once a second for 3 s. STORGE then shows the
 * charge effect and special walls for 2 s, and STORGE_SHOOT runs the special attack for 1.5 s.
 * After that the walls hide, the slot returns to zero and the cycle repeats. m_fStateTime drives
 * the state changes and m_fShootCD the repeated shots; Update, ShootStorage and StorageUpdate all
 * share both.
 */
using System;
using UnityEngine;

public class CTankShowSlot : MonoBehaviour
{
    public enum EM_STATE
    {
        NORMAL_SHOOT,
        STORGE,
        STORGE_SHOOT,
    }

    //种类 
    //1-基础重型通用,
    //2-标枪(远射穿透),
    //3-魔杖(多发小炮),
    //4-回旋镖(碰壁反射,
    //5-投石机(抛物型),
    //6-金钟罩(钻地)
    public enum EM_STORGE
    {
        /// <summary>
        /// Values start at 1, matching the table IDs that CTankShow.SetTank casts directly and its
        /// (type - 1) * 3 prefab index.
        /// </summary>
        NORMAL = 1,
        BEAM,
        RAPID,
        CYCLOTRON,
        MOTAR,
        Drill,
    }

    public Transform m_tranTankRoot;

    public Transform m_tranShootRoot;

    public Transform m_tranHelpPos;

    public GameObject m_objNormalBullet;

    public GameObject m_objSpecialBullet;

    public GameObject m_objStorageEffect;

    public GameObject m_objShootEffect;

    public GameObject[] m_objNormalWall;

    public GameObject[] m_objSpecialWall;

    public EM_STORGE m_emStorge = EM_STORGE.NORMAL;

    /// <summary>
    /// Time left in the current state. Update lowers it after the switch, so a value set on a state
    /// change is already reduced by that frame's delta.
    /// </summary>
    protected float m_fStateTime;

    /// <summary>
    /// Countdown to the next repeated shot, used for normal shots and for RAPID storage shots; it
    /// only counts down while above zero.
    /// </summary>
    protected float m_fShootCD;

    protected EM_STATE m_emState;

    #region Unity Funcs

    void Update()
    {
        float fDelta = Time.deltaTime;

        switch (m_emState)
        {
            case EM_STATE.NORMAL_SHOOT:
                // Shoots when the cooldown crosses zero and restarts it at 1 s, so shots land
                // roughly once a second.
                if (m_fShootCD > 0)
                {
                    m_fShootCD -= fDelta;
                    if (m_fShootCD <= 0)
                    {
                        ShootNormal();
                        m_fShootCD = 1;
                    }
                }

                if (m_fStateTime <= 0)
                {
                    m_emState = EM_STATE.STORGE;
                    m_fStateTime = 2;

                    ShowStorge(true);
                    ShowSpecialTank(true);
                }
                break;
            case EM_STATE.STORGE:
                if (m_fStateTime <= 0)
                {
                    ShowStorge(false);
                    // The charge is hidden before the special shot. RAPID fires nothing here; it
                    // only primes the 0.2 s cooldown that StorageUpdate uses.
                    ShootStorage();

                    m_emState = EM_STATE.STORGE_SHOOT;
                    m_fStateTime = 1.5f;
                }
                break;
            case EM_STATE.STORGE_SHOOT:
                StorageUpdate(fDelta);
                if (m_fStateTime <= 0)
                {
                    m_emState = EM_STATE.NORMAL_SHOOT;
                    m_fStateTime = 3f;
                    m_fShootCD = 1;

                    ShowSpecialTank(false);

                    // Undoes the Drill slide, so the next cycle starts from the origin.
                    moveVal = 0;
                    transform.localPosition = Vector3.zero;
                }
                break;
        }

        m_fStateTime -= fDelta;
    }
    #endregion Unity Funcs

    #region 公共接口

    /// <summary>
    /// Starts the loop in the normal-shoot state with 3 s and a 1 s cooldown, and hides the special
    /// walls.
    /// </summary>
    public void StartShow()
    {
        m_emState = EM_STATE.NORMAL_SHOOT;
        m_fStateTime = 3;
        m_fShootCD = 1;

        ShowSpecialTank(false);
    }
    #endregion 公共接口

    #region 自定义方法

    protected void CreateShootEffect()
    {
        if (m_objShootEffect != null)
        {
            GameObject shootEff = GameObject.Instantiate(m_objShootEffect) as GameObject;
            shootEff.transform.parent = m_tranShootRoot;
            shootEff.transform.position = m_tranShootRoot.position;
            shootEff.gameObject.layer = m_tranShootRoot.gameObject.layer;
            Transform[] tran = shootEff.GetComponentsInChildren<Transform>(true);
            foreach (var item in tran)
            {
                item.gameObject.layer = m_tranShootRoot.gameObject.layer;
            }
        }
    }

    /// <summary>
    /// Normal bullets always fly left, and they take their position and layer from the shoot root.
    /// </summary>
    protected void ShootNormal()
    {
        GameObject objBullet = GameObject.Instantiate(m_objNormalBullet) as GameObject;
        objBullet.transform.parent = m_tranShootRoot;
        objBullet.transform.position = m_tranShootRoot.position;
        objBullet.gameObject.layer = m_tranShootRoot.gameObject.layer;
        CTankShowBullet bullte = objBullet.GetComponent<CTankShowBullet>();
        bullte.m_vDirection = Vector3.left;
        bullte.transform.forward = Vector3.left;
        Transform[] tran = bullte.GetComponentsInChildren<Transform>(true);
        foreach (var item in tran)
        {
            item.gameObject.layer = m_tranShootRoot.gameObject.layer;
        }

        CreateShootEffect();
    }

    protected void ShowStorge(bool show)
    {
        NGUITools.SetActive(m_objStorageEffect, show);
    }

    protected void ShootStorage()
    {
        switch (m_emStorge)
        {
            case EM_STORGE.NORMAL:
            case EM_STORGE.BEAM:
            case EM_STORGE.CYCLOTRON:
            case EM_STORGE.MOTAR:
            case EM_STORGE.Drill:
                CreateStorageBullet();
                break;
            case EM_STORGE.RAPID:
                m_fShootCD = 0.2f;
                break;
        }
    }
    /// <summary>
    /// How far the slot has slid left during a Drill attack, in local units, capped at 720.
    /// </summary>
    float moveVal;
    protected void StorageUpdate(float delta)
    {
        switch (m_emStorge)
        {
            // Fires every 0.2 s through the 1.5 s state, about seven bullets.
            case EM_STORGE.RAPID:
                if (m_fShootCD > 0)
                {
                    m_fShootCD -= delta;
                    if (m_fShootCD <= 0)
                    {
                        CreateStorageBullet();
                        m_fShootCD = 0.2f;
                    }
                }
                break;
            case EM_STORGE.Drill:
                // At 1080 units per second the slide reaches 720 in about 0.67 s, the same value
                // given to the Drill bullet's DestoryThinTimed.
                if (moveVal < 720)
                {
                    moveVal += delta * 1080;
                }
                if (moveVal > 720)
                {
                    moveVal = 720;
                }
                transform.localPosition = Vector3.left * moveVal;
                break;
        }
    }

    /// <summary>
    /// Spawns the special bullet at the shoot root, aimed left, then does per-type setup. BEAM
    /// draws to m_tranHelpPos, MOTAR targets it, RAPID gets a random height and Drill faces left.
    /// BEAM and MOTAR need the matching bullet subclass for their as casts.
    /// </summary>
    protected void CreateStorageBullet()
    {
        GameObject objBullet = GameObject.Instantiate(m_objSpecialBullet) as GameObject;
        objBullet.transform.parent = m_tranShootRoot;
        objBullet.transform.position = m_tranShootRoot.position;
        objBullet.gameObject.layer = m_tranShootRoot.gameObject.layer;
        CTankShowBullet bullte = objBullet.GetComponent<CTankShowBullet>();
        bullte.m_vDirection = Vector3.left;
        Transform[] tran = bullte.GetComponentsInChildren<Transform>(true);
        foreach (var item in tran)
        {
            item.gameObject.layer = m_tranShootRoot.gameObject.layer;
        }

        switch (m_emStorge)
        {
            case EM_STORGE.NORMAL:
            case EM_STORGE.CYCLOTRON:
                CreateShootEffect();
                bullte.transform.forward = Vector3.left;
                break;
            case EM_STORGE.BEAM:
                CTankShowBulletBeam beam = bullte as CTankShowBulletBeam;
                beam.SetFrom(m_tranShootRoot.position, m_tranHelpPos.position);
                break;
            case EM_STORGE.RAPID:
                // The random value minus 60 gives a local y offset between -60 and 40.
                float shootY = UnityEngine.Random.Range(0f, 100f);
                objBullet.transform.localPosition += new Vector3(0, shootY - 60, 0);
                break;
            case EM_STORGE.MOTAR:
                CreateShootEffect();
                CTankShowBulletMortar mortar = bullte as CTankShowBulletMortar;
                mortar.SetTargetPos(m_tranHelpPos.position);
                break;
            case EM_STORGE.Drill:
                objBullet.GetComponent<DestoryThinTimed>().m_fDestoryTime = 0.67f;
                objBullet.transform.LookAt(objBullet.transform.position + Vector3.left);
                break;
        }
    }

    /// <summary>
    /// Shows or hides every entry of m_objSpecialWall.
    /// </summary>
    protected void ShowSpecialTank(bool bShow)
    {
        for (int i = 0; i < m_objSpecialWall.Length; i++)
        {
            NGUITools.SetActive(m_objSpecialWall[i], bShow);
        }
    }
    #endregion 自定义方法

}
