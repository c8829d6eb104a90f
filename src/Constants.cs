using UnityEngine;

public static class Constants
{
    /// <summary>Config keys sent by the server in "configs"; the recovery time is in ms.</summary>
    public const string SZMAXSP = "maxSp";
    public const string SZSPRECOVERYTIME = "spRecoveryTime";
    public const int EVERYSPRECOVERY = 1;

    /// <summary>0 +x, 1 -z, 2 -x, 3 +z; anything else (-1 stop, 4) is zero.</summary>
    public static Vector3 GetDirectionByInt(int dir)
    {
        switch (dir)
        {
            case 0: return Vector3.right;
            case 1: return Vector3.back;
            case 2: return Vector3.left;
            case 3: return Vector3.forward;
            default: return Vector3.zero;
        }
    }

    /// <summary>Inverse of GetDirectionByInt, by the larger of the x and z components.</summary>
    public static int GetIntByDirection(Vector3 dir)
    {
        if (Mathf.Abs(dir.x) >= Mathf.Abs(dir.z))
            return dir.x >= 0 ? 0 : 2;
        return dir.z > 0 ? 3 : 1;
    }
}
