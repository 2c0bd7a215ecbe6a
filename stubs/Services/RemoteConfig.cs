// Stand-in for Unity Remote Config: settings the host sets, returned by the next fetch.
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Unity.Services.RemoteConfig
{
    public class RuntimeConfig
    {
        readonly Dictionary<string, JToken> values;

        internal RuntimeConfig(Dictionary<string, JToken> values)
        {
            this.values = values;
        }

        bool HasKey(string key)
        {
            return key != null && values.ContainsKey(key);
        }

        public string GetJson(string key, string defaultValue = "")
        {
            return HasKey(key) ? Text(values[key]) : defaultValue;
        }

        static string Text(JToken token)
        {
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
    }

    public class RemoteConfigService
    {
        public static RemoteConfigService Instance { get; } = new RemoteConfigService();

        readonly Dictionary<string, JToken> values = new Dictionary<string, JToken>();

        public RuntimeConfig appConfig { get; private set; }

        /// <summary>
        /// Both attribute arguments are ignored; Unity Remote Config sends them so campaign rules
        /// can choose the values returned.
        /// </summary>
        public async Task<RuntimeConfig> FetchConfigsAsync<TUser, TApp>(TUser userAttributes, TApp appAttributes)
        {
            await Task.Yield();
            appConfig = new RuntimeConfig(new Dictionary<string, JToken>(values));
            return appConfig;
        }

        // Host hook: the value is JSON text, e.g. "{\"a\":1}" or "\"text\"".
        public void SetConfigValue(string key, string json)
        {
            values[key] = JToken.Parse(json);
        }

        public static void Reset()
        {
            Instance.values.Clear();
            Instance.appConfig = null;
        }
    }
}
