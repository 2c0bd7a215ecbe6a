// Stand-in for Unity Cloud Save: per-player key/value data kept in memory as JSON text.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Services.Authentication;
using Unity.Services.CloudSave.Models;
using Unity.Services.Core;

namespace Unity.Services.CloudSave.Models
{
    public class ItemValue
    {
        readonly string json;

        internal ItemValue(string json)
        {
            this.json = json;
        }

        public string GetAsString()
        {
            var token = JToken.Parse(json);
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
    }

    public class Item
    {
        public ItemValue Value { get; set; }
    }
}

namespace Unity.Services.CloudSave
{
    public class CloudSaveException : RequestFailedException
    {
        public CloudSaveException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public class PlayerDataService
    {
        readonly Dictionary<string, Dictionary<string, string>> players = new Dictionary<string, Dictionary<string, string>>();

        public async Task SaveAsync(IDictionary<string, object> data)
        {
            await Task.Yield();
            var store = Store();
            foreach (var pair in data)
            {
                // Any key is stored as given; Unity Cloud Save rejects keys whose characters or
                // length fall outside its rules.
                store[pair.Key] = JsonConvert.SerializeObject(pair.Value);
            }
        }

        // Only keys that exist come back; null keys loads everything.
        public async Task<Dictionary<string, Item>> LoadAsync(ISet<string> keys)
        {
            await Task.Yield();
            var store = Store();
            var result = new Dictionary<string, Item>();
            foreach (string key in keys ?? (IEnumerable<string>)store.Keys.ToList())
            {
                if (key != null && store.TryGetValue(key, out string json))
                {
                    result[key] = new Item { Value = new ItemValue(json) };
                }
            }
            return result;
        }

        internal void Clear()
        {
            players.Clear();
        }

        Dictionary<string, string> Store()
        {
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                throw new CloudSaveException(401, "Player is not signed in.");
            }
            string id = AuthenticationService.Instance.PlayerId;
            if (!players.TryGetValue(id, out Dictionary<string, string> store))
            {
                store = new Dictionary<string, string>();
                players[id] = store;
            }
            return store;
        }
    }

    public class CloudSaveData
    {
        public PlayerDataService Player { get; } = new PlayerDataService();
    }

    public class CloudSaveService
    {
        public static CloudSaveService Instance { get; } = new CloudSaveService();

        public CloudSaveData Data { get; } = new CloudSaveData();

        public static void Reset()
        {
            Instance.Data.Player.Clear();
        }
    }
}
