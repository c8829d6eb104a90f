/*
 * Process-wide string key/value store, filled by LoadPlayerInfo from the server's config pairs;
 * SetConfig inserts or overwrites, and both getters throw when the key is missing, GetConfigAsInt
 * also when the value isn't an integer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGlobalConfig {
    static Dictionary<string, string> m_dicConfigs = new Dictionary<string, string>();

    public static void SetConfig(string key, string value) {
        Debug.Log(key + " - " + value);
        if (m_dicConfigs.ContainsKey(key))
        {
            m_dicConfigs[key] = value;
        } else
        {
            m_dicConfigs.Add(key, value);
        }
    }

    public static string GetConfig(string key) {
        string value = string.Empty;
        if( !m_dicConfigs.TryGetValue(key, out value))
        {
            throw new Exception("Get Config: key not exists");
        }
        return value;
    }

    public static int GetConfigAsInt(string key) {
        int value = 0;
        if( !int.TryParse(GetConfig(key), out value))
        {
            throw new Exception("Get Config as int: could not convert to int");
        }
        return value;
    }
}
