/*
 * A bullet that bounces: on hitting CTankShowTerrain it reverses direction and breaks the terrain
 * piece.
 */
using UnityEngine;

public class CTankShowBulletCyc : CTankShowBullet
{

    void OnCollisionEnter(Collision collisionInfo)
    {
        CTankShowTerrain terrain = collisionInfo.gameObject.GetComponent<CTankShowTerrain>();
        if (terrain != null)
        {
            m_vDirection = m_vDirection * -1;
            terrain.OnHit();
        }
    }

}
