using UnityEngine;

/// <summary>
/// The drill of a dash: rides on transfParent, breaks the blocks its tank can break and hurts the tanks it
/// meets. The tank removes it with Destory at the end of the dash.
/// </summary>
public class CBulletDrill : CBullet
{
    public Transform transfParent;

    protected override void Update()
    {
        base.Update();
        transform.position = transfParent.position;
    }

    protected override void OnHit(GameObject obj)
    {
        CTerrainBase terrain = obj.GetComponent<CTerrainBase>();
        if (m_pTank.CanBreak(terrain))
        {
            terrain.Destory();
        }
    }

    public void Destory()
    {
        Destroy(gameObject);
    }
}
