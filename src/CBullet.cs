// Skeleton: behaviour to be written.
using UnityEngine;

public class CBullet : MonoBehaviour
{
    public enum EM_BulletType
    {
        EM_BulletType_Self,
        EM_BulletType_Enemy,
    }

    public EM_BulletType m_emBulletType;
    public int m_nDirection;
    public int m_nLevel;
    public CTankBase m_pTank;
    public int m_nDamage;
    public float m_fSpeed;
    public bool bHitToTerrain;
    public int m_HitCount;
    public bool bHitTerrainDestroy;
}
