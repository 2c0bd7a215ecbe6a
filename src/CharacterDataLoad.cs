using System.Collections.Generic;
using System.Threading.Tasks;
using UMA;
using UMA.CharacterSystem;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.CloudSave.Models;
using UnityEngine;

/// <summary>
/// Puts the player's saved look on the avatar after its first build, or the default look when
/// nothing is saved, then lets the customization screen sync its sliders and skin picker.
/// </summary>
public class CharacterDataLoad : MonoBehaviour
{
    [SerializeField] private DynamicCharacterAvatar avatar;
    [SerializeField] private CustomizationCanvasManager customizationCanvas;
    [SerializeField] private List<UMAWardrobeRecipe> defaultWardrobe = new List<UMAWardrobeRecipe>();

    private void Start()
    {
        // The first build comes from CustomizationCanvasManager once its setup frames have passed.
        avatar.CharacterCreated.AddListener(OnCharacterCreated);
    }

    private async void OnCharacterCreated(UMAData data)
    {
        avatar.CharacterCreated.RemoveListener(OnCharacterCreated);

        // Resumes after the build that raised this, once CustomizationCanvasManager has read the DNA.
        await Task.Yield();
        string recipe = AuthenticationService.Instance.IsSignedIn ? await LoadRecipe() : null;
        if (string.IsNullOrEmpty(recipe))
        {
            ApplyDefault();
        }
        else
        {
            avatar.LoadFromRecipeString(recipe);
            Debug.Log("[CharacterDataLoad] Saved character loaded.");
        }

        customizationCanvas.OnFirstLoad();
    }

    private async Task<string> LoadRecipe()
    {
        try
        {
            var saved = await CloudSaveService.Instance.Data.Player.LoadAsync(new HashSet<string> { CharacterDataSave.RECIPE_KEY });
            return saved.TryGetValue(CharacterDataSave.RECIPE_KEY, out Item item) ? item.Value.GetAsString() : null;
        }
        catch (CloudSaveException e)
        {
            Debug.LogError($"[CharacterDataLoad] Load failed: {e.Message}");
            return null;
        }
    }

    public void ApplyDefault()
    {
        foreach (UMAWardrobeRecipe recipe in defaultWardrobe)
        {
            avatar.SetSlot(recipe);
        }
        avatar.BuildCharacter();
        Debug.Log("[CharacterDataLoad] Default look applied.");
    }
}
