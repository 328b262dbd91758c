/*
 * Stores string settings through PlayerPrefs2, splitting any value longer than 8000 characters
 * into numbered chunk keys. The original key then holds a marker: the "[I2split]" prefix followed
 * by the chunk count. Reading follows that marker to join the chunks back in order, and deleting
 * removes the chunks before the main key. Errors are logged rather than thrown, and a failed read
 * returns the caller's default.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public class I2CustomPersistentStorage : I2BasePersistentStorage
    {
        public override void SetSetting_String(string key, string value)
        {
            try
            {
                int length = value.Length;
                int chunkSize = 8000;
                if (length <= chunkSize)
                {
                    PlayerPrefs2.SetString(key, value);
                    return;
                }
                // For example, 20000 characters gives 3 chunks of 8000, 8000 and 4000 characters,
                // stored under "[I2split]0key", "[I2split]1key" and "[I2split]2key".
                int chunkCount = Mathf.CeilToInt((float)length / chunkSize);
                for (int i = 0; i < chunkCount; i++)
                {
                    int chunkStart = chunkSize * i;
                    PlayerPrefs2.SetString(string.Format("{0}{1}{2}", "[I2split]", i, key), value.Substring(chunkStart, Mathf.Min(chunkSize, length - chunkStart)));
                }
                // The marker is the prefix followed by the count, such as "[I2split]3", which the
                // reader parses back to find the chunk keys.
                PlayerPrefs2.SetString(key, "[I2split]" + chunkCount);
            }
            catch (Exception)
            {
                Debug.LogError("Error saving PlayerPrefs2 " + key);
            }
        }

        public override string GetSetting_String(string key, string defaultValue)
        {
            try
            {
                string text = PlayerPrefs2.GetString(key, defaultValue);
                if (!string.IsNullOrEmpty(text) && text.StartsWith("[I2split]"))
                {
                    // If the text after the prefix is not a number, int.Parse throws and the catch
                    // returns defaultValue.
                    int chunkCount = int.Parse(text.Substring("[I2split]".Length));
                    text = "";
                    for (int i = 0; i < chunkCount; i++)
                    {
                        // An absent chunk is read as an empty string, so the joined text comes
                        // back shorter instead of failing.
                        text += PlayerPrefs2.GetString(string.Format("{0}{1}{2}", "[I2split]", i, key), "");
                    }
                }
                return text;
            }
            catch (Exception)
            {
                Debug.LogError("Error loading PlayerPrefs2 " + key);
                return defaultValue;
            }
        }

        public override void DeleteSetting(string key)
        {
            try
            {
                // With a null default, an absent key skips chunk removal and goes straight to
                // DeleteKey.
                string storedValue = PlayerPrefs2.GetString(key, null);
                if (!string.IsNullOrEmpty(storedValue) && storedValue.StartsWith("[I2split]"))
                {
                    int chunkCount = int.Parse(storedValue.Substring("[I2split]".Length));
                    for (int i = 0; i < chunkCount; i++)
                    {
                        PlayerPrefs2.DeleteKey(string.Format("{0}{1}{2}", "[I2split]", i, key));
                    }
                }
                PlayerPrefs2.DeleteKey(key);
            }
            catch (Exception)
            {
                Debug.LogError("Error deleting PlayerPrefs2 " + key);
            }
        }

        public override void ForceSaveSettings()
        {
            PlayerPrefs2.Save();
        }

        public override bool HasSetting(string key)
        {
            // Only the main key is checked, and it exists for both plain and split values.
            return PlayerPrefs2.HasKey(key);
        }
    }
}
