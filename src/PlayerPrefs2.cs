/*
 * Keeps ints, floats and strings as strings in a dictionary that the Prefs property loads from a
 * JSON file on first use, and loads again whenever Application.persistentDataPath differs from the
 * folder it last loaded. Each value starts with a type letter, so a typed getter asked for a key
 * of another type, such as GetFloat on a key written by SetInt, returns its default instead of
 * misreading it. SetInt, SetFloat, SetString and a successful DeleteKey rewrite the whole file
 * through Save. A failed read or write only logs a warning, and the values in memory stay in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The PlayerPrefs API, kept in a file in the persistent data folder. Every change is written at
/// once, so values survive a killed program. The file is read again when the folder changes.
/// </summary>
public static class PlayerPrefs2
{
    /// <summary>
    /// JsonUtility does not serialize a Dictionary, so the pairs are stored as two parallel lists
    /// that match by index.
    /// </summary>
    [Serializable]
    class Data
    {
        public List<string> keys = new List<string>();
        public List<string> values = new List<string>(); // type letter, colon, value: "i:1", "f:0.5", "s:text"
    }

    const string fileName = "PlayerPrefs2.json";
    static Dictionary<string, string> prefs = new Dictionary<string, string>();
    static string loadedPath;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, fileName); } }

    static Dictionary<string, string> Prefs
    {
        get
        {
            // loadedPath starts as null, so the first access always loads, and a changed folder
            // loads that folder's file instead.
            if (loadedPath != Application.persistentDataPath)
            {
                loadedPath = Application.persistentDataPath;
                // A new dictionary is made before reading, so a missing or unreadable file leaves
                // no values from the previous folder.
                prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    try
                    {
                        Data data = JsonUtility.FromJson<Data>(File.ReadAllText(FilePath));
                        // The loop stops at the shorter list, so lists of unequal length lose only
                        // the unmatched tail, and a repeated key keeps its last value.
                        for (int i = 0; data != null && i < data.keys.Count && i < data.values.Count; i++)
                        {
                            prefs[data.keys[i]] = data.values[i];
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs2 could not read " + FilePath + ": " + e.Message);
                    }
                }
            }
            return prefs;
        }
    }

    static bool TryGet(string key, char type, out string value)
    {
        string stored;
        value = null;
        // A stored value needs at least the type letter and colon: "i:" passes this check and
        // yields an empty string, which GetInt then fails to parse and so returns the default.
        if (key == null || !Prefs.TryGetValue(key, out stored) || stored.Length < 2 || stored[0] != type)
        {
            return false;
        }
        value = stored.Substring(2);
        return true;
    }

    static void Set(string key, char type, string value)
    {
        Prefs[key] = type + ":" + value;
        Save();
    }

    public static int GetInt(string key, int defaultValue)
    {
        string s;
        int value;
        // With the invariant culture, a value written in one locale parses in any other.
        return TryGet(key, 'i', out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        string s;
        float value;
        return TryGet(key, 'f', out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        // "R" writes enough digits to parse back to the same float, and the invariant culture
        // always writes the decimal point as '.'.
        Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static string GetString(string key, string defaultValue)
    {
        string s;
        return TryGet(key, 's', out s) ? s : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        // A null value is stored as "", so a later GetString returns "" and not its default.
        Set(key, 's', value ?? string.Empty);
    }

    public static bool HasKey(string key)
    {
        // True for a key of any type, even one that a particular typed getter treats as missing.
        return key != null && Prefs.ContainsKey(key);
    }

    public static void DeleteKey(string key)
    {
        if (key != null && Prefs.Remove(key))
        {
            Save();
        }
    }

    /// <summary>
    /// Writes every value to the file.
    /// </summary>
    public static void Save()
    {
        // The file is rebuilt from the whole dictionary on every save; reading through Prefs first
        // loads the current folder's file if the folder has changed.
        Data data = new Data();
        foreach (KeyValuePair<string, string> pair in Prefs)
        {
            data.keys.Add(pair.Key);
            data.values.Add(pair.Value);
        }
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonUtility.ToJson(data));
        }
        catch (Exception e)
        {
            Debug.LogWarning("PlayerPrefs2 could not write " + FilePath + ": " + e.Message);
        }
    }
}
