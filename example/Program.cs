// The host: plays Unity's part for the game's scripts on the stand-ins. It starts the server stand-in in-process unless
// TANK_SERVER_URL is set, creates the first scene's root with GameMain, runs frames, and reads the player's touches and
// the game's missing menus from standard input, one command a line:
//   wait <seconds> | click <object> | swipe <object> <dx> | open <EM_UIList name> | battle <stageID>
//   dir <0-3|-1> | fire | hold <seconds> | show
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

static class Program
{
    static void Main()
    {
        // server stays null when TANK_SERVER_URL is already set, so the Stop after the input loop
        // only concerns a server started here.
        TankServer server = null;
        if (Environment.GetEnvironmentVariable("TANK_SERVER_URL") == null)
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped at once so
            // the server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new TankServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
            server.Start(port);
            // The URL is set only after the server is listening, so the game's code finds a
            // running server at that address.
            Environment.SetEnvironmentVariable("TANK_SERVER_URL", "http://127.0.0.1:" + port + "/");
        }

        new GameObject("GameMain").AddComponent<GameMain>();
        // A first short run of frames lets the new root start before any command is read.
        StandIn.Run(0.1f);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries keeps repeated spaces from making empty arguments, and a blank
            // line gives no arguments and is skipped.
            string[] arg = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (arg.Length > 0)
                Command(arg);
        }

        if (server != null)
            server.Stop();
    }

    static void Command(string[] arg)
    {
        // arg[1] is looked up as an object name for every command that has one. Only click and
        // swipe use the result.
        GameObject target = arg.Length > 1 ? GameObject.Find(arg[1]) : null;
        switch (arg[0])
        {
            case "wait":
                // wait returns here and skips the single frame every other handled command adds at
                // the end.
                StandIn.Run(float.Parse(arg[1]));
                return;
            case "click":
                // A missing object prints a message and returns without advancing a frame.
                if (target == null) { Console.WriteLine("no object " + arg[1]); return; }
                target.SendMessage("OnClick");
                break;
            case "swipe":
                if (target == null) { Console.WriteLine("no object " + arg[1]); return; }
                // The press is sent with a new touch record. pos is set to (dx, 0) before the
                // release, so the receiver reads the swipe from the release position.
                UICamera.currentTouch = new UICamera.MouseOrTouch();
                target.SendMessage("OnPress", true);
                UICamera.currentTouch.pos = new Vector2(float.Parse(arg[2]), 0);
                target.SendMessage("OnPress", false);
                break;
            case "open":
                CUIManager.Inst.CreateUI((CUIManager.EM_UIList)Enum.Parse(typeof(CUIManager.EM_UIList), arg[1]));
                break;
            case "battle":
                // StageID is set before BattleScene is added because BattleScene.Start reads it to
                // build the stage.
                BattleScene.StageID = int.Parse(arg[1]);
                new GameObject("Battle").AddComponent<BattleScene>();
                break;
            case "dir":
                CTankManager.Instance.InputDirection(int.Parse(arg[1]));
                break;
            case "fire":
                CTankManager.Instance.InputFire();
                break;
            case "hold":
                // Each turn holds fire for one frame and ticks it. So hold 0.3 with a FrameTime of
                // 0.1 runs about three frames, and float rounding of t can add one.
                for (float t = 0; t < float.Parse(arg[1]); t += StandIn.FrameTime)
                {
                    CTankManager.Instance.ContinueInputFire();
                    StandIn.Tick(StandIn.FrameTime);
                }
                // After the release, the shared tick at the end of Command adds one more frame.
                CTankManager.Instance.OverContinueInputFire();
                break;
            case "show":
                foreach (GameObject root in StandIn.Roots)
                    Show(root.transform, "");
                // show only prints and returns, so the scene does not advance.
                return;
            default:
                Console.WriteLine("unknown command " + arg[0]);
                return;
        }
        // Every command that breaks out of the switch advances exactly one frame.
        StandIn.Tick(StandIn.FrameTime);
    }

    static void Show(Transform t, string indent)
    {
        // An inactive object returns before its children are visited, so its whole subtree is left
        // out.
        if (!t.gameObject.activeSelf)
            return;
        string text = indent + t.name + " " + t.position;
        UILabel label = t.GetComponent<UILabel>();
        UISprite sprite = t.GetComponent<UISprite>();
        UISlider slider = t.GetComponent<UISlider>();
        if (label != null) text += " \"" + label.text + "\"";
        // A sprite is printed only when it has a name.
        if (sprite != null && sprite.spriteName != null) text += " [" + sprite.spriteName + "]";
        if (slider != null) text += " value " + slider.value;
        Console.WriteLine(text);
        // Each level of depth adds two spaces of indent.
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), indent + "  ");
    }
}
