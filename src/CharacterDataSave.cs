using System.Collections.Generic;
using UMA.CharacterSystem;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using UnityEngine;

/// <summary>
/// Saves the avatar's UMA recipe in Cloud Save for the signed-in player; CharacterDataLoad reads it
/// back.
/// </summary>
public class CharacterDataSave : MonoBehaviour
{
    public const string RECIPE_KEY = "characterRecipe";

    public static CharacterDataSave instance;

    [SerializeField] private DynamicCharacterAvatar avatar;

    private void Awake()
    {
        instance = this;
    }

    public async void SaveCharacter()
    {
        if (!AuthenticationService.Instance.IsSignedIn)
        {
            Debug.LogWarning("[CharacterDataSave] No player is signed in, so the character is not saved.");
            return;
        }

        // The recipe is taken now, so later changes wait for the next save.
        var data = new Dictionary<string, object> { { RECIPE_KEY, avatar.GetCurrentRecipe() } };
        try
        {
            await CloudSaveService.Instance.Data.Player.SaveAsync(data);
            Debug.Log("[CharacterDataSave] Character saved.");
        }
        catch (CloudSaveException e)
        {
            Debug.LogError($"[CharacterDataSave] Save failed: {e.Message}");
        }
    }
}
