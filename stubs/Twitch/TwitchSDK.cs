// Stand-in for the Twitch game SDK: the login state is whatever the host set; no device login happens offline.
using TwitchSDK;
using TwitchSDK.Interop;

namespace TwitchSDK.Interop
{
    public enum AuthStatus
    {
        LoggedOut,
        LoggedIn,
    }

    public class AuthState
    {
        public AuthStatus Status { get; set; }
    }

    public class AuthenticationInfo
    {
    }
}

namespace TwitchSDK
{
    public class GameTask<T>
    {
        public T MaybeResult { get; private set; }

        internal GameTask(T result)
        {
            MaybeResult = result;
        }
    }

    public class TwitchAPI
    {
        AuthStatus status = AuthStatus.LoggedOut;

        public GameTask<AuthState> GetAuthState()
        {
            return new GameTask<AuthState>(new AuthState { Status = status });
        }

        // Null: no device login happens offline.
        public GameTask<AuthenticationInfo> GetAuthenticationInfo()
        {
            return null;
        }

        // Host hook.
        public void SetAuthState(AuthStatus newStatus)
        {
            status = newStatus;
        }

        internal void Clear()
        {
            status = AuthStatus.LoggedOut;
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
