using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the store's category buttons from the remote store configuration.
/// </summary>
public class StoreManager : MonoBehaviour
{
    public static StoreManager instance;

    [SerializeField] private Transform categoriesContainer;

    // In remote config order, so Store.LastClickedCategory indexes it.
    public List<CategoryButtonManager> storeCategories = new List<CategoryButtonManager>();

    private void Awake()
    {
        instance = this;
    }

    // Called by RemoteConfigManager once the store configuration is fetched.
    public void LoadCategories()
    {
        foreach (var category in RemoteConfigManager.instance.storeConfig.categories)
        {
            CategoryButtonManager button = Instantiate(Store.instance.categoryButtonPrefab, categoriesContainer);
            button.text.text = category.id;
            button.GetComponent<Button>().onClick.AddListener(() => Store.instance.ShowCategory(button));
            storeCategories.Add(button);
        }
        Debug.Log($"[StoreManager] {storeCategories.Count} store categories loaded.");
    }
}
