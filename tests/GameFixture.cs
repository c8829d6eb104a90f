using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

/// <summary>
/// Shared by every test class ([Collection("Game")]): the server stand-in in-process on a free port, TANK_SERVER_URL
/// pointing at it before Server is first used, saves and logs in a temporary folder.
/// </summary>
public class GameFixture : IDisposable
{
    public static TankServer Server;
    public static int Port;

    public GameFixture()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new TankServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
        Server.Start(Port);
        Environment.SetEnvironmentVariable("TANK_SERVER_URL", "http://127.0.0.1:" + Port + "/");
        Application.dataPath = Path.Combine(Path.GetTempPath(), "tank-tests-" + Guid.NewGuid().ToString("N"), "Assets");
        Directory.CreateDirectory(CGameDataMgr.PATH_DATA);
    }

    public void Dispose()
    {
        Server.Stop();
        Directory.Delete(Path.GetDirectoryName(Application.dataPath), true);
    }

    /// <summary>Empties the scene and the game's singletons, as a fresh start of the game would.</summary>
    public static void Reset()
    {
        StandIn.Reset();
        CPlayerInfo.Destroy();
        CGameDataMgr.Destroy();
        CEffectMgr.Destroy();
        CTerrainManager.Instance.ClearAllTerrain();
        CTankManager.Instance.Destory();
        CTankManager.Instance.m_nCombo = 0;
        CTankManager.Instance.m_fComboTime = 0;
        CStartHelperMgr.Instance.nStartHelpProgress = 0;
    }

    /// <summary>
    /// Resets, creates the scene root with GameMain and runs frames until the profile is loaded. The saved account is
    /// removed first, so each start logs in a new player.
    /// </summary>
    public static void StartGame()
    {
        Reset();
        File.Delete(CGameDataMgr.PATH_DATA + CGameDataMgr.FILE_ACCOUNT);
        new GameObject("GameMain").AddComponent<GameMain>();
        for (int i = 0; i < 20 && CPlayerInfo.Instance.Name == string.Empty; i++)
            StandIn.Tick(StandIn.FrameTime);
    }

    /// <summary>Sends a message (OnClick, OnPress) to the active object of that name, as a touch would.</summary>
    public static void Click(string name)
    {
        GameObject.Find(name).SendMessage("OnClick");
        StandIn.Tick(StandIn.FrameTime);
    }
}
