/*
 * Drives a looping preview of one tank. Each frame Update adds to tickTime and runs the current
 * Event phase. When a phase's time runs out, ActiveNextEvent moves on in enum order. The tank
 * slides across local x, turns, fires normal shots, then charges and fires a storage shot, first
 * on one side and then mirrored on the other. SetTank should run before the loop so that
 * emTankType and tankStar pick the right prefabs, and ReStart puts the loop back at its first
 * phase. Bullets and effects spawn under shootPoint and take this object's layer.
 */
using System;
using UnityEngine;

public class CTankShow : MonoBehaviour
{

    /// <summary>
    /// The enum order is the play order: four phases for the left-to-right pass, then the same four
    /// mirrored. MaxEvent only serves as the count used to wrap around.
    /// </summary>
    public enum Event
    {
        MoveRight,
        RotateLeft,
        FireLeft,
        StorageLeft,

        MoveLeft,
        RotateRight,
        FireRight,
        StorageRight,

        MaxEvent,
    }

    public float moveTime = 1f;

    public float rotateTime = 0.4f;

    public float fireTiem = 1f;

    public float fireCD = 0.5f;

    public float storageTime = 3f;

    /// <summary>
    /// End points of the sideways move in local x; the move phases lerp between LeftX and RightX.
    /// </summary>
    private float LeftX = -130f;

    private float RightX = 130f;

    /// <summary>
    /// Local y angles that the rotate phases lerp between; FireLeft and StorageLeft run while the
    /// tank sits at RotateL.
    /// </summary>
    private float RotateL = 180f;

    private float RotateR = 0f;

    /// <summary>
    /// Number of the next normal shot in a fire phase; shot n fires once tickTime passes n *
    /// fireCD. ActiveNextEvent resets it to 1.
    /// </summary>
    private int fireCount = 1;

    [HideInInspector]
    public Transform shootPoint;

    [HideInInspector]
    public GameObject goShootEff;

    public GameObject[] StorageEffect;

    public GameObject[] NormalBullet;

    public GameObject[] StorageBullet;

    /// <summary>
    /// Counts extra RAPID storage bullets in a storage phase; reset to 1 when a storage phase
    /// starts.
    /// </summary>
    private int rapidCount = 1;

    #region 假数据

    /// <summary>
    /// Set when a storage phase starts and cleared when its main storage bullet fires, so that
    /// bullet fires only once per phase.
    /// </summary>
    private bool bAtk;

    /// <summary>
    /// Stays NORMAL until SetTank runs.
    /// </summary>
    private CTankShowSlot.EM_STORGE emTankType = CTankShowSlot.EM_STORGE.NORMAL;

    /// <summary>
    /// Seconds since the current phase began; ActiveNextEvent resets it to 0.
    /// </summary>
    private float tickTime;

    /// <summary>
    /// Quality tier from SetTank. It picks the StorageEffect entry and, within each tank type's
    /// group of three bullet prefabs, which one to use.
    /// </summary>
    private int tankStar;

    /// <summary>
    /// The charge effect now showing, if any; ClearStorageEffect destroys it.
    /// </summary>
    private GameObject currStorageEffect;

    private Event currEvent;

    #endregion 假数据

    #region 内部方法

    /// <summary>
    /// Advances one phase and wraps past StorageRight, e.g. StorageRight (7) + 1 = 8, and 8 % 8 = 0
    /// gives MoveRight. Entering either storage phase re-arms bAtk and rapidCount and spawns the
    /// charge effect.
    /// </summary>
    void ActiveNextEvent()
    {
        fireCount = 1;

        currEvent += 1;
        tickTime = 0;
        currEvent = (Event)((int)currEvent % (int)Event.MaxEvent);

        if (Event.StorageLeft == currEvent
            || Event.StorageRight == currEvent)
        {
            rapidCount = 1;
            bAtk = true;
            CreateStorageEffect();
        }

    }

    #endregion 内部方法

    #region 外部方法

