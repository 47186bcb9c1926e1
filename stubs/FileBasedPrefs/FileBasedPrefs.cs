// Stand-in for the FileBasedPlayerPrefs library (not available here): typed key-value store saved as JSON under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

public static class FileBasedPrefs
{
    private const string FileName = "saveData.txt";

    private static readonly JsonSerializerOptions _json = new JsonSerializerOptions
    {
        WriteIndented = true,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };

    private static SaveData _data;
    private static string _loadedFrom;

    private sealed class SaveData
    {
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, bool> Bools { get; set; } = new Dictionary<string, bool>();
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value;
        return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetString(string key, string value = "")
    {
        Data.Strings[key] = value;
        Save();
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value = 0)
    {
        Data.Ints[key] = value;
        Save();
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        return Data.Floats.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value = 0f)
    {
        Data.Floats[key] = value;
        Save();
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        bool value;
        return Data.Bools.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetBool(string key, bool value = false)
    {
        Data.Bools[key] = value;
        Save();
    }

    public static bool HasKey(string key)
    {
        SaveData d = Data;
        return d.Strings.ContainsKey(key) || d.Ints.ContainsKey(key) || d.Floats.ContainsKey(key) || d.Bools.ContainsKey(key);
    }

    public static void DeleteKey(string key)
    {
        SaveData d = Data;
        d.Strings.Remove(key);
        d.Ints.Remove(key);
        d.Floats.Remove(key);
        d.Bools.Remove(key);
        Save();
    }

    public static void DeleteAll()
    {
        _data = new SaveData();
        _loadedFrom = FilePath();
        Save();
    }

    internal static void ResetState()
    {
        _data = null;
        _loadedFrom = null;
    }

    private static SaveData Data
    {
        get
        {
            string path = FilePath();
            if (_data == null || path != _loadedFrom)
            {
                _data = path != null && File.Exists(path)
                    ? JsonSerializer.Deserialize<SaveData>(File.ReadAllText(path), _json) ?? new SaveData()
                    : new SaveData();
                _loadedFrom = path;
            }
            return _data;
        }
    }

    private static string FilePath()
    {
        string folder = Application.persistentDataPath;
        return string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, FileName);
    }

    private static void Save()
    {
        string path = _loadedFrom;
        if (path == null)
        {
            return;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonSerializer.Serialize(_data, _json));
    }
}
