// Stand-in for Unity Authentication: username/password accounts kept in memory for this process.
using System;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Authentication
{
    public class PlayerInfo
    {
        public string Username { get; set; }
    }

    public class AuthenticationException : RequestFailedException
    {
        public AuthenticationException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public class AuthenticationService
    {
        class Account
        {
            public string Id;
            public string Username;
            public string PlayerName = "";
        }

        public static AuthenticationService Instance { get; } = new AuthenticationService();

        Account current;

        public bool IsSignedIn => current != null;
        public string PlayerId => current != null ? current.Id : null;
        public string PlayerName => current != null ? current.PlayerName : "";
        public PlayerInfo PlayerInfo => current != null ? new PlayerInfo { Username = current.Username } : null;

        public async Task SignUpWithUsernamePasswordAsync(string username, string password)
        {
            await Task.Yield();
            // The password is ignored and nothing is checked; Unity Authentication rejects taken
            // usernames and weak passwords.
            var account = new Account { Id = Guid.NewGuid().ToString("N"), Username = username };
            current = account;
        }

        public async Task<string> UpdatePlayerNameAsync(string name)
        {
            await Task.Yield();
            if (current == null)
            {
                throw new AuthenticationException(401, "Player is not signed in.");
            }
            current.PlayerName = name;
            // Returns the name as given; Unity Authentication returns it with a '#' and digits
            // appended.
            return name;
        }

        public void SignOut()
        {
            current = null;
        }

        public static void Reset()
        {
            Instance.current = null;
        }
    }
}
