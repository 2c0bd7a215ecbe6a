// Stand-in for Unity Addressables: assets the host registers by address, loaded on a later frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>A class here (a struct in Unity); a handler added after completion runs at once.</summary>
    public class AsyncOperationHandle<TObject>
    {
        Action<AsyncOperationHandle<TObject>> completed;

        public AsyncOperationStatus Status { get; private set; }
        public TObject Result { get; private set; }
        public bool IsDone => Status != AsyncOperationStatus.None;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (IsDone) value(this);
                else completed += value;
            }
            remove => completed -= value;
        }

        internal void Complete(TObject result, AsyncOperationStatus status)
        {
            Result = result;
            Status = status;
            var handlers = completed;
            completed = null;
            handlers?.Invoke(this);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var handle = new AsyncOperationHandle<TObject>();
            Load(handle, key);
            return handle;
        }

        static async void Load<TObject>(AsyncOperationHandle<TObject> handle, object key)
        {
            int frame = Time.frameCount;
            while (Time.frameCount == frame) await Task.Yield();
            if (key is string address && assets.TryGetValue(address, out Object asset) && asset is TObject result)
                handle.Complete(result, AsyncOperationStatus.Succeeded);
            else
                handle.Complete(default, AsyncOperationStatus.Failed);
        }

        // Assets stay registered here, so releasing a handle unloads nothing.
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        // Host hook: the asset a load of this address returns.
        public static void RegisterAsset(string address, Object asset) => assets[address] = asset;

        public static void Reset() => assets.Clear();
    }
}
