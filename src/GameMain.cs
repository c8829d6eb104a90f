using UnityEngine;

/// <summary>
/// The game's start, on the first scene's root object: it adds the server connection, logs in with the saved account
/// (a new guest account on the first run) and loads the profile, then ticks the player's timers every frame.
/// </summary>
public class GameMain : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<Server>();
        Application.RegisterLogCallback(CGameDataMgr.Instance.ProcessException);
        CGameDataMgr.Instance.LoadGameConfig();
    }

    void Start()
    {
        string account, password;
        if (CGameDataMgr.Instance.LoadAccount(out account, out password) != CGameDataMgr.EM_LoadRet.EM_LoadRet_Succ)
        {
            account = "guest" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            password = System.Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        Server.Instance.Send(new object[] { "login", account, password }, delegate (JSONNode json)
        {
            CPlayerInfo.Instance.PlayerID = json["playerID"].Value;
            CPlayerInfo.Instance.SessionID = json["sessionID"].Value;
            CGameDataMgr.Instance.SaveAccount(account, password);
            CPlayerInfo.Instance.Init(null);
        });
    }

    void Update()
    {
        CPlayerInfo.Instance.Update();
        CTimeCtrlManager.Instance.Update();
    }
}
