using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.Economy;
using Unity.Services.Economy.Model;
using TMPro;
using UMA.CharacterSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UMA;

/// <summary>
/// Drives the customization screen: avatar DNA sliders, colour pickers, category toggles and owned
/// clothing items from the Economy inventory.
/// </summary>
public class CustomizationCanvasManager : MonoBehaviour
{
    [Header("Preview Player")]
    public DynamicCharacterAvatar avatar;

    public CharacterDataSave avatarSaver;
    public CharacterDataLoad avatarLoader;

    [Header("Categories")]
    [SerializeField] private ToggleGroup CategoriesGroup;
    [SerializeField] private Transform CategoriesContainer;
    [SerializeField] private GameObject CategoryButton;

    [Header("Items")]
    [SerializeField] private Transform ItemsContainer;
    [SerializeField] private GameObject ItemsScroll;
    [SerializeField] private GameObject BodySettingsScroll;
    [SerializeField] private GameObject ItemPrefab;

    [Header("Color Pickers")]
    [SerializeField] private LightColorPicker colorPicker;



    [Header("Sliders")]
    [SerializeField] private Slider heightSlider;

    [Header("Sliders")]
    [SerializeField] private Slider muscleSlider;

    [Header("Sliders")]
    [SerializeField] private Slider weightSlider;

    [Header("Rotation")]
    [SerializeField] private float rotateFactor = 0f;
    private bool isPressedClockwise = false; 
    private bool isPressedCounterClockwise = false; 

    // Internal data
    private Dictionary<string, DnaSetter> DNA;
    private int itemsLoad; // counts category loads; only the latest one fills the list
    private readonly Dictionary<string, AsyncOperationHandle<UMAWardrobeRecipe>> wornHandles = new(); // by wardrobe slot

    /// <summary>
    /// Listeners are added here and removed in OnDestroy, since Start does not run again when a
    /// disabled object is enabled.
    /// </summary>
    private void Start()
    {
        StartCoroutine(InitializeAvatar());
        SetupUIListeners();
    }

    private void OnDestroy()
    {
        RemoveUIListeners();
    }

    private void FixedUpdate()
    {
        // Runs in FixedUpdate, where Time.deltaTime returns the fixed timestep, so speed is
        // rotateFactor degrees per second of fixed time.
        HandleCharacterRotation();
    }

    // Initialize avatar and attach listeners
    private IEnumerator InitializeAvatar()
    {
        // Waits three frames before building the avatar, so other components' Start and setup run
        // first.
        yield return null;
        yield return null;
        yield return null;

        avatar.BuildCharacter();
        avatar.UpdateColors();

        // subscribe to events
        avatar.CharacterUpdated.AddListener(OnCharacterUpdated);
        avatar.CharacterCreated.AddListener(OnCharacterCreated);

        // DNA stays null until here; slider and rebuild handlers return early before then.
        DNA = avatar.GetDNA();
        UpdateSliders();
    }

    // Add UI listeners
    private void SetupUIListeners()
    {
        heightSlider.onValueChanged.AddListener(OnHeightChanged);
        weightSlider.onValueChanged.AddListener(OnWeightChanged);
        muscleSlider.onValueChanged.AddListener(OnMuscleChanged);
    }

    // Remove UI listeners
    private void RemoveUIListeners()
    {
        // unsubscribe from events
        avatar.CharacterUpdated.RemoveListener(OnCharacterUpdated);
        avatar.CharacterCreated.RemoveListener(OnCharacterCreated);

        heightSlider.onValueChanged.RemoveListener(OnHeightChanged);
        weightSlider.onValueChanged.RemoveListener(OnWeightChanged);
        muscleSlider.onValueChanged.RemoveListener(OnMuscleChanged);
    }

    // Handle character rotation
    private void HandleCharacterRotation()
    {
        if (isPressedClockwise)
        {
            transform.Rotate(0f, rotateFactor * Time.deltaTime, 0f, Space.Self);
        }
        else if (isPressedCounterClockwise)
        {
            transform.Rotate(0f, -rotateFactor * Time.deltaTime, 0f, Space.Self);
        }
    }

