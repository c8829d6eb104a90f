/*
 * Keeps the game's texts in memory. The first use of Instance runs the private constructor, which
 * parses the table once into a map from id to text. GetSString and GetCommonString then look texts
 * up by table id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, from the table Tables/String (rows nID, strText).
/// </summary>
public class CStringMgr
{
    /// <summary>Values are the table ids.</summary>
    public enum CONTENT
    {
        UI_RankFloor = 1,
        Common_Level2 = 2,
        Common_ServerDataErr = 3,
        Common_ServerDisconnect = 4,
    }

    private static CStringMgr m_Instance = null;
    public static CStringMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CStringMgr();
            }
            return m_Instance;
        }
    }

    private Dictionary<int, string> m_dicStrings = new Dictionary<int, string>();

    private CStringMgr()
    {
        JSONNode json = JSON.Parse((Resources.Load("Tables/String") as TextAsset).text);
        for (int i = 0; i < json.Count; i++)
        {
            // When two rows share an nID, the later one wins.
            m_dicStrings[json[i]["nID"].AsInt] = json[i]["strText"].Value;
        }
    }

    public static string GetSString(CONTENT id)
    {
        // The enum member's value is its table id, so the cast picks the row directly.
        return Instance.GetCommonString((int)id);
    }

    /// <summary>Empty for an unknown id.</summary>
    public string GetCommonString(int id)
    {
        string str;
        return m_dicStrings.TryGetValue(id, out str) ? str : string.Empty;
    }
}
