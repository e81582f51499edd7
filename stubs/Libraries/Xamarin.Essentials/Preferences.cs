// Stand-in for Xamarin.Essentials.Preferences: key/value settings kept as one JSON file in the
// device's data folder, read on every call so a restarted app (or another process) sees them.
using System;
using System.IO;
using DeviceStandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Xamarin.Essentials keeps preferences in the platform's own store and offers overloads with a
    /// sharedName argument for separate stores. This stub writes a single JSON file and has no
    /// sharedName overloads.
    /// </summary>
    public static class Preferences
    {
        static readonly object Gate = new object();
        static string FilePath => Path.Combine(DeviceState.Current.DataDir, "preferences.json");

        static JObject Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        static void Save(JObject values)
        {
            var path = FilePath;
            var temp = path + ".tmp";
            File.WriteAllText(temp, values.ToString(Formatting.Indented));
            File.Move(temp, path, overwrite: true);
        }

        static T Read<T>(string key, T defaultValue)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (Gate)
                return Load().TryGetValue(key, out var token) && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
        }

        static void Write(string key, JToken value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (Gate)
            {
                var values = Load();
                if (value == null) values.Remove(key); else values[key] = value;
                Save(values);
            }
        }

        public static bool ContainsKey(string key) { lock (Gate) return Load().ContainsKey(key); }
        public static void Remove(string key) => Write(key, null);
        public static void Clear() { lock (Gate) Save(new JObject()); }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static long Get(string key, long defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);
        public static float Get(string key, float defaultValue) => Read(key, defaultValue);
        // DateTime is kept as its 64-bit binary form (DateTime.ToBinary), as the library documents.
        public static DateTime Get(string key, DateTime defaultValue) => DateTime.FromBinary(Read(key, defaultValue.ToBinary()));

        // A null string removes the key.
        public static void Set(string key, string value) => Write(key, value == null ? null : new JValue(value));
        public static void Set(string key, bool value) => Write(key, new JValue(value));
        public static void Set(string key, int value) => Write(key, new JValue(value));
        public static void Set(string key, long value) => Write(key, new JValue(value));
        public static void Set(string key, double value) => Write(key, new JValue(value));
        public static void Set(string key, float value) => Write(key, new JValue(value));
        public static void Set(string key, DateTime value) => Write(key, new JValue(value.ToBinary()));
    }
}