    // Update sliders with DNA values
    private void UpdateSliders()
    {
        if (DNA == null) return;

        // Setting the value fires onValueChanged, which writes the same value back and rebuilds
        // the avatar.
        heightSlider.value = DNA["height"].Get();
        // Reads only the upper values; the weight and muscle handlers write the same value to both
        // upper and lower, keeping them in step.
        weightSlider.value = DNA["upperWeight"].Get();
        muscleSlider.value = DNA["upperMuscle"].Get();
    }

    public void UpdateColorPickers(string target)
    {
        // The indexer throws KeyNotFoundException if target is not a key in targetToUMAColor.
        OverlayColorData colorData = avatar.GetColor(LightColorPicker.targetToUMAColor[target]);
        if (colorData == null) return;

        Debug.Log($"[CustomizationCanvasManager] updating color pickers with {colorData.color}");

        colorPicker.SetSelectedColor(colorData.color);
    }


    // Event: Character created
    private void OnCharacterCreated(UMAData data)
    {
        DNA = avatar.GetDNA();
    }

    // Event: Character updated
    private void OnCharacterUpdated(UMAData data)
    {
        DNA = avatar.GetDNA();
    }

    public void OnFirstLoad()
    {
        UpdateSliders();
        UpdateColorPickers("Skin Color");
    }

    // ---------------------------------------------------------------------
    // Wardrobe and Categories

    public void LoadCategories()
    {
        Debug.Log("[CustomizationCanvasManager] Loading categories.");

        // Ensure the first child exists
        Transform firstCategory = CategoriesContainer.childCount > 0 ? CategoriesContainer.GetChild(0) : null;
        if (firstCategory == null)
        {
            Debug.LogError("First child of CategoriesContainer is missing! Ensure it's set in the scene.");
            return;
        }

        // Hide all other categories
        for (int i = 1; i < CategoriesContainer.childCount; i++)
        {
            CategoriesContainer.GetChild(i).gameObject.SetActive(false);
        }

        // Initialize categories
        int categoryIndex = 1; // Start after the first child
        foreach (var category in RemoteConfigManager.instance.storeConfig.categories)
        {
            CustomizationCategoryBtn customizationCategoryBtn;
            if (categoryIndex < CategoriesContainer.childCount)
            {
                // Reuse existing child
                customizationCategoryBtn = CategoriesContainer.GetChild(categoryIndex).GetComponent<CustomizationCategoryBtn>();
                customizationCategoryBtn.gameObject.SetActive(true); // Ensure it's active
            }
            else
            {
                // Instantiate a new child
                customizationCategoryBtn = Instantiate(CategoryButton, CategoriesContainer).GetComponent<CustomizationCategoryBtn>();
            }

            // Initialize and configure
            customizationCategoryBtn.Initialize(category.id, CategoriesGroup, OnCategoryClicked);

            categoryIndex++;
        }
    }