    /// <summary>
    /// Clears the charge, faces right and sets the phase to StorageRight, so the following
    /// ActiveNextEvent wraps to MoveRight with tickTime at 0 and creates no charge effect.
    /// </summary>
    public void ReStart()
    {
        ClearStorageEffect();
        currEvent = Event.StorageRight;
        transform.localEulerAngles = Vector3.up * RotateR;
        ActiveNextEvent();
    }

    public void SetTank(CTBLInfo.ST_Tank tankInfo)
    {
        // The table ID is cast straight to EM_STORGE, so IDs 1 to 6 map to those types, and any ID
        // above 10 is treated as Drill.
        emTankType = (CTankShowSlot.EM_STORGE)tankInfo.nID;
        if (tankInfo.nID > 10)
        {
            emTankType = CTankShowSlot.EM_STORGE.Drill;
        }
        // Quality 3 or below gives tier 0; quality 5 gives tankStar 2.
        tankStar = Mathf.Max(0, tankInfo.nQuality - 3);

        CheckShootPoint();
    }
    #endregion 外部方法

    /// <summary>
    /// Each timed phase lerps by tickTime over its duration. Once tickTime passes that duration,
    /// the phase snaps to the exact end value before advancing, because the last lerp step usually
    /// stops short of it.
    /// </summary>
    void Update()
    {
        tickTime += Time.deltaTime;

        switch (currEvent)
        {
            case Event.MoveRight:
                // Drill tanks cross in 0.3 of moveTime, e.g. 0.3 s with the default of 1 s.
                float moveTr = emTankType == CTankShowSlot.EM_STORGE.Drill ? moveTime * 0.3f : moveTime;
                if (tickTime > moveTr)
                {
                    transform.localPosition = Vector3.right * RightX;
                    ActiveNextEvent();
                }
                else
                {
                    transform.localPosition = Vector3.right * Mathf.Lerp(LeftX, RightX, tickTime / moveTr);
                }
                break;
            case Event.RotateLeft:
                if (tickTime > rotateTime)
                {
                    transform.localEulerAngles = Vector3.up * RotateL;
                    ActiveNextEvent();
                }
                else
                {
                    transform.localEulerAngles = Vector3.up * Mathf.Lerp(RotateR, RotateL, tickTime / rotateTime);
                }
                break;
            case Event.MoveLeft:
                float moveTl = emTankType == CTankShowSlot.EM_STORGE.Drill ? moveTime * 0.3f : moveTime;
                if (tickTime > moveTl)
                {
                    transform.localPosition = Vector3.right * LeftX;
                    ActiveNextEvent();
                }
                else
                {
                    transform.localPosition = Vector3.right * Mathf.Lerp(RightX, LeftX, tickTime / moveTl);
                }
                break;
            case Event.RotateRight:
                if (tickTime > rotateTime)
                {
                    transform.localEulerAngles = Vector3.up * RotateR;
                    ActiveNextEvent();
                }
                else
                {
                    transform.localEulerAngles = Vector3.up * Mathf.Lerp(RotateL, RotateR, tickTime / rotateTime);
                }
                break;
            case Event.FireLeft:
            case Event.FireRight:
                // At most one shot per frame. With fireCD 0.5 and fireTiem 1, shots fire at about
                // 0.5 s and again on the frame that passes 1 s, which also ends the phase: two
                // shots in all.
                if (tickTime > fireCount * fireCD)
                {
                    ShootNormal();
                    fireCount++;
                }
                if (tickTime > fireTiem)
                {
                    ActiveNextEvent();
                }
                break;
            case Event.StorageLeft:
            case Event.StorageRight:
                // Most types fire the main storage shot one second before the phase ends, at about
                // 2 s with storageTime 3. Drill fires on the frame the phase ends, just before
                // ActiveNextEvent.
                float xOff = emTankType == CTankShowSlot.EM_STORGE.Drill ? 0 : -1;
                if (tickTime > (storageTime + xOff) && bAtk == true)
                {
                    bAtk = false;
                    ClearStorageEffect();
                    CreateStorageBullet();
                }
                // RAPID adds a bullet each time tickTime passes storageTime - 1 + 0.2 *
                // rapidCount. With the defaults that is about 2.2, 2.4, 2.6 and 2.8 s, never more
                // than one per frame.
                if (emTankType == CTankShowSlot.EM_STORGE.RAPID
                    && tickTime > (storageTime - 1f + 0.2f * rapidCount))
                {
                    rapidCount++;
                    CreateStorageBullet();
                }
                if (tickTime > storageTime)
                {
                    ActiveNextEvent();
                }
                break;

        }
    }

