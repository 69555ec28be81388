/*
 * Keeps key/value strings from a JSON file in a static dictionary that the first Get fills, and
 * every later Get reads only from that dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 配置读取: StreamingAssets/settings.json, read once on first use.
/// The file is {"entries":[{"key":"...","value":"..."}]}; a missing file or key gives the default.
/// </summary>
public static class AppSettings
{
    [Serializable]
    public class Entry
    {
        public string key;
        public string value;
    }

    [Serializable]
    public class SettingsFile
    {
        public List<Entry> entries = new List<Entry>();
    }

    private static Dictionary<string, string> _values;

    public static string Get(string key, string defaultValue)
    {
        if (_values == null)
        {
            Load();
        }
        string value;
        return _values.TryGetValue(key, out value) ? value : defaultValue;
    }

    private static void Load()
    {
        // The map is created before the read, so an absent, empty or unreadable file still leaves
        // a non-null map. Load then never runs again, and every Get returns its default.
        _values = new Dictionary<string, string>();
        string path = Application.streamingAssetsPath + "/settings.json";
        try
        {
            if (!File.Exists(path))
            {
                return;
            }
            SettingsFile file = JsonUtility.FromJson<SettingsFile>(File.ReadAllText(path));
            if (file == null || file.entries == null)
            {
                return;
            }
            foreach (Entry entry in file.entries)
            {
                if (!string.IsNullOrEmpty(entry.key) && entry.value != null)
                {
                    // A repeated key keeps the value of its last entry. Entries with an empty key
                    // or a null value were skipped above.
                    _values[entry.key] = entry.value;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("settings.json: " + e.Message);
        }
    }
}
