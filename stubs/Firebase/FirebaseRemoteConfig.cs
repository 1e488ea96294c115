// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): defaults, a fetch from the "server" (a JSON file the host names), activation, and typed values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using StandInSupport;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        // null for a key that is neither a default nor activated: every typed value is then empty.
        readonly string value;

        internal ConfigValue(string value)
        {
            this.value = value;
        }

        public string StringValue => value ?? "";

        public long LongValue
        {
            get
            {
                long l;
                if (long.TryParse(StringValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    return l;
                }
                return (long)DoubleValue;
            }
        }

        public double DoubleValue
        {
            get
            {
                string s = StringValue.Trim();
                if (s.Length == 0)
                {
                    return 0;
                }
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d;
                }
                throw new FormatException("remote config value \"" + s + "\" is not a number");
            }
        }

        public bool BooleanValue
        {
            get
            {
                string s = StringValue.Trim().ToLowerInvariant();
                if (s == "true" || s == "1")
                {
                    return true;
                }
                if (s == "false" || s == "0" || s.Length == 0)
                {
                    return false;
                }
                throw new FormatException("remote config value \"" + s + "\" is not a boolean");
            }
        }
    }

    public static class FirebaseRemoteConfig
    {
        // Host side (not Firebase's API): the "server" — a JSON file with one object of key -> value
        // (strings, numbers or booleans), read at each fetch. null: the server has no values.
        // Host.Reset sets it back to null with the other outside-world settings.
        public static string HostConfigFile { get; set; }

        static FirebaseRemoteConfig()
        {
            Host.Resetting += () => HostConfigFile = null;
        }

        // What the SDK holds during one app run.
        sealed class ConfigState
        {
            internal Dictionary<string, string> defaults = new Dictionary<string, string>();
            internal Dictionary<string, string> active = new Dictionary<string, string>();
            internal Dictionary<string, string> fetched;      // fetched and not activated yet
            internal Dictionary<string, string> lastFetch;    // the last fetch's values, for the cache
            internal DateTime lastFetchTime;
        }

        static ConfigState State => SdkRunner.State<ConfigState>();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> pair in defaults)
            {
                values[pair.Key] = AsString(pair.Value);
            }
            State.defaults = values;
            Host.Print("[firebase] remote config defaults " + values.Count);
        }

        // Fetched values wait for ActivateFetched before GetValue serves them. Within
        // cacheExpiration of the last good fetch the server is not asked again.
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            ConfigState state = State;
            if (state.lastFetch != null && DateTime.UtcNow - state.lastFetchTime < cacheExpiration)
            {
                state.fetched = state.lastFetch;
                Host.Print("[firebase] remote config fetched " + state.fetched.Count + " values (cached)");
                return Task.CompletedTask;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Host.Print("[firebase] remote config fetch failed: no network");
                return Task.FromException(new InvalidOperationException("remote config fetch failed: no network"));
            }
            Dictionary<string, string> values;
            try
            {
                values = ReadServer();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is InvalidDataException)
            {
                Host.Print("[firebase] remote config fetch failed: " + e.Message);
                return Task.FromException(e);
            }
            state.fetched = values;
            state.lastFetch = values;
            state.lastFetchTime = DateTime.UtcNow;
            Host.Print("[firebase] remote config fetched " + values.Count + " values");
            return Task.CompletedTask;
        }

        // Makes the last fetched values the active ones; false when there was nothing new to activate.
        public static bool ActivateFetched()
        {
            ConfigState state = State;
            if (state.fetched == null)
            {
                Host.Print("[firebase] remote config activate: nothing fetched");
                return false;
            }
            state.active = state.fetched;
            state.fetched = null;
            Host.Print("[firebase] remote config activated " + state.active.Count + " values");
            return true;
        }

        // Every key with a value: the defaults and the activated ones.
        public static IEnumerable<string> Keys
        {
            get
            {
                ConfigState state = State;
                return state.defaults.Keys.Union(state.active.Keys).ToList();
            }
        }

        // The activated value, else the default, else an empty value.
        public static ConfigValue GetValue(string key)
        {
            ConfigState state = State;
            string value;
            if (state.active.TryGetValue(key, out value) || state.defaults.TryGetValue(key, out value))
            {
                return new ConfigValue(value);
            }
            return new ConfigValue(null);
        }

        static Dictionary<string, string> ReadServer()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (HostConfigFile == null)
            {
                return values;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(HostConfigFile)))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new InvalidDataException(HostConfigFile + " is not a JSON object");
                }
                foreach (JsonProperty property in doc.RootElement.EnumerateObject())
                {
                    JsonElement v = property.Value;
                    switch (v.ValueKind)
                    {
                        case JsonValueKind.String: values[property.Name] = v.GetString(); break;
                        case JsonValueKind.True: values[property.Name] = "true"; break;
                        case JsonValueKind.False: values[property.Name] = "false"; break;
                        case JsonValueKind.Null: values[property.Name] = ""; break;
                        default: values[property.Name] = v.GetRawText(); break;
                    }
                }
            }
            return values;
        }

        static string AsString(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }
}
