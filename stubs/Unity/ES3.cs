// Stand-in for the Easy Save 3 save system (global class ES3): every key lives in one JSON file,
// SaveFile.es3 under Application.persistentDataPath, rewritten on every Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES3
{
    const string FileName = "SaveFile.es3";

    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, FileName);

    /// <summary>The file as it is on disk now (the file is small; read on every call, so nothing goes stale).</summary>
    static JsonObject ReadAll()
    {
        string path = FilePath;
        if (!File.Exists(path)) return new JsonObject();
        string json = File.ReadAllText(path);
        if (string.IsNullOrWhiteSpace(json)) return new JsonObject();
        return JsonNode.Parse(json) as JsonObject ?? new JsonObject();
    }

    public static bool KeyExists(string key)
    {
        return ReadAll().ContainsKey(key);
    }

    public static void Save<T>(string key, T value)
    {
        JsonObject all = ReadAll();
        all[key] = JsonSerializer.SerializeToNode(value, options);
        string path = FilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string temp = path + ".tmp";
        File.WriteAllText(temp, all.ToJsonString(options));
        File.Move(temp, path, true);
    }

    /// <summary>Throws KeyNotFoundException for a key that was never saved, as the real one does.</summary>
    public static T Load<T>(string key)
    {
        JsonObject all = ReadAll();
        if (!all.TryGetPropertyValue(key, out JsonNode node))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + FileName + "\".");
        if (node == null) return default(T);
        return node.Deserialize<T>(options);
    }
}
