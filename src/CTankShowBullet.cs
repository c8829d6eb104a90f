/*
 * Base for the preview bullets. Each frame OnMove moves the object along m_vDirection at m_fSpeed
 * units per second, in local or world space as moveSpace says. Subclasses override OnMove to
 * change or stop that movement.
 */
using UnityEngine;

public class CTankShowBullet : MonoBehaviour
{
    /// <summary>
    /// 假的子弹 有方向移动
    /// </summary>
    public float m_fSpeed;
    [HideInInspector]
    public Vector3 m_vDirection;
    public Space moveSpace = Space.Self;
    #region UnityFunc
    void Update()
    {
        OnMove();
    }
    #endregion UnityFunc

    #region 自定义方法

    protected virtual void OnMove()
    {
        if (Time.timeScale == 0)
            return;
        if (Space.Self == moveSpace)
        {
            transform.localPosition += m_vDirection * m_fSpeed * Time.deltaTime;
        }
        if (Space.World == moveSpace)
        {
            transform.position += m_vDirection * m_fSpeed * Time.deltaTime;
        }
    }

    #endregion 自定义方法

}
