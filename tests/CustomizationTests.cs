/*
 * Drives the lobby's customization tab and store: body sliders writing avatar DNA, colour swatches
 * and their target dropdown, category and item lists limited to owned items, wearing and clearing
 * items, gender change, saving and loading through cloud save, guest handling, the rotate buttons,
 * the preview camera and the wardrobe views. Helpers read the avatar's DNA and worn wardrobe slots
 * by name and click list entries by their visible label, because the entries share one object
 * name. Each test starts the program and opens the customization tab before acting through Host
 * and then asserting on the avatar, the screen or the log.
 */
using System.Linq;
using TMPro;
using UMA.CharacterSystem;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.Economy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CustomizationTests : Game
{
    /// <summary>
    /// Looked up by name on every use, so it follows the current scene after a restart.
    /// </summary>
    static DynamicCharacterAvatar Avatar => Get<DynamicCharacterAvatar>("Avatar");
    static float Dna(string name) => Avatar.GetDNA()[name].Get();
    /// <summary>
    /// Null when nothing is worn in the slot, otherwise the name of the recipe worn there.
    /// </summary>
    static string Worn(string slot) => Avatar.CurrentWardrobeSlots.TryGetValue(slot, out var r) ? r.name : null;
    /// <summary>
    /// Labels come back in hierarchy order, so the asserted arrays also check list order.
    /// </summary>
    static string[] Labels(string list) => Host.Find(list).GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    /// <summary>Clicks the entry of a list whose label reads the given text (the entries share one name).</summary>
    static void Pick(string list, string label)
    {
        // The label sits on a child of the clickable entry; First throws if no label matches.
        Transform entry = Host.Find(list).GetComponentsInChildren<TMP_Text>().First(t => t.text == label).transform.parent;
        var click = new PointerEventData(EventSystem.current);
        // An entry is either a toggle or a button, and the click goes through the same path as a
        // user click, so disabled entries ignore it.
        if (entry.GetComponent<Toggle>() is Toggle toggle) toggle.OnPointerClick(click);
        else entry.GetComponent<Button>().OnPointerClick(click);
        // Gives the lists time to rebuild after the click before the next lookup.
        Frames(3);
    }

    static void OpenCustomization()
    {
        Start();
        OpenLobby("CustomizationTab");
    }

    [Fact]
    public void BodySlidersWriteTheAvatarsDna()
    {
        OpenCustomization();
        Host.Click("BodyCategory");
        Host.SetSlider("HeightSlider", 0.8f);
        Host.SetSlider("WeightSlider", 0.3f);
        // One weight slider drives both upper and lower weight.
        Assert.Equal((0.8f, 0.3f, 0.3f), (Dna("height"), Dna("upperWeight"), Dna("lowerWeight")));
        Host.SetSlider("MuscleSlider", 0.9f);
        // Muscle sets four DNA values and leaves the weight values as they were.
        Assert.All(new[] { "upperMuscle", "lowerMuscle", "forearmWidth", "armWidth" }, n => Assert.Equal(0.9f, Dna(n)));
        Assert.Equal((0.3f, 0.3f), (Dna("upperWeight"), Dna("lowerWeight")));
    }

    [Fact]
    public void TheSlidersStillWorkAfterTheScreenIsDisabledAndEnabledAgain()
    {
        OpenCustomization();
        GameObject screen = Avatar.gameObject;
        // Turning the avatar's object off and on must not lose the sliders' links to its DNA.
        screen.SetActive(false);
        Frames(1);
        screen.SetActive(true);
        Host.Click("BodyCategory");
        Host.SetSlider("HeightSlider", 0.8f);
        Assert.Equal(0.8f, Dna("height"));
    }

    [Fact]
    public void ASwatchColoursItsTargetAndATargetChangeSelectsTheAvatarsColour()
    {
        OpenCustomization();
        Host.Click("Swatch3");
        // With the dropdown at its first entry, a swatch colours Shirt1; index 4 retargets Skin.
        Assert.Equal(Get<Image>("Swatch3").color, Avatar.GetColor("Shirt1").color);
        Host.SetDropdown("ColorTargetDropdown", 4);
        Host.Click("Swatch5");
        Assert.Equal(Get<Image>("Swatch5").color, Avatar.GetColor("Skin").color);
        Assert.NotEqual(Avatar.GetColor("Shirt1").color, Avatar.GetColor("Skin").color);

        Host.SetDropdown("ColorTargetDropdown", 0);
        // Switching back to Shirt1 marks the swatch whose colour the shirt wears and shows it as
        // the selected colour.
        Assert.Equal(("on", "off"), (Show("Swatch3"), Show("Swatch5")));
        Assert.Equal(Get<Image>("Swatch3").color, Get<Image>("SelectedSwatch").color);
    }

    [Fact]
    public void CategoriesComeFromRemoteConfigAndListOnlyOwnedItems()
    {
        OpenCustomization();
        Assert.Equal(new[] { "Hair", "Shirt", "Pants" }, Labels("Categories"));
        Pick("Categories", "Shirt");
        // Each item list starts with a None entry, followed by the owned items of that category.
        Assert.Equal(new[] { "None", "T-Shirt" }, Labels("Items"));
        Pick("Categories", "Hair");
        Assert.Equal(new[] { "None", "Short Hair" }, Labels("Items"));
        Host.Click("StoreTab");
        Assert.Equal(new[] { "Hair", "Shirt", "Pants" }, Labels("StoreCategories"));
    }

    [Fact]
    public void ItemsPastTheInventorysFirstPageAreListed()
    {
        Start();
        // Twenty copies of one item put the shirt in 21st place of the inventory, which must still
        // be listed.
        EconomyService.Instance.PlayerInventory.SetInventory(AuthenticationService.Instance.PlayerId, Enumerable.Repeat("HAIR_LONG", 20).Append("SHIRT_TEE"));
        OpenLobby("CustomizationTab");
        Pick("Categories", "Shirt");
        Assert.Equal(new[] { "None", "T-Shirt" }, Labels("Items"));
    }

    [Fact]
    public void AnItemIsWornAndTheNoItemEntryClearsToTheDefaultLook()
    {
        OpenCustomization();
        Assert.Equal(("DefaultShirt", "DefaultPants"), (Worn("Chest"), Worn("Legs")));
        Pick("Categories", "Hair");
        Pick("Items", "Short Hair");
        Pick("Categories", "Shirt");
        Pick("Items", "T-Shirt");
        Assert.Equal(("MaleHair1", "MaleTShirt"), (Worn("Hair"), Worn("Chest")));
        Host.Click("Swatch3");
        Host.SetDropdown("ColorTargetDropdown", 4);
        Host.Click("Swatch5");

        // Shirt is still the open category, so None clears only the chest back to the default
        // shirt; hair stays, and the shirt's colour is dropped, leaving only Skin.
        Pick("Items", "None");
        Assert.Equal(("DefaultShirt", "DefaultPants", "MaleHair1"), (Worn("Chest"), Worn("Legs"), Worn("Hair")));
        Assert.Equal("Skin", Avatar.CurrentSharedColors.Single().name);
    }

    [Fact]
    public void GenderChangeRebuildsSavesAndReshowsTheStoreCategory()
    {
        OpenCustomization();
        Host.Click("StoreTab");
        Pick("StoreCategories", "Shirt");
        Assert.Equal("T-Shirt\nHoodie", Show("StoreItems"));
        Host.Click("CustomizationTab");
        Host.Click("FemaleButton");
        Frames(3);

        Assert.Equal("HumanFemale", Avatar.activeRace.name);
        Assert.Equal("FemaleClicked", Get<Image>("FemaleButton").sprite.name);
        // The store line logged twice shows the category was shown again after the race change.
        Assert.Equal(2, Log.Count(l => l == "[Store] Showing 2 items in Shirt."));
        var saved = CloudSaveService.Instance.Data.Player.LoadAsync(null);
        // The cloud save load is a task, polled frame by frame until it completes.
        Until(() => saved.IsCompleted);
        Assert.Contains("HumanFemale", saved.Result[CharacterDataSave.RECIPE_KEY].Value.GetAsString());
    }

    [Fact]
    public void ASavedAvatarIsLoadedBackAndSyncsTheSliders()
    {
        OpenCustomization();
        Host.Click("BodyCategory");
        Host.SetSlider("HeightSlider", 0.8f);
        Pick("Categories", "Shirt");
        Pick("Items", "T-Shirt");
        Host.Click("SaveCharacterButton");
        Frames(3);

        // The restart must load the saved DNA and wardrobe back and show the height on its slider.
        Program.Restart();
        OpenLobby("CustomizationTab");
        Assert.True(Logged("[CharacterDataLoad] Saved character loaded."));
        Assert.Equal((0.8f, "MaleTShirt"), (Dna("height"), Worn("Chest")));
        Host.Click("BodyCategory");
        Assert.Equal("0.8", Show("HeightSlider"));
    }

    [Fact]
    public void AGuestIsNeitherSavedNorLoaded()
    {
        Start("--guest");
        OpenLobby("CustomizationTab");
        Assert.True(Logged("[CharacterDataLoad] Default look applied."));
        Host.Click("SaveCharacterButton");
        Frames(3);
        // A guest's save is refused with a notice, and nothing logs a failure.
        Assert.True(Logged("No player is signed in"));
        Assert.False(Logged("failed"));
    }

    [Fact]
    public void TheRotateButtonsTurnTheAvatar()
    {
        OpenCustomization();
        Host.HoldButton("RotateClockwiseButton", 1f);
        // One second of holding turns the avatar 90 degrees, so half a second the other way gives
        // 45.
        Assert.Equal(90f, Avatar.transform.eulerAngles.y, 1);
        Host.HoldButton("RotateCounterClockwiseButton", 0.5f);
        Assert.Equal(45f, Avatar.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void TheCameraIgnoresInputWhileHiddenAndClampsZoomAndHeight()
    {
        OpenCustomization();
        Camera camera = Get<Camera>("CustomizationCamera");
        Vector2 over = new Vector2(960, 540);
        Get<CanvasGroup>("AvatarPreview").alpha = 0f;
        Host.Scroll(over, 5);
        Host.Drag(over, new Vector2(960, 6000));
        Seconds(0.5f);
        // While the preview is fully transparent, scroll and drag leave the camera at size 5 and
        // height 1.
        Assert.Equal((5f, 1f), (camera.orthographicSize, camera.transform.position.y));

        Get<CanvasGroup>("AvatarPreview").alpha = 1f;
        Host.Scroll(over, 5);
        Seconds(0.5f);
        // Once visible, the far drag and large scrolls show the limits: size 2 and 10, height 8.
        Assert.Equal(2f, camera.orthographicSize);
        Host.Drag(over, new Vector2(960, 6000));
        Assert.Equal(8f, camera.transform.position.y, 3);
        Host.Scroll(over, -10);
        Seconds(0.5f);
        Assert.Equal(10f, camera.orthographicSize);
        Host.Click("RotateRightButton");
        Seconds(0.5f);
        Assert.Equal(45f, camera.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void WardrobeButtonsFollowTheRaceAndViewsMoveTheCamera()
    {
        OpenCustomization();
        Transform cam = Host.Find("WardrobeCamera").transform;
        Animator animator = Avatar.GetComponent<Animator>();
        Host.HoldButton("RotateClockwiseButton", 0.5f);
        Host.Click("FaceButton");
        Assert.Equal(new Vector3(0, 1.7f, -1), cam.position);
        // The face view resets the rotation from the earlier hold to 0 and switches to the T-pose
        // controller.
        Assert.Equal(("TPose", 0f), (animator.runtimeAnimatorController.name, Avatar.transform.eulerAngles.y));
        Host.Click("BodyButton");
        Assert.Equal(new Vector3(0, 1.2f, -4), cam.position);
        Assert.Equal("Locomotion", animator.runtimeAnimatorController.name);

        Host.Click("AppearanceButton");
        // GameObject.Find sees only active objects, so this checks the appearance buttons replaced
        // the wardrobe ones.
        Assert.True(GameObject.Find("AppearanceButtons") != null && GameObject.Find("WardrobeButtons") == null);
        Host.Click("HairButton");
        Host.Click("MaleHair2(Clone)");
        Assert.Equal("MaleHair2", Worn("Hair"));
        Host.Click("FemaleButton");
        Host.Click("EyesButton");
        Assert.Equal(new Vector3(0, 1.6f, -1), cam.position);
        Host.Click("GreenEyes(Clone)");
        Assert.Equal("GreenEyes", Worn("Eyes"));
        Host.Click("HairButton");
        // After the race change, the eye buttons are gone and the hair list holds female hair.
        Assert.Null(GameObject.Find("BlueEyes(Clone)"));
        Host.Click("FemaleHair1(Clone)");
        Assert.Equal("FemaleHair1", Worn("Hair"));
    }
}
