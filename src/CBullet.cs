using UnityEngine;

/// <summary>
/// A shot: flies along m_nDirection at m_fSpeed until m_fLifeTime runs out (a speed-0 blast only lives for
/// a moment on its cell). It hurts tanks of the other side and ends on them or on terrain, which applies its
/// own damage (CTerrainBase.OnOtherCollsion).
/// </summary>
public class CBullet : MonoBehaviour
{
    /// <summary>Mirrors CTankBase.EM_TankType: same members, same order.</summary>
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
    public float m_fLifeTime = 3f;
    public bool bHitToTerrain;
    public int m_HitCount;
    public bool bHitTerrainDestroy;

    protected float m_fTime;

    protected virtual void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime >= m_fLifeTime)
        {
            Destroy(gameObject);
            return;
        }
        transform.position += Constants.GetDirectionByInt(m_nDirection) * m_fSpeed * Time.deltaTime;
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        CTankBase tank = collisionInfo.gameObject.GetComponent<CTankBase>();
        if (tank != null)
        {
            // Bullets start inside their own tank: a shot never touches its own side.
            if ((int)tank.m_emType == (int)m_emBulletType)
                return;
            tank.m_fHP -= m_nDamage;
            if (tank.m_fHP <= 0)
                tank.Dead();
            OnHit(collisionInfo.gameObject);
        }
        else if (collisionInfo.gameObject.GetComponent<CTerrainBase>() != null)
        {
            OnHit(collisionInfo.gameObject);
        }
    }

    protected virtual void OnHit(GameObject obj)
    {
        Destroy(gameObject);
    }
}
