using UnityEngine;

/// <summary>
/// The virtual joystick. The settings are kept in the game config file.
/// </summary>
public class CUISimRocker : MonoBehaviour
{
    public enum EM_SIMROCKER
    {
        EM_SIMROCKER_Fixed,
        EM_SIMROCKER_Follow,
    }

    public static bool bShadowOpen = false;
    public static EM_SIMROCKER emSimRockerType = EM_SIMROCKER.EM_SIMROCKER_Fixed;
}
