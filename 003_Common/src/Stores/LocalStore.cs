using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common.Stores;

/// <summary>
/// Values by key, each with its expiry, in one JSON file in the user's local application data
/// folder that every program using Common shares. The file is read on every call, so what
/// another program stored is seen; calls may come from any thread.
/// </summary>
public class LocalStore
{
    private static readonly Lazy<LocalStore> Lazy = new(() => new LocalStore());

    private static readonly string FilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CommonControls", "LocalStore.json");

    private readonly object _lock = new();

    private LocalStore()
    {
    }

    public static LocalStore Instance => Lazy.Value;

    private class Entry
    {
        public JToken Value { get; set; }

        /// <summary>UTC; null never expires.</summary>
        public DateTime? ExpiresAt { get; set; }
    }

    public void Set<T>(string key, T value, TimeSpan expiry)
    {
        lock (this._lock)
        {
            var entries = Load();
            entries[key] = new Entry { Value = JToken.FromObject(value), ExpiresAt = DateTime.UtcNow + expiry };
            Save(entries);
        }
    }

    /// <summary>
    /// Takes the stored value unless it is missing or expired, else create(); applies update to
    /// it, stores it and returns it. A stored value keeps its expiry; a created one has none.
    /// </summary>
    public T GetOrCreate<T>(string key, Func<T> create, Action<T> update)
    {
        lock (this._lock)
        {
            var entries = Load();
            var stored = entries.TryGetValue(key, out var entry) && !(entry.ExpiresAt <= DateTime.UtcNow);
            var value = stored ? entry.Value.ToObject<T>() : create();
            update(value);
            entries[key] = new Entry { Value = JToken.FromObject(value), ExpiresAt = stored ? entry.ExpiresAt : null };
            Save(entries);
            return value;
        }
    }

    private static Dictionary<string, Entry> Load() =>
        File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(
                  File.ReadAllText(FilePath), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new()
            : new();

    private static void Save(Dictionary<string, Entry> entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries, Formatting.Indented));
    }
}
