/*
 * Builds the customization and store part of the lobby scene around one preview avatar. Its save,
 * load and canvas components are wired to each other, and the category toggle, sliders, colour
 * picker and buttons call into the canvas. The recipes dictionary is shared state:
 * RegisterWardrobeAssets has to fill it before BuildCustomization runs, because the loader reads
 * its DefaultShirt and DefaultPants entries. Button prefabs are built with no parent and passed
 * through EngineHost.AsPrefab. The rotate buttons are driven through Host.OnPointer handlers
 * instead of click listeners. The orbit camera and the wardrobe panel are built last, once the
 * avatar and canvas exist.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UMA.CharacterSystem;
using UMACustomizer;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public static partial class Scenes
{
    // The game's wardrobe recipes (Addressable assets): address and wardrobe slot.
    static readonly (string address, string slot)[] wardrobe =
    {
        ("MaleHair1", "Hair"), ("FemaleHair2", "Hair"), ("MaleTShirt", "Chest"), ("MaleHoodie", "Chest"),
        ("MaleJeans", "Legs"), ("DefaultShirt", "Chest"), ("DefaultPants", "Legs"),
    };
    /// <summary>
    /// Recipes keyed by address, filled only by RegisterWardrobeAssets. Reading a key that was
    /// never registered throws KeyNotFoundException. If an address were listed twice in wardrobe,
    /// the later entry would replace the earlier recipe and its slot.
    /// </summary>
    static readonly Dictionary<string, UMAWardrobeRecipe> recipes = new Dictionary<string, UMAWardrobeRecipe>();

    static void RegisterWardrobeAssets()
    {
        // The slot is written onto the stored recipe before that same recipe is registered under
        // its address. For example, the asset at MaleHoodie carries the slot Chest.
        foreach (var (address, slot) in wardrobe)
        {
            recipes[address] = Asset<UMAWardrobeRecipe>(address);
            recipes[address].wardrobeSlot = slot;
            Addressables.RegisterAsset(address, recipes[address]);
        }
    }

    static void BuildCustomization(GameObject customization, GameObject storeBox)
    {
        // The preview character, turned by the rotate buttons.
        GameObject avatarObject = new GameObject("Avatar");
        var avatar = avatarObject.AddComponent<DynamicCharacterAvatar>();
        avatarObject.AddComponent<Animator>();
        avatarObject.AddComponent<CharacterCreator>();
        // The saver, the loader and the canvas all point at this one avatar, so saving and loading
        // act on the preview character. The loader falls back to the DefaultShirt and DefaultPants
        // recipes as its default wardrobe.
        var saver = avatarObject.AddComponent<CharacterDataSave>().Set("avatar", avatar);
        var loader = avatarObject.AddComponent<CharacterDataLoad>();
        var canvas = avatarObject.AddComponent<CustomizationCanvasManager>();
        loader.Set("avatar", avatar).Set("customizationCanvas", canvas)
            .Set("defaultWardrobe", new List<UMAWardrobeRecipe> { recipes["DefaultShirt"], recipes["DefaultPants"] });
        canvas.avatar = avatar;
        canvas.avatarSaver = saver;
        canvas.avatarLoader = loader;

        GameObject categories = UI("Categories", customization);
        var group = categories.AddComponent<ToggleGroup>();
        // BodyCategory is the only category toggle built here. Its handler acts only when the
        // toggle turns on, so turning it off calls nothing. It shares the ToggleGroup that the
        // canvas receives as CategoriesGroup.
        Toggle("BodyCategory", categories, false, on => { if (on) canvas.OnCategoryClicked("Body"); }).group = group;
        GameObject items = UI("ItemsScroll", customization), body = UI("BodySettingsScroll", customization, false);
        // The three body sliders run from 0 to 1 and start at 0.5. For example, the line "slider
        // HeightSlider 0.8" sets the value through Host.SetSlider, and showing HeightSlider then
        // prints 0.8. ItemsContainer is the Items child inside the ItemsScroll object.
        canvas.Set("CategoriesGroup", group).Set("CategoriesContainer", categories.transform).Set("CategoryButton", CategoryPrefab())
            .Set("ItemsContainer", UI("Items", items).transform).Set("ItemsScroll", items).Set("BodySettingsScroll", body)
            .Set("ItemPrefab", ItemPrefab()).Set("rotateFactor", 90f)
            .Set("heightSlider", Slider("HeightSlider", body, 0, 1, 0.5f)).Set("weightSlider", Slider("WeightSlider", body, 0, 1, 0.5f))
            .Set("muscleSlider", Slider("MuscleSlider", body, 0, 1, 0.5f)).Set("colorPicker", ColorPicker(customization, canvas));
        Button("SaveCharacterButton", customization, canvas.OnSaveClicked);
        // The rotate buttons get no click handler. Host.HoldButton looks the button up (throwing
        // if it is not active), calls the down handler stored below, runs the frames, then calls
        // up. For example, "hold-button RotateClockwiseButton 2" calls OnPointerDownClockwise,
        // runs two seconds, then calls OnPointerUpClockwise.
        Button("RotateClockwiseButton", customization, null);
        Button("RotateCounterClockwiseButton", customization, null);
        Host.OnPointer("RotateClockwiseButton", canvas.OnPointerDownClockwise, canvas.OnPointerUpClockwise);
        Host.OnPointer("RotateCounterClockwiseButton", canvas.OnPointerDownCounterClockwise, canvas.OnPointerUpCounterClockwise);

        // The store's singletons sit on an object active from the start; its buttons and list in the store screen.
        GameObject storeObject = new GameObject("Store");
        // The store's category button prefab is the CategoryButtonManager component. The items
        // text is the StoreItems label inside the store box. RemoteConfigManager then receives
        // both the canvas and this StoreManager.
        storeObject.AddComponent<Store>().Set("itemsText", Label("StoreItems", storeBox)).categoryButtonPrefab = StoreCategoryPrefab();
        var storeManager = storeObject.AddComponent<StoreManager>().Set("categoriesContainer", UI("StoreCategories", storeBox).transform);
        new GameObject("RemoteConfig").AddComponent<RemoteConfigManager>().Set("customizationCanvas", canvas).Set("storeManager", storeManager);

        BuildCustomizationCamera(customization, avatar);
        BuildWardrobe(customization, avatar, canvas);
    }

    static LightColorPicker ColorPicker(GameObject customization, CustomizationCanvasManager canvas)
    {
        GameObject go = UI("ColorPicker", customization);
        var group = go.AddComponent<ToggleGroup>();
        // Enumerable.Range(1, 20) makes the toggles Swatch1 to Swatch20, all in one ToggleGroup.
        // The picker raises its events into the canvas, and the canvas holds the picker as
        // colorPicker, so the two are wired both ways.
        var swatches = Enumerable.Range(1, 20).Select(i => Toggle($"Swatch{i}", go, false)).ToList();
        swatches.ForEach(t => t.group = group);
        var picker = go.AddComponent<LightColorPicker>().Set("colorOptions", swatches).Set("selectorIndicator", UI("SelectedSwatch", go).AddComponent<Image>())
            .Set("targetDropdown", UI("ColorTargetDropdown", go).AddComponent<TMP_Dropdown>());
        picker.OnColorSelected.AddListener(canvas.OnColorChanged);
        picker.OnTargetChanged.AddListener(canvas.UpdateColorPickers);
        return picker;
    }

    static GameObject CategoryPrefab()
    {
        GameObject go = UI("CategoryButton", null);
        // The toggle's graphic is this Image. Host.Show reads the graphic's sprite and reports a
        // category toggle as "on, sprite NAME" once a sprite is set.
        go.AddComponent<Toggle>().graphic = go.AddComponent<Image>();
        go.AddComponent<CustomizationCategoryBtn>().Set("categoryText", Label("CategoryLabel", go));
        return EngineHost.AsPrefab(go);
    }

    static GameObject ItemPrefab()
    {
        GameObject go = UI("ItemButton", null);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        go.AddComponent<ClothingItemManager>().Set("itemName", Label("ItemName", go));
        return EngineHost.AsPrefab(go);
    }

    static CategoryButtonManager StoreCategoryPrefab()
    {
        GameObject go = UI("StoreCategoryButton", null);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        go.AddComponent<CategoryButtonManager>().text = Label("StoreCategoryLabel", go);
        // The method returns the component rather than the GameObject, matching the type of
        // Store.categoryButtonPrefab that it is assigned to.
        return EngineHost.AsPrefab(go).GetComponent<CategoryButtonManager>();
    }

    static void BuildCustomizationCamera(GameObject customization, DynamicCharacterAvatar avatar)
    {
        GameObject cameraObject = Node("CustomizationCamera", null, new Vector3(0, 1, -10));
        var camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        // The preview holds both a RawImage and a CanvasGroup. Host.Show checks for a CanvasGroup
        // before it checks images, so "show AvatarPreview" prints "alpha …" and not the image
        // state.
        GameObject preview = UI("AvatarPreview", customization);
        preview.transform.position = new Vector3(960, 540, 0);
        var image = preview.AddComponent<RawImage>();
        image.rectTransform.sizeDelta = new Vector2(800, 800);
        var orbit = preview.AddComponent<CharacterCustomizationCamera>();
        orbit.rawImage = image;
        orbit.canvasGroup = preview.AddComponent<CanvasGroup>();
        orbit.playerObject = avatar.transform;
        orbit.camera = camera;
        // The top and bottom limit points sit at heights 10 and -5. The orthographic camera starts
        // at height 1, between them.
        orbit.topLimitObject = Node("CameraTopLimit", null, new Vector3(0, 10, 0)).transform;
        orbit.bottomLimitObject = Node("CameraBottomLimit", null, new Vector3(0, -5, 0)).transform;
        Button("ZoomInButton", customization, orbit.ZoomIn);
        Button("ZoomOutButton", customization, orbit.ZoomOut);
        Button("RotateLeftButton", customization, orbit.RotateLeft);
        Button("RotateRightButton", customization, orbit.RotateRight);
    }

    static void BuildWardrobe(GameObject customization, DynamicCharacterAvatar avatar, CustomizationCanvasManager canvas)
    {
        GameObject cameraObject = Node("WardrobeCamera", null, new Vector3(0, 1.2f, -4));
        cameraObject.AddComponent<Camera>();
        // The two face close-up points differ in height: 1.7 for male and 1.6 for female. The
        // locomotion and T-pose controllers are separate empty controllers, told apart only by
        // their names.
        cameraObject.AddComponent<MoveCam>().Set("avatar", avatar)
            .Set("mFaceCloseUp", Node("MaleFaceCloseUp", null, new Vector3(0, 1.7f, -1)))
            .Set("fFaceCloseUp", Node("FemaleFaceCloseUp", null, new Vector3(0, 1.6f, -1)))
            .Set("locomotion", Named(new RuntimeAnimatorController(), "Locomotion")).Set("tPose", Named(new RuntimeAnimatorController(), "TPose"));

        GameObject panel = UI("WardrobePanel", customization);
        var ui = panel.AddComponent<CharacterUIController>();
        ui.avatar = avatar;
        // Each list object is built once and used twice: stored on the controller and passed to
        // its category button's CheckGender call.
        GameObject List(string name) => UI(name, panel, false);
        GameObject hair = List("HairList"), shirts = List("ShirtList"), pants = List("PantsList"), shoes = List("ShoesList"), eyes = List("EyeList");
        // Each gender button sets the gender on the canvas first and then calls ChangeGenderUI on
        // the wardrobe controller.
        Button male = Button("MaleButton", panel, () => { canvas.SetGender(true); ui.ChangeGenderUI(); });
        Button female = Button("FemaleButton", panel, () => { canvas.SetGender(false); ui.ChangeGenderUI(); });
        ui.Set("wardrobeOptions", UI("WardrobeOptions", panel)).Set("eyeSkinColor", UI("EyeSkinColor", panel)).Set("hairColor", UI("HairColor", panel, false))
            .Set("maleBtn", male).Set("femaleBtn", female)
            .Set("maleBtnClicked", Named(new Sprite(), "MaleClicked")).Set("maleBtnUnclicked", Named(new Sprite(), "MaleUnclicked"))
            .Set("femaleBtnClicked", Named(new Sprite(), "FemaleClicked")).Set("femaleBtnUnclicked", Named(new Sprite(), "FemaleUnclicked"))
            .Set("hairScrollList", hair).Set("shirtScrollList", shirts).Set("pantsScrollList", pants).Set("shoesScrollList", shoes).Set("eyeScrollList", eyes)
            .Set("wardrobeBtns", UI("WardrobeButtons", panel)).Set("appearanceBtns", UI("AppearanceButtons", panel, false))
            .Set("colorDropdownPanel", UI("ColorDropdownPanel", panel)).Set("BodyDnaHolder", UI("BodyDna", panel)).Set("FaceDnaHolder", UI("FaceDna", panel))
            .Set("maleHairObjects", Items("MaleHair1", "MaleHair2")).Set("femaleHairObjects", Items("FemaleHair1", "FemaleHair2"))
            .Set("maleShirtObjects", Items("MaleTShirt", "MaleHoodie")).Set("femaleShirtObjects", Items("FemaleTShirt"))
            .Set("malePantsObjects", Items("MaleJeans")).Set("femalePantsObjects", Items("FemaleJeans"))
            .Set("maleShoesObjects", Items("MaleSneakers")).Set("femaleShoesObjects", Items("FemaleSneakers"))
            .Set("maleEyeObjects", Items("BlueEyes", "BrownEyes")).Set("femaleEyeObjects", Items("BlueEyes", "GreenEyes"));
        Button("AppearanceButton", panel, ui.AppearanceBtnClicked);
        Button("WardrobeButton", panel, ui.WardrobeBtnClicked);
        Button("BodyButton", panel, ui.BodyBtnClicked);
        Button("FaceButton", panel, ui.FaceBtnClicked);
        Button("HairButton", panel, () => ui.CheckGenderHair(hair));
        Button("ShirtButton", panel, () => ui.CheckGenderShirt(shirts));
        Button("PantsButton", panel, () => ui.CheckGenderPants(pants));
        Button("ShoesButton", panel, () => ui.CheckGenderShoes(shoes));
        Button("EyesButton", panel, () => ui.CheckGenderEyes(eyes));
    }

    /// <summary>Wardrobe item button prefabs; each prefab's name is the recipe the button puts on.</summary>
    static GameObject[] Items(params string[] names) => names.Select(n =>
    {
        // Every call to Items builds new objects, so BlueEyes in the male list and BlueEyes in the
        // female list are two separate prefabs.
        GameObject go = UI(n, null);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        return EngineHost.AsPrefab(go);
    }).ToArray();
}
