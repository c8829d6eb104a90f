// Stand-in for CS_LaserController, the laser effect script of an effects pack the game uses: it can't be had here.
using UnityEngine;

public class CS_LaserController : MonoBehaviour
{
    /// <summary>Places and stretches the laser's object between the two points.</summary>
    public void SetFromToPos(Vector3 from, Vector3 to)
    {
        Vector3 dir = to - from;
        transform.position = from + dir * 0.5f;
        transform.forward = dir;
        transform.localScale = new Vector3(1, 1, dir.magnitude);
    }
}
