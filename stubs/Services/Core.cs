// Stand-in for Unity Gaming Services Core: initialization state and the common request exception.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initializing,
        Initialized
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static async Task InitializeAsync()
        {
            if (State == ServicesInitializationState.Uninitialized)
            {
                State = ServicesInitializationState.Initializing;
            }
            await Task.Yield();
            State = ServicesInitializationState.Initialized;
        }

        public static void Reset()
        {
            State = ServicesInitializationState.Uninitialized;
        }
    }

    public class RequestFailedException : Exception
    {
        public int ErrorCode { get; private set; }

        public RequestFailedException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
