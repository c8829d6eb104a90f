// Skeleton: behaviour to be written.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CTankBase : MonoBehaviour
{
    public enum EM_TankType
    {
        EM_TankType_Self,
        EM_TankType_Enemy,
    }

    public enum EM_State
    {
        EM_State_Default,
        EM_State_Dush,
    }

    public delegate void DeadCallback(CTankBase tank);

    public GameObject m_objBullet;
    public GameObject m_objEnemyBullet;
    public GameObject m_objShootEff;
    public UISlider m_pStorageBar;

    public EM_TankType m_emType;
    public CTBLInfo.ST_Tank m_pTankInfo;
    public float m_fHP;
    public float m_fMaxHP;
    public float m_fAtkSpeed;
    public float m_fMoveSpeed;
    public int m_nAtk;
    public int m_nDropPropID;
    public int m_nScore;
    public int nLev;
    public DeadCallback m_dlgDead;

    protected float m_fAtkCD;
    protected float m_fBulletAdt = 1;
    protected EM_State m_emState;
    protected int m_nDirection;
    public float m_fPowerUpTime;
    public int m_nSkillDamageAdt;
    protected List<CBullet> m_listBullets = new List<CBullet>();
    protected bool m_bForceStorage;
    protected float m_fForceStorageTime;

    public Guid Guid
    {
        get { return Guid.Empty; }
    }

    public void Direction(int dir)
    {
    }

    public void ToggleTexture()
    {
    }

    public void InitPosTip()
    {
    }

    public void AddEquipData(CPlayerInfo.ST_EquipGainData data)
    {
    }

    public virtual void Fire()
    {
    }

    public virtual void ContinueFire()
    {
    }

    public virtual void OverContinueFire()
    {
    }

    public virtual void ForceContinueFire()
    {
    }

    public virtual void Dead(bool real = false)
    {
    }

    protected virtual void OnContinueFireUpdate()
    {
    }

    protected void ShowStorageBar(bool bShow)
    {
    }

    protected void SetStorageBarValue(float value)
    {
    }

    protected bool TerrainCheck(RaycastHit hit)
    {
        return false;
    }
}
