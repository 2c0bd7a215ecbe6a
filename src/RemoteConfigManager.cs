using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Unity.Services.RemoteConfig;
using UnityEngine;

/// <summary>
/// Fetches the store configuration from Remote Config at start, then hands its categories to the
/// customization screen and the store.
/// </summary>
public class RemoteConfigManager : MonoBehaviour
{
    public static RemoteConfigManager instance;

    [SerializeField] private CustomizationCanvasManager customizationCanvas;
    [SerializeField] private StoreManager storeManager;

    // Null until the fetch completes.
    public StoreConfig storeConfig { get; private set; }

    // Remote Config takes user and app attributes; this game sends none.
    private struct userAttributes { }
    private struct appAttributes { }

    private void Awake()
    {
        instance = this;
    }

    private async void Start()
    {
        await RemoteConfigService.Instance.FetchConfigsAsync(new userAttributes(), new appAttributes());
        storeConfig = JsonConvert.DeserializeObject<StoreConfig>(RemoteConfigService.Instance.appConfig.GetJson("storeConfig", "{}"));
        Debug.Log($"[RemoteConfigManager] Store config fetched with {storeConfig.categories.Count} categories.");

        customizationCanvas.LoadCategories();
        storeManager.LoadCategories();
    }
}

[Serializable]
public class StoreConfig
{
    public List<StoreCategory> categories = new List<StoreCategory>();
}

[Serializable]
public class StoreCategory
{
    public string id;
}
