/*
 * A breakable terrain piece. OnHit hides the piece and spawns its explosion at the piece's
 * position, parented to its parent with zero local rotation, so the effect still shows after the
 * piece is deactivated.
 */
using UnityEngine;

public class CTankShowTerrain : MonoBehaviour
{
    public GameObject m_pExplosion;
    #region UnityFunc
    void Start()
    {

    }

    void Update()
    {

    }
    #endregion UnityFunc

    #region 自定义方法

    public void OnHit()
    {
        NGUITools.SetActive(this.gameObject, false);
        MakeEffectByPos(this.transform.position);
    }

    public void MakeEffectByPos(Vector3 pos)
    {
        GameObject objExplosion = GameObject.Instantiate(m_pExplosion, pos, this.transform.rotation) as GameObject;
        objExplosion.transform.parent = this.transform.parent;
        objExplosion.transform.localRotation = Quaternion.identity;
    }

    #endregion 自定义方法
}