    #region 创建射击粒子

    private void CheckShootPoint()
    {
    }

    /// <summary>
    /// Spawns the charge effect for the current tier at shootPoint; a null entry means no effect is
    /// shown.
    /// </summary>
    void CreateStorageEffect()
    {
        if (StorageEffect[tankStar] == null)
        {
            return;
        }

        currStorageEffect =
            GameObject.Instantiate(StorageEffect[tankStar]) as GameObject;
        // The gradient gets storageTime - 1, the same wait that comes before a non-Drill storage
        // shot.
        currStorageEffect.GetComponent<StorageEffectColor>().gradient = storageTime - 1f;
        currStorageEffect.transform.parent = shootPoint;
        currStorageEffect.transform.position = shootPoint.position;
        // Shrunk to 0.3 scale with particle start sizes halved, and every child takes this
        // object's layer so the effect renders under the same layer rules as the tank.
        currStorageEffect.transform.localScale = Vector3.one * 0.3f;
        currStorageEffect.gameObject.layer = gameObject.layer;
        ParticleSystem[] pSys = currStorageEffect.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem item in pSys)
        {
            item.startSize *= 0.5f;
        }
        Transform[] tran = currStorageEffect.GetComponentsInChildren<Transform>(true);
        foreach (var item in tran)
        {
            item.gameObject.layer = gameObject.layer;
        }
    }

    /// <summary>
    /// Removes the current charge effect when there is one; ReStart and the firing of the main
    /// storage shot both call it.
    /// </summary>
    void ClearStorageEffect()
    {
        if (currStorageEffect != null)
        {
            Destroy(currStorageEffect);
        }
    }

    /// <summary>
    ///  特效 气体冲击波
    /// </summary>
    void CreateShootEffect()
    {
        // Spawns the muzzle effect only when a prefab is set, at shootPoint, with halved particles
        // and this object's layer on all children.
        if (goShootEff != null)
        {
            CheckShootPoint();
            GameObject shootEff = GameObject.Instantiate(goShootEff) as GameObject;
            shootEff.transform.parent = shootPoint;
            shootEff.transform.position = shootPoint.position;
            shootEff.gameObject.layer = gameObject.layer;
            ParticleSystem[] pSys = shootEff.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem item in pSys)
            {
                item.startSize *= 0.5f;
            }
            Transform[] tran = shootEff.GetComponentsInChildren<Transform>(true);
            foreach (var item in tran)
            {
                item.gameObject.layer = gameObject.layer;
            }
        }
    }

    void ShootNormal()
    {
        CheckShootPoint();

        // Shots go left in FireLeft and right in FireRight.
        Vector3 vLhs = currEvent == Event.FireLeft ? Vector3.left : Vector3.right;
        GameObject goBullet =
            GameObject.Instantiate(NormalBullet[((int)emTankType - 1) * 3 + tankStar]) as GameObject;
        goBullet.transform.parent = shootPoint;
        goBullet.transform.localPosition = Vector3.zero;
        // Mortar shots get a fixed tilt for each side instead of facing the firing direction.
        if (emTankType == CTankShowSlot.EM_STORGE.MOTAR)
        {
            if (currEvent == Event.FireLeft)
            {
                goBullet.transform.localEulerAngles = new Vector3(0, 90, 360 - 84);
            }
            else
            {
                goBullet.transform.localEulerAngles = new Vector3(0, 90, 360 - 94);
            }
        }
        else
        {
            goBullet.transform.forward = vLhs;
        }

        goBullet.GetComponent<DestoryThinTimed>().m_fDestoryTime = moveTime;

        // The prefab must carry CTankShowBullet. The shot moves in world space at speed 4 along
        // the firing direction.
        CTankShowBullet bullte = goBullet.GetComponent<CTankShowBullet>();
        bullte.m_vDirection = vLhs;
        bullte.moveSpace = Space.World;
        bullte.m_fSpeed = 4;
        Transform[] tran = goBullet.GetComponentsInChildren<Transform>(true);
        foreach (var item in tran)
        {
            item.gameObject.layer = gameObject.layer;
        }
        CreateShootEffect();
    }

    /// <summary>
    /// Spawns the tier's storage bullet at shootPoint, aimed toward the current storage side, then
    /// applies per-type setup. For BEAM and MOTAR the bullet component must be the matching
    /// subclass, since the as cast otherwise gives null.
    /// </summary>
    protected void CreateStorageBullet()
    {
        CheckShootPoint();
        GameObject goBullet =
            GameObject.Instantiate(StorageBullet[((int)emTankType - 1) * 3 + tankStar]) as GameObject;
        goBullet.transform.parent = shootPoint;
        goBullet.transform.localPosition = Vector3.zero;
        goBullet.gameObject.layer = gameObject.layer;
        // Drill bullets get the shorter Drill crossing time; all other types get moveTime.
        goBullet.GetComponent<DestoryThinTimed>().m_fDestoryTime = emTankType == CTankShowSlot.EM_STORGE.Drill ? moveTime * 0.3f : moveTime;
        CTankShowBullet bullte = goBullet.GetComponent<CTankShowBullet>();
        bullte.m_vDirection = currEvent == Event.StorageLeft ? Vector3.left : Vector3.right;
        bullte.moveSpace = Space.World;
        bullte.m_fSpeed = 5;
        Transform[] tran = bullte.GetComponentsInChildren<Transform>(true);
        foreach (var item in tran)
        {
            item.gameObject.layer = gameObject.layer;
        }

        switch (emTankType)
        {
            case CTankShowSlot.EM_STORGE.NORMAL:
            case CTankShowSlot.EM_STORGE.CYCLOTRON:
                CreateShootEffect();
                bullte.transform.forward = bullte.m_vDirection;
                break;
            case CTankShowSlot.EM_STORGE.BEAM:
                CTankShowBulletBeam beam = bullte as CTankShowBulletBeam;
                // The beam runs from the shoot point to one unit ahead in the firing direction.
                beam.SetFrom(shootPoint.position, shootPoint.position + bullte.m_vDirection);
                break;
            case CTankShowSlot.EM_STORGE.RAPID:
                CreateShootEffect();
                // The int overload of Random.Range returns -20 to 19, so after dividing by 100 the
                // bullet shifts between -0.2 and 0.19 local units in y.
                float shootY = UnityEngine.Random.Range(-20, 20);
                goBullet.transform.localPosition += new Vector3(0, shootY/100f, 0);
                break;
            case CTankShowSlot.EM_STORGE.MOTAR:
                CreateShootEffect();
                CTankShowBulletMortar mortar = bullte as CTankShowBulletMortar;
                mortar.m_fSpeed = 20f;
                // Speed 20, with a target 0.63 units ahead and 0.2 below along shootPoint.up;
                // SetTargetPos then launches the shell upward.
                mortar.SetTargetPos(shootPoint.position + bullte.m_vDirection * 0.63f - shootPoint.up * 0.2f);
                break;
            // The Drill bullet gets speed 0, so it stays at the shoot point. It turns to face its
            // direction only in the left storage phase.
            case CTankShowSlot.EM_STORGE.Drill:
                if (currEvent == Event.StorageLeft)
                {
                    bullte.transform.LookAt(bullte.transform.position + bullte.m_vDirection);
                }
                bullte.m_fSpeed = 0;
                break;
        }
    }
    #endregion 创建射击粒子
}
