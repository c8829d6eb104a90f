/*
 * A lobbed shell. SetTargetPos records the target, places a marker there and points the shell up.
 * OnMove climbs for fFlyTime, then snaps x to the target and falls; at the target's height, Boom
 * spawns explosions and removes the marker and the shell.
 */
using UnityEngine;

public class CTankShowBulletMortar : CTankShowBullet
{
    [HideInInspector]
    public Vector3 vTargetPos;

    public GameObject m_pExplosion;

    public GameObject m_pSign;

    protected GameObject m_pCurSign;

    /// <summary>
    /// Seconds spent climbing; at speed 20 the shell rises about 9 units before it turns.
    /// </summary>
    protected float fFlyTime = 0.45f;

    #region UnityFunc

    void Start()
    {
    }

    void Update()
    {
        OnMove();
    }
    #endregion UnityFunc

    #region 自定义方法
    public void SetTargetPos(Vector3 pos)
    {
        vTargetPos = pos;
        CreateSign(vTargetPos);
        m_vDirection = Vector3.up;
        transform.forward = m_vDirection;
    }

    protected override void OnMove()
    {
        float fDelta = Time.deltaTime;
        if (fFlyTime > 0)
        {
            fFlyTime -= fDelta;
            if (fFlyTime <= 0)
            {
                // Only x is snapped, so the shell drops straight down above the target.
                transform.position = new Vector3(vTargetPos.x, transform.position.y, transform.position.z);
                m_vDirection = Vector3.down;
                transform.forward = m_vDirection;
            }
        }
        else if (transform.position.y <= vTargetPos.y)
        {
            Boom();
        }

        if (Time.timeScale == 0)
            return;

        transform.localPosition += m_vDirection * m_fSpeed * fDelta;
    }

    protected void Boom()
    {
        // Five explosions: one at the target and one 100 units out on each side along the parent's
        // local x and y.
        Vector3[] pos = 
        {
            new Vector3(100, 0, 0),
            new Vector3(0, 100, 0),
            new Vector3(-100, 0, 0),
            new Vector3(0, -100, 0),
            new Vector3(0, 0, 0),
        };

        for (int i = 0; i < pos.Length; i++)
        {
            GameObject objExplosion = GameObject.Instantiate(m_pExplosion) as GameObject;
            objExplosion.transform.parent = this.transform.parent;
            objExplosion.transform.position = vTargetPos;
            objExplosion.transform.localPosition += pos[i];
        }
        GameObject.Destroy(m_pCurSign);
        GameObject.Destroy(this.gameObject);
    }

    protected void CreateSign(Vector3 pos)
    {
        m_pCurSign = GameObject.Instantiate(m_pSign) as GameObject;
        // The marker goes under the shell's parent, so it stays in place while the shell moves.
        m_pCurSign.transform.parent = this.transform.parent;
        m_pCurSign.transform.position = vTargetPos;
        ParticleSystem[] pSys = m_pCurSign.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem item in pSys)
        {
            item.startSize *= 0.7f;
        }
    }

    void Destory()
    {
        GameObject.Destroy(m_pCurSign);
        GameObject.Destroy(this.gameObject);
    }
    #endregion 自定义方法

}
