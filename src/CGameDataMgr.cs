/*
 * Moves player and settings data between the game and its sources: LoadPlayerInfo asks the server
 * for the role and copies the reply into CGlobalConfig, CPlayerInfo and CStartHelperMgr, while the
 * account and control settings live in local files. Both local files are written the same way: a
 * small XML document is built in memory as UTF-16, its bytes are scrambled with CTEncrypt's shift
 * coder and stored under PATH_DATA. Loading reverses the shift, strips one leading character and
 * parses the XML back. Log and ProcessException append text to a per-day file under LOGPATH.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Linq;


public class CGameDataMgr
{
	/// <summary>
	/// Result of a load: NoFile when the data file is absent, FileErr when opening, decoding or
	/// parsing throws, Succ otherwise; no method here returns EM_LoadRet_Null.
	/// </summary>
	public enum EM_LoadRet{
		EM_LoadRet_Null,
		EM_LoadRet_NoFile,
		EM_LoadRet_FileErr,
		EM_LoadRet_Succ
	}
    public delegate void LoadOver();

    /// <summary>
    /// These are bare file names; every use prefixes PATH_DATA. Within this class PlayerInfo.dat is
    /// only deleted, never written.
    /// </summary>
    public static readonly string FILE_PLAYERINFO = "PlayerInfo.dat";
    public static readonly string FILE_STAGEINFO = "StageInfo.dat";
    public static readonly string FILE_ACCOUNT = "Account.dat";
    public static readonly string FILE_CONFIG = "Config.dat";

    private static CGameDataMgr m_Instance = null;
    public static CGameDataMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CGameDataMgr();
            }
            return m_Instance;
        }
    }
    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Windows builds and editor keep data in a Data folder beside the application's data folder;
    /// the mobile players use their per-app writable storage.
    /// </summary>
    public static string PATH_DATA
    {
        get
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.dataPath + "/../Data/";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/Data/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/Data/";
            }
            else if (Application.platform == RuntimePlatform.WP8Player)
            {
                Debug.Log(Application.temporaryCachePath + "/Data/");
                return Application.temporaryCachePath + "/Data/";
            }
            else if (Application.platform == RuntimePlatform.OSXEditor)
            {
                return Application.persistentDataPath + "../Data/";
            }
            // Any other platform gets an empty string, so the data files are opened by bare name,
            // relative to the process's current directory.
            return string.Empty;
        }
    }

    /// <summary>
    /// Windows player and web player, and every platform not listed, write logs next to the data
    /// folder; mobile players use the temporary cache, which the system may clear.
    /// </summary>
    public static string LOGPATH
    {
        get
        {
            if (Application.platform == RuntimePlatform.WindowsWebPlayer
                || Application.platform == RuntimePlatform.WindowsPlayer
                )
            {
                return Application.dataPath + "/../Log/";
            }
            else if (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.WP8Player)
            {
                return Application.temporaryCachePath + "/Log/";
            }
            return Application.dataPath + "/../Log/";
        }
    }

    /// <summary>
    /// Always throws, so any caller fails at runtime; player data are filled by LoadPlayerInfo
    /// instead.
    /// </summary>
    public void SavePlayerInfo()
    {
        throw new Exception("已废弃的方法");
    }

    /// <summary>
    /// The return value is set without looking at the reply; player data are copied only inside the
    /// lambda handed to SendToPlayer, so callers must wait for callback rather than trust the
    /// returned Succ.
    /// </summary>
    public EM_LoadRet LoadPlayerInfo(LoadOver callback)
    {
        Server.Instance.SendToPlayer("role_getInfo", new object[] { }, (json) =>
        {
            // Each entry is a two-element array read as key then value, e.g. ["k", "v"] stores "v"
            // under "k", overwriting any earlier value.
            JSONArray configs = json["configs"].AsArray;
            for (int i = 0; i < configs.Count; ++i)
            {
                CGlobalConfig.SetConfig(configs[i][0], configs[i][1]);
            }

            CPlayerInfo.Instance.m_pBaseInfo.strNickname = json["nickName"].Value;
            CPlayerInfo.Instance.m_pBaseInfo.strAvatar = json["avatar"].Value;
            CPlayerInfo.Instance.m_pBaseInfo.nMoney = json["coin"].AsInt;
            CPlayerInfo.Instance.m_pBaseInfo.nGold = json["cash"].AsInt;
            CPlayerInfo.Instance.m_pBaseInfo.lLastSpRecover = (long)json["lastSpRecover"].AsDouble;
            CPlayerInfo.Instance.m_pBaseInfo.lOlpresentTime = (long)json["dailyOLRewardTime"].AsDouble;
            CPlayerInfo.Instance.SP = json["sp"].AsInt;
            CPlayerInfo.Instance.m_pBaseInfo.nRecSpCount = json["recSpCount"].AsInt;
            CPlayerInfo.Instance.CurTank = json["tankID"].AsInt;
            CPlayerInfo.Instance.StageProgress = json["stage"].AsInt;
            CPlayerInfo.Instance.m_pBaseInfo.nEndlessMaxLevel = json["endlessMaxLevel"].AsInt;
            CPlayerInfo.Instance.m_pBaseInfo.nFriendPoint = json["friendPoint"].AsInt;
            // The server flag is inverted: 0 means the reward is still open, so the bool is true;
            // any other number gives false.
            CPlayerInfo.Instance.m_pBaseInfo.bFirstReward = json["firstReward"].AsInt == 0 ? true : false;
            CPlayerInfo.Instance.m_pBaseInfo.bTotalReward = json["totalReward"].AsInt == 0 ? true : false;
            CStartHelperMgr.Instance.nStartHelpProgress = json["guideStep"].AsInt;
            Debug.LogWarning("StartHelp" + CStartHelperMgr.Instance.nStartHelpProgress);

            // Every collection is cleared before refilling so that a repeated load replaces the
            // old entries instead of adding duplicates.
            CPlayerInfo.Instance.GetAllTank().Clear();
            JSONArray arrayTanks = json["_tanks"].AsArray;
            for (int j = 0; j < arrayTanks.Count; ++j)
            {
                CPlayerInfo.Instance.AddNewTank(arrayTanks[j]["tankID"].AsInt, arrayTanks[j]["level"].AsInt);
            }

            CPlayerInfo.Instance.m_dicWingmans.Clear();
            JSONNode arrayWingmen = json["_wingmans"].AsArray;
            for (int k = 0; k < arrayWingmen.Count; ++k)
            {
                // Wingmen receive isActive as the raw integer, whereas equips below turn it into a
                // bool that is true only for exactly 1.
                CPlayerInfo.Instance.AddWingman(arrayWingmen[k]["tid"].Value, arrayWingmen[k]["wingmanID"].AsInt, arrayWingmen[k]["level"].AsInt, arrayWingmen[k]["isActive"].AsInt);
            }

            CPlayerInfo.Instance.m_dicEquips.Clear();
            // arrayTanks is reused for equips, props and supplies; each loop reads the fields of
            // its own array.
            arrayTanks = json["_equips"].AsArray;
            for (int l = 0; l < arrayTanks.Count; ++l)
            {
                CPlayerInfo.Instance.AddEquip(arrayTanks[l]["tid"].Value, arrayTanks[l]["equipID"].AsInt, arrayTanks[l]["level"].AsInt, arrayTanks[l]["exp"].AsInt, (arrayTanks[l]["isActive"].AsInt == 1) ? true : false);
            }

            CPlayerInfo.Instance.m_dicBagProps.Clear();
            arrayTanks = json["_props"].AsArray;
            for (int m = 0; m < arrayTanks.Count; ++m)
            {
                CPlayerInfo.Instance.AddBagProp(arrayTanks[m]["propID"].AsInt, arrayTanks[m]["num"].AsInt);
            }

            CPlayerInfo.Instance.m_dicSupplys.Clear();
            arrayTanks = json["_supplys"].AsArray;
            for (int m = 0; m < arrayTanks.Count; ++m)
            {
                CPlayerInfo.Instance.AddSupply(arrayTanks[m]["supplyID"].AsInt, arrayTanks[m]["num"].AsInt);
            }

            // Notifications run only after all fields and collections are filled: first the
            // caller's callback, then the base-info listener, then the SDK gets the player id and
            // nickname.
            if (callback != null)
            {
                callback();
            }

            if (CPlayerInfo.Instance.m_dlgBaseInfo != null)
                CPlayerInfo.Instance.m_dlgBaseInfo();

            SDKAdapter.Instance.SetRoleData(CPlayerInfo.Instance.PlayerID,  CPlayerInfo.Instance.m_pBaseInfo.strNickname);
        });
        return EM_LoadRet.EM_LoadRet_Succ;
    }

    public void ClearPlayerDataFile()
    {
        if (System.IO.File.Exists(PATH_DATA + FILE_PLAYERINFO))
        {
            System.IO.File.Delete(PATH_DATA + FILE_PLAYERINFO);
        }
    }

    public void SaveAccount(string account, string password)
    {
        try
        {
            CheckPath();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return;
        }

        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        // With Encoding.Unicode the writer emits UTF-16 preceded by a byte-order mark, which
        // survives into szXml and is what the load path strips again.
        XmlTextWriter xmlate = new XmlTextWriter(memoryStream, System.Text.Encoding.Unicode);
        xmlate.Formatting = Formatting.Indented;

        xmlate.WriteStartElement("Account");

        xmlate.WriteElementString("Username", account);
        xmlate.WriteElementString("Password", password);

        xmlate.WriteFullEndElement();
        xmlate.Flush();

        memoryStream.Position = 0;

        byte[] arr = new byte[memoryStream.Length];
        // The first Read takes up to 20 bytes into arr and the loop copies the remaining bytes one
        // at a time until arr is full.
        int i = memoryStream.Read(arr, 0, 20);
        while (i < memoryStream.Length)
        {
            arr[i++] = Convert.ToByte(memoryStream.ReadByte());
        }

        string szXml = System.Text.Encoding.Unicode.GetString(arr, 0, arr.Length);

        // The writer is closed only after the bytes were copied, since closing it also closes
        // memoryStream.
        xmlate.Close();

        // OpenOrCreate keeps any older content, so SetLength below cuts the file to the new size;
        // without it a shorter record would leave stale bytes after the new ones.
        System.IO.FileStream w_FileStreamAccount = new System.IO.FileStream(PATH_DATA + FILE_ACCOUNT, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete);
        if (w_FileStreamAccount != null)
        {
            byte[] arrayBuffer = System.Text.Encoding.Unicode.GetBytes(szXml);
            // The buffer is scrambled in place over its full length; LoadAccount undoes this with
            // Decode_ShiftByte over the full file, so both sides must keep matching lengths.
            CTEncrypt.Instance.Code_ShiftByte(ref arrayBuffer, arrayBuffer.Length);
            w_FileStreamAccount.SetLength(arrayBuffer.Length);
            w_FileStreamAccount.Write(arrayBuffer, 0, arrayBuffer.Length);
            w_FileStreamAccount.Flush();
            w_FileStreamAccount.Close();
        }
    }

    public EM_LoadRet LoadAccount(out string account, out string password)
    {
        // The outputs are set before any early return, so callers get empty strings on NoFile and
        // on FileErr.
        account = string.Empty;
        password = string.Empty;

        if (!System.IO.File.Exists(PATH_DATA + FILE_ACCOUNT))
        {
            return EM_LoadRet.EM_LoadRet_NoFile;
        }

        try
        {
            System.IO.FileStream r_FileStreamMapInfo = new System.IO.FileStream(PATH_DATA + FILE_ACCOUNT, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete);
            if (r_FileStreamMapInfo != null)
            {
                byte[] arrayBuffer = new byte[r_FileStreamMapInfo.Length];


                // A single Read is relied on to fill the whole buffer sized from the file length.
                r_FileStreamMapInfo.Read(arrayBuffer, 0, arrayBuffer.Length);

                r_FileStreamMapInfo.Close();

                CTEncrypt.Instance.Decode_ShiftByte(ref arrayBuffer, 0, arrayBuffer.Length);
                string xml = System.Text.Encoding.Unicode.GetString(arrayBuffer, 0, arrayBuffer.Length);

                //神秘BOM
                xml = System.Text.RegularExpressions.Regex.Replace(xml, @"^[^<]", string.Empty);

                // The regex removes at most one leading character that is not '<', such as the
                // decoded byte-order mark; a missing Username or Password element throws
                // NullReferenceException, which the catch reports as FileErr.
                XDocument doc = XDocument.Parse(xml);
                XElement root = doc.Root;
                account = root.Element("Username").Value;
                password = root.Element("Password").Value;
            }
        }
        catch (Exception)
        {
            // Any failure, from opening the file to parsing the XML, is collapsed into FileErr
            // with no detail logged.
            return EM_LoadRet.EM_LoadRet_FileErr;
        }

        return EM_LoadRet.EM_LoadRet_Succ;
    }

    public void SaveGameConfig()
    {
        try
        {
            CheckPath();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return;
        }

        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        XmlTextWriter xmlate = new XmlTextWriter(memoryStream, System.Text.Encoding.Unicode);
        xmlate.Formatting = Formatting.Indented;

        xmlate.WriteStartElement("Config");
        // Stored as text: ViewQuality is 1 when shadows are on and 0 otherwise; CtrlType is the
        // integer value of the control-type enum.
        int viewQuality = CUISimRocker.bShadowOpen ? 1 : 0;
        xmlate.WriteElementString("ViewQuality", viewQuality + string.Empty);
        xmlate.WriteElementString("CtrlType", (int)(CUISimRocker.emSimRockerType) + string.Empty);
        xmlate.WriteFullEndElement();
        xmlate.Flush();

        memoryStream.Position = 0;

        byte[] arr = new byte[memoryStream.Length];
        int i = memoryStream.Read(arr, 0, 20);
        while (i < memoryStream.Length)
        {
            arr[i++] = Convert.ToByte(memoryStream.ReadByte());
        }

        string szXml = System.Text.Encoding.Unicode.GetString(arr, 0, arr.Length);

        xmlate.Close();

        System.IO.FileStream w_FileStreamAccount = new System.IO.FileStream(PATH_DATA + FILE_CONFIG, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete);
        if (w_FileStreamAccount != null)
        {
            byte[] arrayBuffer = System.Text.Encoding.Unicode.GetBytes(szXml);
            CTEncrypt.Instance.Code_ShiftByte(ref arrayBuffer, arrayBuffer.Length);
            w_FileStreamAccount.SetLength(arrayBuffer.Length);
            w_FileStreamAccount.Write(arrayBuffer, 0, arrayBuffer.Length);
            w_FileStreamAccount.Flush();
            w_FileStreamAccount.Close();

        }
    }

    public EM_LoadRet LoadGameConfig()
    {
        // These two locals are reused to hold the ViewQuality and CtrlType texts.
        string account = string.Empty;
        string password = string.Empty;

        if (!System.IO.File.Exists(PATH_DATA + FILE_CONFIG))
        {
            return EM_LoadRet.EM_LoadRet_NoFile;
        }

        try
        {
            System.IO.FileStream r_FileStreamMapInfo = new System.IO.FileStream(PATH_DATA + FILE_CONFIG, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete);
            if (r_FileStreamMapInfo != null)
            {
                byte[] arrayBuffer = new byte[r_FileStreamMapInfo.Length];


                r_FileStreamMapInfo.Read(arrayBuffer, 0, arrayBuffer.Length);

                r_FileStreamMapInfo.Close();

                CTEncrypt.Instance.Decode_ShiftByte(ref arrayBuffer, 0, arrayBuffer.Length);
                Debug.Log(System.Text.Encoding.Unicode.GetString(arrayBuffer, 0, arrayBuffer.Length));
                string xml = System.Text.Encoding.Unicode.GetString(arrayBuffer, 0, arrayBuffer.Length);
                //神秘BOM
                xml = System.Text.RegularExpressions.Regex.Replace(xml, @"^[^<]", string.Empty);

                XDocument doc = XDocument.Parse(xml);
                XElement root = doc.Root;
                account = root.Element("ViewQuality").Value;
                password = root.Element("CtrlType").Value;
                // Only the value 1 turns shadows on; any other integer turns them off, and
                // non-numeric text throws FormatException, which ends in FileErr with the earlier
                // settings untouched.
                int shadowOpen = int.Parse(account);
                CUISimRocker.bShadowOpen = shadowOpen == 1 ? true : false;
                // The parsed number is cast to the enum with no range check, so an unknown number
                // is stored as is.
                CUISimRocker.emSimRockerType = (CUISimRocker.EM_SIMROCKER)int.Parse(password);
            }
        }
        catch (Exception)
        {
            return EM_LoadRet.EM_LoadRet_FileErr;
        }

        return EM_LoadRet.EM_LoadRet_Succ;
    }

    /// <summary>
    /// Errors are logged and swallowed here, so the try blocks around calls to CheckPath never see
    /// them and saving continues even when the folder could not be made.
    /// </summary>
    protected void CheckPath()
    {
        try
        {
            if (!System.IO.Directory.Exists(PATH_DATA))
            {
                System.IO.Directory.CreateDirectory(PATH_DATA);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public void Log(string szLog)
    {
        System.DateTime now = System.DateTime.Now;

        // One folder per day named year-month-day without zero padding; each call appends to
        // Log.txt inside it.
        string path = System.IO.Path.Combine(LOGPATH, now.Year + "-" + now.Month + "-" + now.Day);
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        System.IO.StreamWriter logFile = new System.IO.StreamWriter(
              System.IO.Path.Combine(path, "Log.txt"), true, System.Text.Encoding.Unicode);
        if (logFile == null)
        {
            Debug.LogWarning("Log Write failed");
            return;
        }

        // Each entry ends with "--", the current local time and CRLF.
        szLog = szLog + "--" + now + "\r\n";
        logFile.Write(szLog.ToCharArray(), 0, szLog.Length);

        logFile.Close();
    }

    /// <summary>
    /// Its parameters match Unity's log-callback shape; only warnings, errors and exceptions are
    /// written, as two entries: the tagged message, then the stack trace.
    /// </summary>
    public void ProcessException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Warning || type == LogType.Error || type == LogType.Exception)
        {
            this.Log("[" + type.ToString() + "]:" + condition);
            this.Log(stackTrace);
        }
    }
}
