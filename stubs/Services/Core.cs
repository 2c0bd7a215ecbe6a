// Stand-in for Unity Gaming Services Core: initialization and the common request exception.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static async Task InitializeAsync()
        {
            await Task.Yield();
        }
    }

    public class RequestFailedException : Exception
    {
        public RequestFailedException(int errorCode, string message) : base(message)
        {
        }
    }
}
