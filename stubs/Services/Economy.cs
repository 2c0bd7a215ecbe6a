// Stand-in for Unity Economy: the item catalog and player inventories kept in memory, the inventory read in pages of 20 by default; the host loads both.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Economy.Model;

namespace Unity.Services.Economy.Model
{
    public class JsonDeserializable
    {
        readonly JToken token;

        internal JsonDeserializable(JToken token)
        {
            this.token = token;
        }

        public T GetAs<T>()
        {
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
        }
    }

    public class InventoryItemDefinition
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public JsonDeserializable CustomDataDeserializable { get; set; }
    }

    public class PlayersInventoryItem
    {
        public string InventoryItemId { get; set; }
    }

    public class GetInventoryResult
    {
        internal Func<int, Task<GetInventoryResult>> next;

        public List<PlayersInventoryItem> PlayersInventoryItems { get; set; }
        public bool HasNext;

        // The next page only, or null when there is none.
        public async Task<GetInventoryResult> GetNextAsync(int itemsPerFetch = 20)
        {
            return HasNext ? await next(itemsPerFetch) : null;
        }
    }
}

namespace Unity.Services.Economy
{
    public class EconomyException : RequestFailedException
    {
        public EconomyException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public class EconomyConfiguration
    {
        readonly List<InventoryItemDefinition> items = new List<InventoryItemDefinition>();

        /// <summary>
        /// Reads the host-loaded catalog at once; in Unity Economy these getters read the
        /// configuration cached by SyncConfigurationAsync, which must run first.
        /// </summary>
        public InventoryItemDefinition GetInventoryItem(string id)
        {
            return items.FirstOrDefault(i => i.Id == id);
        }

        public List<InventoryItemDefinition> GetInventoryItems()
        {
            return new List<InventoryItemDefinition>(items);
        }

        // Host hook: replaces the catalog with a JSON array of { "id", "name", "customData" }.
        public void LoadCatalogJson(string json)
        {
            var loaded = new List<InventoryItemDefinition>();
            foreach (JObject entry in JArray.Parse(json))
            {
                string id = (string)entry.GetValue("id", StringComparison.OrdinalIgnoreCase);
                loaded.Add(new InventoryItemDefinition
                {
                    Id = id,
                    Name = (string)entry.GetValue("name", StringComparison.OrdinalIgnoreCase),
                    CustomDataDeserializable = new JsonDeserializable(entry.GetValue("customData", StringComparison.OrdinalIgnoreCase))
                });
            }
            items.Clear();
            items.AddRange(loaded);
        }

        internal void Clear()
        {
            items.Clear();
        }
    }

    public class EconomyPlayerInventory
    {
        readonly Dictionary<string, List<PlayersInventoryItem>> inventories = new Dictionary<string, List<PlayersInventoryItem>>();

        public Task<GetInventoryResult> GetInventoryAsync()
        {
            // Always 20 per page and no options; Unity Economy's GetInventoryAsync also takes
            // options that filter by item ids and set the page size.
            return GetPageAsync(0, 20);
        }

        async Task<GetInventoryResult> GetPageAsync(int start, int count)
        {
            await Task.Yield();
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                throw new EconomyException(401, "Cannot read the inventory: the player is not signed in.");
            }
            inventories.TryGetValue(AuthenticationService.Instance.PlayerId, out List<PlayersInventoryItem> items);
            items = items ?? new List<PlayersInventoryItem>();
            return new GetInventoryResult
            {
                PlayersInventoryItems = items.Skip(start).Take(count).ToList(),
                HasNext = start + count < items.Count,
                next = n => GetPageAsync(start + count, n)
            };
        }

        // Host hook: the player's owned items; each id must be in the catalog.
        public void SetInventory(string playerId, IEnumerable<string> inventoryItemIds)
        {
            var items = new List<PlayersInventoryItem>();
            foreach (string id in inventoryItemIds)
            {
                items.Add(new PlayersInventoryItem { InventoryItemId = id });
            }
            inventories[playerId] = items;
        }

        internal void Clear()
        {
            inventories.Clear();
        }
    }

    public class EconomyService
    {
        public static EconomyService Instance { get; } = new EconomyService();

        public EconomyConfiguration Configuration { get; } = new EconomyConfiguration();
        public EconomyPlayerInventory PlayerInventory { get; } = new EconomyPlayerInventory();

        public static void Reset()
        {
            Instance.Configuration.Clear();
            Instance.PlayerInventory.Clear();
        }
    }
}
