// Stand-in for Easy Save 2 (ES2 and ES2Settings): Save, Load, Exists and Delete on "file?tag=name"
// paths. Each save file is a plain JSON object of tag -> value; a relative file name is taken
// under Application.persistentDataPath, an absolute one as it is. With settings.encrypt a value is
// stored scrambled with the password, and it loads only with encrypt set (and the same password);
// a plain value does not load with encrypt set.
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class ES2Settings
{
    public bool encrypt;
    public string encryptionPassword = "";
}

public static class ES2
{
    const string EncryptedPrefix = "ES2ENC:";
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

    public static void Save<T>(T data, string path) { Save(data, path, null); }

    public static void Save<T>(T data, string path, ES2Settings settings)
    {
        string file, tag;
        Parse(path, out file, out tag);
        if (tag == null) throw new ArgumentException("ES2.Save needs a ?tag= in the path: " + path);
        JsonNode value = JsonSerializer.SerializeToNode(data, options);
        if (settings != null && settings.encrypt)
            value = JsonValue.Create(EncryptedPrefix + Convert.ToBase64String(Scramble(Encoding.UTF8.GetBytes(value == null ? "null" : value.ToJsonString()), settings.encryptionPassword)));
        JsonObject store = Read(file) ?? new JsonObject();
        store[tag] = value;
        string dir = Path.GetDirectoryName(file);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(file, store.ToJsonString(options));
    }

    public static T Load<T>(string path) { return Load<T>(path, null); }

    public static T Load<T>(string path, ES2Settings settings)
    {
        string file, tag;
        Parse(path, out file, out tag);
        if (tag == null) throw new ArgumentException("ES2.Load needs a ?tag= in the path: " + path);
        JsonObject store = Read(file);
        if (store == null) throw new FileNotFoundException("ES2: no save file " + file);
        JsonNode value;
        if (!store.TryGetPropertyValue(tag, out value)) throw new InvalidOperationException("ES2: no tag '" + tag + "' in " + file);
        bool encrypted = value is JsonValue && value.GetValueKind() == JsonValueKind.String && value.GetValue<string>().StartsWith(EncryptedPrefix);
        bool wantEncrypted = settings != null && settings.encrypt;
        if (encrypted != wantEncrypted)
            throw new InvalidOperationException("ES2: tag '" + tag + "' in " + file + (encrypted ? " is encrypted" : " is not encrypted"));
        if (encrypted)
        {
            byte[] raw = Convert.FromBase64String(value.GetValue<string>().Substring(EncryptedPrefix.Length));
            value = JsonNode.Parse(Encoding.UTF8.GetString(Scramble(raw, settings.encryptionPassword)));
        }
        return value == null ? default(T) : value.Deserialize<T>(options);
    }

    /// <summary>With a tag: whether that tag is in the file. Without: whether the file is there.</summary>
    public static bool Exists(string path) { return Exists(path, null); }

    public static bool Exists(string path, ES2Settings settings)
    {
        string file, tag;
        Parse(path, out file, out tag);
        if (tag == null) return File.Exists(file);
        JsonObject store = Read(file);
        return store != null && store.ContainsKey(tag);
    }

    /// <summary>Deletes the whole file, or only the tag when the path names one.</summary>
    public static void Delete(string path)
    {
        string file, tag;
        Parse(path, out file, out tag);
        if (tag == null)
        {
            if (File.Exists(file)) File.Delete(file);
            return;
        }
        JsonObject store = Read(file);
        if (store != null && store.Remove(tag)) File.WriteAllText(file, store.ToJsonString(options));
    }

    // "file?tag=name&other=..." -> full file path and tag (null when there is none).
    static void Parse(string path, out string file, out string tag)
    {
        tag = null;
        int q = path.IndexOf('?');
        file = q < 0 ? path : path.Substring(0, q);
        if (q >= 0)
            foreach (string part in path.Substring(q + 1).Split('&'))
                if (part.StartsWith("tag=")) tag = part.Substring(4);
        if (!Path.IsPathRooted(file)) file = Path.Combine(Application.persistentDataPath, file);
    }

    // The file's tags, or null when there is no readable file.
    static JsonObject Read(string file)
    {
        if (!File.Exists(file)) return null;
        try { return JsonNode.Parse(File.ReadAllText(file)) as JsonObject; }
        catch (JsonException) { return null; }
    }

    static byte[] Scramble(byte[] data, string password)
    {
        byte[] key = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(password) ? "ES2" : password);
        byte[] result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ key[i % key.Length]);
        return result;
    }
}
