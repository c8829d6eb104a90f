// Stand-in for the channel SDK (sign-in and billing): it can't be had here; it only logs what it would be handed.
using UnityEngine;

public class SDKAdapter
{
    static readonly SDKAdapter s_instance = new SDKAdapter();
    public static SDKAdapter Instance { get { return s_instance; } }

    public void SetRoleData(string playerID, string nickName)
    {
        Debug.Log("SDK role data: " + playerID + " " + nickName);
    }
}
