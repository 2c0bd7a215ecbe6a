// Stand-in for the Twitch game SDK: the login state is whatever the host set, answered on a later frame as the
// SDK's native call answers; no device login happens offline.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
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
        readonly Task<T> task;

        // Default until the task has completed.
        public T MaybeResult => task.IsCompleted ? task.Result : default;

        internal GameTask(Task<T> task)
        {
            this.task = task;
        }

        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
    }

    public class TwitchAPI
    {
        AuthStatus status = AuthStatus.LoggedOut;

        public GameTask<AuthState> GetAuthState()
        {
            return new GameTask<AuthState>(Answer(new AuthState { Status = status }));
        }

        static async Task<T> Answer<T>(T result)
        {
            await Task.Yield();
            return result;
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
