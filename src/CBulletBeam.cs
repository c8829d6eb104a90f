using UnityEngine;

/// <summary>
/// Charged beam: lies along its n cells for its short life and hits every tank and block on them, once each.
/// </summary>
public class CBulletBeam : CBullet
{
    /// <summary>pos is 0.6 ahead of the tank's centre: the box covers the n cells in front of the tank.</summary>
    public void SetFrom(Vector3 pos, Vector3 dir, int n)
    {
        transform.position = pos;
        transform.rotation = Quaternion.LookRotation(dir);
        BoxCollider box = GetComponent<BoxCollider>();
        box.center = new Vector3(0, 0, n * 0.5f - 0.1f);
        box.size = new Vector3(0.3f, 0.3f, n);
    }

    protected override void OnHit(GameObject obj)
    {
    }
}
