using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Settings kept in their own file (FileBasedPrefs.json in the app's data folder) rather than in
/// PlayerPrefs, so that they survive PlayerPrefs.DeleteAll, which sign-up and login run: the push
/// token and the device id.
/// </summary>
public static class FileBasedPrefs
{
    private const string FILE_NAME = "FileBasedPrefs.json";

    private static string FilePath => Path.Combine(Application.persistentDataPath, FILE_NAME);

    public static string GetString(string key, string defaultValue = "")
    {
        var data = Load();
        return data.TryGetValue(key, out var value) && value != null ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        var data = Load();
        data[key] = value;
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    /// <summary>
    /// Reads the file on every call, so a change of the data folder is followed. A missing or
    /// unreadable file counts as empty.
    /// </summary>
    private static Dictionary<string, string> Load()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                       ?? new Dictionary<string, string>();
            }
        }
        catch (JsonException e)
        {
            Debug.LogWarning("FileBasedPrefs unreadable: " + e.Message);
        }
        catch (IOException e)
        {
            Debug.LogWarning("FileBasedPrefs unreadable: " + e.Message);
        }
        return new Dictionary<string, string>();
    }
}
