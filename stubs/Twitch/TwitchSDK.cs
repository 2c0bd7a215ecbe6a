// Stand-in for the Twitch game SDK: the login state is whatever the host set; no device login happens offline.
using TwitchSDK;
using TwitchSDK.Interop;

namespace TwitchSDK.Interop
{
    public enum AuthStatus
    {
        LoggedOut,
        LoggedIn,
        WaitingForCode,
        Loading
    }

    public class AuthState
    {
        public AuthStatus Status { get; set; }
    }

    public class AuthenticationInfo
    {
        public string UserCode { get; set; }
        public string Uri { get; set; }
    }
}

namespace TwitchSDK
{
    public class GameTask<T>
    {
        public T MaybeResult { get; private set; }
        public bool IsCompleted { get; private set; }

        internal GameTask(T result)
        {
            MaybeResult = result;
            IsCompleted = true;
        }
    }

    public class TwitchAPI
    {
        AuthStatus status = AuthStatus.LoggedOut;
        AuthenticationInfo info;

        public GameTask<AuthState> GetAuthState()
        {
            return new GameTask<AuthState>(new AuthState { Status = status });
        }

        // Null when the host set no authentication info.
        public GameTask<AuthenticationInfo> GetAuthenticationInfo()
        {
            return info == null ? null : new GameTask<AuthenticationInfo>(info);
        }

        // Host hooks.
        public void SetAuthState(AuthStatus newStatus)
        {
            status = newStatus;
        }

        public void SetAuthenticationInfo(string userCode, string uri)
        {
            info = new AuthenticationInfo { UserCode = userCode, Uri = uri };
        }

        internal void Clear()
        {
            status = AuthStatus.LoggedOut;
            info = null;
        }
    }
}

public static class Twitch
{
    public static TwitchAPI API { get; } = new TwitchAPI();

    public static void Reset()
    {
        API.Clear();
    }
}
