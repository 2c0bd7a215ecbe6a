// Stand-in for Unity Lobby service: lobbies kept in memory for this process.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies.Models
{
    public class Player
    {
    }

    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public,
        }

        public string Value { get; private set; }

        /// <summary>
        /// The visibility is dropped; Unity Lobby's DataObject keeps it to decide which players can
        /// read the value.
        /// </summary>
        public DataObject(VisibilityOptions visibility, string value)
        {
            Value = value;
        }
    }

    public class Lobby
    {
        public string Name { get; set; }
        public int MaxPlayers { get; set; }
        public bool IsPrivate { get; set; }
        public List<Player> Players { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; set; }
    }
}

namespace Unity.Services.Lobbies
{
    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class LobbyServiceException : RequestFailedException
    {
        public LobbyServiceException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();

        readonly List<Lobby> lobbies = new List<Lobby>();

        public async Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null)
        {
            await Task.Yield();
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                throw new LobbyServiceException(401, "Cannot create a lobby: the player is not signed in.");
            }

            // The creator is a Player with no id or data; in Unity Lobby that entry carries the
            // creator's player id.
            var players = new List<Player> { new Player() };
            var lobby = new Lobby
            {
                Name = lobbyName,
                MaxPlayers = maxPlayers,
                IsPrivate = options != null && options.IsPrivate,
                Players = players,
                Data = options != null && options.Data != null
                    ? new Dictionary<string, DataObject>(options.Data)
                    : new Dictionary<string, DataObject>()
            };
            lobbies.Add(lobby);
            return lobby;
        }

        public async Task<QueryResponse> QueryLobbiesAsync()
        {
            await Task.Yield();
            IEnumerable<Lobby> found = lobbies.Where(l => !l.IsPrivate);
            return new QueryResponse { Results = found.ToList() };
        }

        public static void Reset()
        {
            Instance.lobbies.Clear();
        }
    }
}
