// Stand-in for Unity Lobby service: lobbies kept in memory for this process.
using System;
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
        public string Id { get; set; }

        public Player(string id = null)
        {
            Id = id;
        }
    }

    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public,
            Member,
            Private
        }

        public VisibilityOptions Visibility { get; private set; }
        public string Value { get; private set; }

        public DataObject(VisibilityOptions visibility, string value)
        {
            Visibility = visibility;
            Value = value;
        }
    }

    public class Lobby
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string LobbyCode { get; set; }
        public string HostId { get; set; }
        public int MaxPlayers { get; set; }
        public int AvailableSlots { get; set; }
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

    public class QueryLobbiesOptions
    {
        public int Count { get; set; }
    }

    public class LobbyServiceException : RequestFailedException
    {
        public LobbyServiceException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public class LobbyService
    {
        const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        public static LobbyService Instance { get; } = new LobbyService();

        readonly List<Lobby> lobbies = new List<Lobby>();
        readonly Random random = new Random();

        public async Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null)
        {
            await Task.Yield();
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                throw new LobbyServiceException(401, "Cannot create a lobby: the player is not signed in.");
            }
            if (string.IsNullOrEmpty(lobbyName))
            {
                throw new LobbyServiceException(400, "Lobby name cannot be empty.");
            }
            if (maxPlayers < 1 || maxPlayers > 100)
            {
                throw new LobbyServiceException(400, "maxPlayers must be between 1 and 100.");
            }

            var players = new List<Player> { new Player(AuthenticationService.Instance.PlayerId) };
            var lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"),
                Name = lobbyName,
                LobbyCode = NewLobbyCode(),
                HostId = AuthenticationService.Instance.PlayerId,
                MaxPlayers = maxPlayers,
                AvailableSlots = maxPlayers - players.Count,
                IsPrivate = options != null && options.IsPrivate,
                Players = players,
                Data = options != null && options.Data != null
                    ? new Dictionary<string, DataObject>(options.Data)
                    : new Dictionary<string, DataObject>()
            };
            lobbies.Add(lobby);
            return lobby;
        }

        public async Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options = null)
        {
            await Task.Yield();
            IEnumerable<Lobby> found = lobbies.Where(l => !l.IsPrivate);
            if (options != null && options.Count > 0)
            {
                found = found.Take(options.Count);
            }
            return new QueryResponse { Results = found.ToList() };
        }

        public static void Reset()
        {
            Instance.lobbies.Clear();
        }

        string NewLobbyCode()
        {
            string code;
            do
            {
                var chars = new char[6];
                for (int i = 0; i < chars.Length; i++)
                {
                    chars[i] = CodeChars[random.Next(CodeChars.Length)];
                }
                code = new string(chars);
            }
            while (lobbies.Any(l => l.LobbyCode == code));
            return code;
        }
    }
}
