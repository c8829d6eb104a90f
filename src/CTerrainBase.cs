/*
 * A battle terrain block that takes damage from bullet collisions. InitData fills HP, level and
 * flags from the terrain table. OnOtherCollsion then applies either hit counts, which also swap in
 * broken meshes, or plain damage. At zero HP the block plays its break effect, may end the game
 * and calls Destory, which removes it from the home list if it is a home, then from
 * CTerrainManager and the scene. Tanks inside its trigger are drawn semi-transparent until they
 * leave.
 */
using UnityEngine;
using System;

public class CTerrainBase : MonoBehaviour
{

    #region Variable
    /// <summary>
    /// When set, InitData takes HP from nMaxHpSerials instead of the table.
    /// </summary>
    public bool bHPSerials;
    public int nMaxHpSerials;


    /// <summary>
    /// 基本模型，多个模型为了摆放位置
    /// </summary>
    public MeshFilter meshFilter;

    /// <summary>
    /// 破损模型
    /// </summary>
    public Mesh[] meshBroken;

    public CTankBase.EM_TankType emCampType = CTankBase.EM_TankType.EM_TankType_Enemy;
    /// <summary>
    /// 物块的唯一标识
    /// </summary>
    protected System.Guid m_guid = System.Guid.NewGuid();
    /// <summary>
    /// 地形抗压能力
    /// </summary>
    protected int m_nHP;

    public int nXIdx { get; set; }

    public int nYIdx { get; set; }


    protected int m_nLevel;
    public int Lev { get { return m_nLevel; } set { m_nLevel = value; } }

    /// <summary>
    /// 是否能攻击其他地方
    /// </summary>
    protected bool m_bCanAttack;
    public bool CanAttack { get { return m_bCanAttack; } }

    /// <summary>
    /// 是否可隐藏
    /// </summary>
    protected bool m_bHide;

    /// <summary>
    /// 此物体毁灭则标记为失败
    /// </summary>
    protected bool m_bGameoverOnDestory;

    public Transform m_TipPos;

    /// <summary>
    /// 判断是否可以自我防护
    /// </summary>
    public bool bSelfProtect;

    /// <summary>
    /// Hits counted toward nMaxHitCount on the hit-count damage path; reaching the maximum sets HP
    /// to 0.
    /// </summary>
    protected int m_nBeHitCount;
    public int nMaxHitCount = 4;

    #endregion Variable

    #region Unity3D Defaut Function

    /// <summary>
    /// A new Guid is made for each instance when it is constructed.
    /// </summary>
    public System.Guid Guid
    {
        get { return m_guid; }
    }

    /// <summary>
    /// 类型ID 初始化模型数据
    /// </summary>
    /// <param name="nID"></param>
    public void InitData(int  nID)
    {
        CTBLInfo.ST_Terrain info = CTBLInfo.Inst.GetTerrain(nID);
        m_nHP = bHPSerials ? nMaxHpSerials : info.nHP;
        m_nLevel = info.nLevel;
        m_bCanAttack = info.bCanAttack;
        m_bHide = info.bHide;
        m_bGameoverOnDestory = info.bGameoverOnDestory;
    }


    private void OnCollisionEnter(Collision collisionInfo)
    {
        OnOtherCollsion(collisionInfo);
    }
    #endregion

    #region Attack
    public bool bCheckBullet;
    /// <summary>
    /// Picks the broken mesh by damage progress as (int)(mesh count * progress), e.g. 3 meshes and
    /// 2 of 4 hits give (int)(3 * 0.5) = 1. Out-of-range indexes are ignored, and the break effect
    /// plays only when the mesh actually changes.
    /// </summary>
    private void ChangeMesh(float progress)
    {
        if (meshFilter == null || meshBroken == null || meshBroken.Length == 0)
            return;
        int index = (int)(meshBroken.Length * progress);
        if (index >= meshBroken.Length || index < 0)
            return;
        if (meshFilter.mesh != meshBroken[index])
        {
            BrokenEffect();
            meshFilter.mesh = meshBroken[index];
        }
    }

    private void BrokenEffect()
    {
        // Loads the explosion from Resources on each call and parents it under the battle scene's
        // object root.
        GameObject explosion = GameObject.Instantiate(Resources.Load("Effects/Explosions/BioExplosion"), transform.position, Quaternion.identity) as GameObject;
        explosion.transform.parent = BattleScene.Instance.ObjParent.transform;
    }

    /// <summary>
    /// 物体
    /// </summary>
    /// <param name="collisionInfo"></param>
    protected virtual void OnOtherCollsion(Collision collisionInfo)
    {
        CBullet bu;
        bool bBulletType = (bu = collisionInfo.gameObject.GetComponent<CBullet>()) != null;
        bool btankType = collisionInfo.gameObject.GetComponent<CTankBase>() != null;
        // Bullets fired by this side are ignored when bSelfProtect is set.
        if (bBulletType
            && bu.m_emBulletType == CBullet.EM_BulletType.EM_BulletType_Self//自身发射子弹
            && bSelfProtect)
        {
            return;
        }
        // Damage needs a bullet, m_bCanAttack set on this block, and a bullet level at least equal
        // to the block's level.
        if (bBulletType && m_bCanAttack && bu.m_nLevel >= m_nLevel)
        {
            // Hit-count bullets add their m_HitCount, or go straight to the maximum with
            // bHitTerrainDestroy. Below the maximum only the mesh changes, and HP stays as it is.
            if (bu.bHitToTerrain)
            {
                m_nBeHitCount += bu.m_HitCount;
                if (bu.bHitTerrainDestroy)
                {
                    m_nBeHitCount = nMaxHitCount;
                }
                if (m_nBeHitCount >= nMaxHitCount)
                {
                    m_nHP = 0;
                }
                else
                {
                    ChangeMesh((float)m_nBeHitCount / (float)nMaxHitCount);
                }
            }
            else
            {
                m_nHP -= bu.m_nDamage;
            }
            if (m_nHP <= 0)
            {
                BrokenEffect();
                // Game over is raised only if the game is not already over, and before Destory
                // removes this block from the home list.
                if (m_bGameoverOnDestory && !BattleScene.Instance.IsGameOver)
                {
                    BattleScene.Instance.GameOver(false, BattleScene.EMGameOverType.HOMEOVER);
                }

                Destory();
            }
        }
    }
    #endregion

    #region Public Function

    /// <summary>
    /// A home block first leaves BattleScene's home list; every block then leaves CTerrainManager
    /// before its GameObject is destroyed.
    /// </summary>
    public virtual void Destory()
    {
        if (m_bGameoverOnDestory)
        {
            BattleScene.Instance.RemoveHome(this);
        }

        CTerrainManager.Instance.RemoveTerrain(this);

        GameObject.Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// A tank entering the trigger gets its material alpha set to 0.3, and OnTriggerExit sets it
    /// back to 1.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<CTankBase>() != null)
        {
            Renderer rend = other.gameObject.renderer;
            if (rend != null)
            {
                var color = rend.material.color;
                color.a = 0.3f;
                other.gameObject.renderer.material.color = color;
            }
        }
    }


    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<CTankBase>() != null)
        {
            Renderer rend = other.gameObject.renderer;
            if (rend != null)
            {
                var color = rend.material.color;
                color.a = 1f;
                other.gameObject.renderer.material.color = color;
            }
        }
    }
}
