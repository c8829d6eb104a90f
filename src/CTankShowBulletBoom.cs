/*
 * Calls OnHit on any object with CTankShowTerrain that this object collides with.
 */
using UnityEngine;

public class CTankShowBulletBoom : MonoBehaviour
{

    void OnCollisionEnter(Collision collisionInfo)
    {
        CTankShowTerrain terrain = collisionInfo.gameObject.GetComponent<CTankShowTerrain>();
        if (terrain != null)
        {
            terrain.OnHit();
        }
    }

}