    /// <summary>
    /// async void: a failed inventory call is logged here; a load overtaken by a later category
    /// click stops before writing to the children.
    /// </summary>
    public async void LoadCategoryItems(string categoryId)
    {
        Debug.Log($"[CustomizationCanvasManager] Loading items for category: {categoryId}");
        int load = ++itemsLoad;

        //Hide all children of ItemsContainer
        foreach (Transform child in ItemsContainer)
        {
            child.gameObject.SetActive(false);
        }
        // Slot 0 always holds the "no item" entry that clears the category.
        int itemIndex = 0;
        ClothingItemManager itemBtn;
        if (itemIndex < ItemsContainer.childCount)
        {
            // Reuse existing child
            itemBtn = ItemsContainer.GetChild(itemIndex).GetComponent<ClothingItemManager>();
            itemBtn.gameObject.SetActive(true);
        }
        else
        {
            // Instantiate a new child
            itemBtn = Instantiate(ItemPrefab, ItemsContainer).GetComponent<ClothingItemManager>();
        }

        itemBtn.Initialize(ClothingItemManager.NO_ITEM_ID, categoryId, OnItemClicked);
        itemIndex++;


        // The inventory comes in pages; every page is read.
        var items = new List<PlayersInventoryItem>();
        try
        {
            var result = await EconomyService.Instance.PlayerInventory.GetInventoryAsync();
            items.AddRange(result.PlayersInventoryItems);
            while (result.HasNext)
            {
                result = await result.GetNextAsync();
                items.AddRange(result.PlayersInventoryItems);
            }
        }
        catch (EconomyException e)
        {
            Debug.LogError($"[CustomizationCanvasManager] Inventory load failed: {e.Message}");
            return;
        }
        if (load != itemsLoad) return;

        foreach (var item in items)
        {
            var itemDefinition = EconomyService.Instance.Configuration.GetInventoryItem(item.InventoryItemId);
            if (itemDefinition == null)
            {
                Debug.LogError($"Unable to find item definition for {item.InventoryItemId}");
                continue;
            }

            Debug.Log($"[Store] Inventory Item: {item.InventoryItemId} {itemDefinition.Name}");

            // Deserialize CustomData as a dictionary
            var customData = itemDefinition.CustomDataDeserializable.GetAs<Dictionary<string, string>>();

            // Skip items that belong to another category
            if (customData != null && customData.TryGetValue("Category", out string _itemCategory))
            {
                if (_itemCategory != categoryId) continue;
            }
            else
            {
                Debug.LogWarning($"Item {item.InventoryItemId} does not have a valid 'Category' in its custom data.");
                continue;
            }

            ClothingItemManager customizationItemBtn;
            if (itemIndex < ItemsContainer.childCount)
            {
                // Reuse existing child
                customizationItemBtn = ItemsContainer.GetChild(itemIndex).GetComponent<ClothingItemManager>();
                customizationItemBtn.gameObject.SetActive(true); // Ensure it's active
            }
            else
            {
                // Instantiate a new child
                customizationItemBtn = Instantiate(ItemPrefab, ItemsContainer).GetComponent<ClothingItemManager>();
            }

            // Initialize and configure
            customizationItemBtn.Initialize(item.InventoryItemId, categoryId, OnItemClicked);

            itemIndex++;
        }

        // Hide any remaining children (fallback for cleanup, ensures no leftover items)
        for (int i = itemIndex; i < ItemsContainer.childCount; i++)
        {
            ItemsContainer.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void OnItemClicked(string itemId, string categoryId)
    {
        if (itemId == ClothingItemManager.NO_ITEM_ID)
        {
            ClearWardrobeItem(categoryId);
            return;
        }

        var item = EconomyService.Instance.Configuration.GetInventoryItem(itemId);
        // GetInventoryItem can return null for an unknown id, which would throw here.
        var customData = item.CustomDataDeserializable.GetAs<Dictionary<string, string>>();

        // Load the wardrobe recipe of the item
        if (customData != null && customData.TryGetValue("UMARecipeAddress", out string address))
        {
            LoadWardrobe(address);
            return;
        }
        Debug.LogWarning($"Item {itemId} does not have a valid 'UMARecipeAddress' in its custom data.");
    }

    private void ClearWardrobeItem(string categoryId)
    {
        // Clears every slot, reapplies the default look, then puts back what the category's items
        // (a recipe is named as its address) did not fill; only colours named after the category go.
        var addresses = EconomyService.Instance.Configuration.GetInventoryItems()
            .Select(i => i.CustomDataDeserializable.GetAs<Dictionary<string, string>>())
            .Where(d => d != null && d.GetValueOrDefault("Category") == categoryId)
            .Select(d => d.GetValueOrDefault("UMARecipeAddress")).ToList();
        var kept = avatar.CurrentWardrobeSlots.Values.Where(r => !addresses.Contains(r.name)).ToList();
        avatar.ClearSlots(avatar.CurrentWardrobeSlots);

        var currentColors = avatar.CurrentSharedColors.Where(c => c.name.StartsWith(categoryId));
        foreach (var item in currentColors)
        {
            avatar.ClearColor(item.name);
        }

        avatarLoader.ApplyDefault();
        kept.ForEach(avatar.SetSlot);
        avatar.BuildCharacter();
    }

    private void LoadWardrobe(string address)
    {
        Addressables
            .LoadAssetAsync<UMAWardrobeRecipe>(address)
            .Completed += (handle) =>
            {
                // Apply the wardrobe to the avatar
                if (handle.Status == AsyncOperationStatus.Succeeded)
                {
                    // Built in the completion callback; the handle is kept while its recipe fills
                    // the slot and released when another loaded recipe replaces it.
                    if (wornHandles.TryGetValue(handle.Result.wardrobeSlot, out var worn)) Addressables.Release(worn);
                    wornHandles[handle.Result.wardrobeSlot] = handle;
                    avatar.SetSlot(handle.Result);
                    avatar.BuildCharacter();
                }
                else
                {
                    Debug.LogError($"Failed to load asset at address {address}");
                }
            };
    }

    // ---------------------------------------------------------------------

    public void OnCategoryClicked(string id)
    {
        // "Body" is reserved for the slider panel and must match the category id text exactly.
        if (id == "Body")
        {
            ItemsScroll.SetActive(false);
            BodySettingsScroll.SetActive(true);
        }
        else
        {
            ItemsScroll.SetActive(true);
            BodySettingsScroll.SetActive(false);
            LoadCategoryItems(id);
        }
    }

    public void SetGender(bool isMale)
    {
        // Race names must match the UMA race assets; the character is saved right after the
        // rebuild.
        avatar.ChangeRace(isMale ? "HumanMale" : "HumanFemale", default(DynamicCharacterAvatar.ChangeRaceOptions), false);
        avatar.BuildCharacter();
        CharacterDataSave.instance.SaveCharacter();

        print("STIGMA: " + Store.instance.categoryButtonPrefab.text.text);
        CategoryButtonManager button = StoreManager.instance.storeCategories[Store.instance.LastClickedCategory];
        Store.instance.ShowCategory(button);
    }

    // OnClicked for the save button
    public void OnSaveClicked()
    {
        avatarSaver.SaveCharacter();
    }

    // Character Body Settings updaters
    public void OnHeightChanged(float value)
    {
        if (DNA == null) return;

        DNA["height"].Set(value);

        avatar.BuildCharacter();
    }

    public void OnWeightChanged(float value)
    {
        if (DNA == null) return;

        // One slider sets both lower and upper weight.
        DNA["lowerWeight"].Set(value);
        DNA["upperWeight"].Set(value);

        avatar.BuildCharacter();
    }

    public void OnMuscleChanged(float value)
    {
        if (DNA == null) return;

        DNA["lowerMuscle"].Set(value);
        DNA["upperMuscle"].Set(value);
        // Lower weight stays in step with upper weight, as the weight slider sets them.
        DNA["lowerWeight"].Set(DNA["upperWeight"].Get());
        DNA["forearmWidth"].Set(value);
        DNA["armWidth"].Set(value);

        avatar.BuildCharacter();
    }

    // Update the color of the avatar
    public void OnColorChanged(Color color, string target)
    {
        avatar.SetColor(LightColorPicker.targetToUMAColor[target], color);
        // Passing true makes UMA regenerate textures so the new colour shows at once.
        avatar.UpdateColors(true);
    }


    // Starts rotating the character clockwise when the button is pressed
    public void OnPointerDownClockwise()
    {
        isPressedClockwise = true;
    }

    // Stops rotating clockwise when the button is released
    public void OnPointerUpClockwise()
    {
        isPressedClockwise = false;
    }

    // Starts rotating the character counterclockwise when the button is pressed
    public void OnPointerDownCounterClockwise()
    {
        isPressedCounterClockwise = true;
    }

    // Stops rotating counterclockwise when the button is released
    public void OnPointerUpCounterClockwise()
    {
        isPressedCounterClockwise = false;
    }

}
