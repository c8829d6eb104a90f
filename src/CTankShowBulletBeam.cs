/*
 * A beam shot that does not travel. SetFrom points the laser controller from one position to
 * another and spawns an explosion at the far end, and Update counts fDesTime down and destroys the
 * beam at zero.
 */
using UnityEngine;

public class CTankShowBulletBeam : CTankShowBullet
{

    public CS_LaserController pCtrl;

    public GameObject m_pExplosion;

    public float fDesTime = 1.0f;

    #region UnityFunc

    void Start()
    {

    }

    void Update()
    {
        fDesTime -= Time.deltaTime;
        if (fDesTime <= 0)
        {
            GameObject.Destroy(this.gameObject);
        }
    }
    #endregion UnityFunc

    #region 自定义方法

    protected override void OnMove()
    {
        return;
    }

    public void SetFrom(Vector3 from, Vector3 to)
    {
        pCtrl.SetFromToPos(from, to);
        MakeEffectByPos(to);
    }

    public void MakeEffectByPos(Vector3 pos)
    {
        // 爆炸效果
        GameObject objExplosion = GameObject.Instantiate(m_pExplosion, pos, this.transform.rotation) as GameObject;
        // Parented to the beam's parent rather than to the beam, so the explosion outlives it.
        objExplosion.transform.parent = this.transform.parent;
    }

    #endregion 自定义方法

}
