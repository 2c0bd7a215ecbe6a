/*
 * Drives a character customization menu: public handlers wired to UI buttons show one scroll list
 * or panel at a time, move the camera through MoveCam, and fill a parent container with button
 * prefabs chosen by the avatar's race name and the clothing category. Each fill first destroys
 * whatever spawnedWardrobeItems holds, then instantiates the new set, records it in that list, and
 * gives each clone a click listener. That listener passes the prefab's name to the
 * CharacterCreator found on the avatar. The list is the one piece of shared state, so after any
 * fill it holds only the buttons of the category being shown. A race named neither HumanMale nor
 * HumanFemale gets no buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UMA.CharacterSystem;
using UMACustomizer;
using UnityEngine;
using UnityEngine.UI;

public class CharacterUIController : MonoBehaviour
{
    public DynamicCharacterAvatar avatar;   //UMA Character
    /// <summary>
    /// Every button clone this controller has instantiated and not yet released. DeletePreviousUI
    /// empties it, and the AddListener methods walk all of it, so it must contain only the current
    /// category's clones when they run.
    /// </summary>
    [SerializeField] private List<GameObject> spawnedWardrobeItems = new List<GameObject>(); //Holds instantiated wardrobe game objects

    [SerializeField] private GameObject wardrobeOptions;
    [SerializeField] private GameObject eyeSkinColor;
    [SerializeField] private GameObject hairColor;

    [SerializeField] private Button maleBtn;
    [SerializeField] private Sprite maleBtnClicked;
    [SerializeField] private Sprite maleBtnUnclicked;
    [SerializeField] private Button femaleBtn;
    [SerializeField] private Sprite femaleBtnClicked;
    [SerializeField] private Sprite femaleBtnUnclicked;

    [SerializeField] private GameObject hairScrollList;
    [SerializeField] private GameObject shirtScrollList;
    [SerializeField] private GameObject pantsScrollList;
    [SerializeField] private GameObject shoesScrollList;
    [SerializeField] private GameObject eyeScrollList;

    [SerializeField] private GameObject wardrobeBtns;
    [SerializeField] private GameObject appearanceBtns;

    [SerializeField] private GameObject colorDropdownPanel;
    [SerializeField] private GameObject BodyDnaHolder;
    [SerializeField] private GameObject FaceDnaHolder;

    //Male character arrays holding list of prepared hair, shirt, pants, shoes and eye objects
    [SerializeField] private GameObject[] maleHairObjects;
    /// <summary>
    /// Each prefab's name, minus Unity's clone suffix, is the value sent to CharacterCreator when
    /// its clone is clicked, so renaming a prefab changes what those calls receive.
    /// </summary>
    [SerializeField] private GameObject[] maleShirtObjects;
    [SerializeField] private GameObject[] malePantsObjects;
    [SerializeField] private GameObject[] maleShoesObjects;
    [SerializeField] private GameObject[] maleEyeObjects;

    //Female character arrays holding list of prepared hair, shirt, pants, shoes and eye objects
    [SerializeField] private GameObject[] femaleHairObjects;
    /// <summary>
    /// The female arrays mirror the male ones and are read only when activeRace is named
    /// HumanFemale.
    /// </summary>
    [SerializeField] private GameObject[] femaleShirtObjects;
    [SerializeField] private GameObject[] femalePantsObjects;
    [SerializeField] private GameObject[] femaleShoesObjects;
    [SerializeField] private GameObject[] femaleEyeObjects;

    /// <summary>
    /// Read from the avatar's own GameObject in Start and left null if avatar was unassigned then;
    /// every Click handler below calls through it.
    /// </summary>
    CharacterCreator charFunctions;
    public CharacterCustomizer customizer;
    /// <summary>
    /// Set only by the first controller whose Start runs; later instances leave it pointing at the
    /// first.
    /// </summary>
    public static CharacterUIController instance;

    void Start()
    {
        if(instance == null) { instance = this; }

        if(avatar != null) { charFunctions = avatar.GetComponent<CharacterCreator>(); }
    }

    /// <summary>
    /// Resets the menu after a gender switch: hides every scroll list and both DNA holders,
    /// destroys spawned buttons, shows the eye/skin color panel and hides the hair color one. The
    /// two gender button sprites reflect whichever race the avatar has at the moment of the call;
    /// this method does not change the race itself.
    /// </summary>
    public void ChangeGenderUI()
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(false);

        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);

        // Without the Any() guard, DeletePreviousUI would also hide colorDropdownPanel, so with
        // nothing spawned that panel keeps its current state.
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        eyeSkinColor.SetActive(true);
        hairColor.SetActive(false);

        // A race matching neither name leaves both sprites as they were.
        if(avatar.activeRace.name == "HumanMale")
        {
            maleBtn.image.sprite = maleBtnClicked;
            femaleBtn.image.sprite = femaleBtnUnclicked;
        }
        else if(avatar.activeRace.name == "HumanFemale")
        {
            maleBtn.image.sprite = maleBtnUnclicked;
            femaleBtn.image.sprite = femaleBtnClicked;
        }
        
    }

    /// <summary>
    /// Exactly one of the two button groups ends up active after either handler.
    /// </summary>
    public void AppearanceBtnClicked()
    {
        appearanceBtns.gameObject.SetActive(true);
        wardrobeBtns.gameObject.SetActive(false);
    }

    public void WardrobeBtnClicked()
    {
        wardrobeBtns.gameObject.SetActive(true);
        appearanceBtns.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every list, both color panels and the face DNA holder, leaving BodyDnaHolder as it
    /// was, then returns the camera to its default spot. Needs MoveCam.instance, which MoveCam sets
    /// in its own Start.
    /// </summary>
    public void BodyBtnClicked()
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(false);
        eyeSkinColor.SetActive(false);
        hairColor.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.DefaultCam();

    }

    /// <summary>
    /// Mirror of BodyBtnClicked: FaceDnaHolder is left untouched, BodyDnaHolder is hidden, and the
    /// camera goes to the race's face close-up, which also puts the avatar in its T-pose
    /// controller.
    /// </summary>
    public void FaceBtnClicked()
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(false);
        eyeSkinColor.SetActive(false);
        hairColor.SetActive(false);
        BodyDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.CloseUp();
    }

    /// <summary>
    /// Empties spawnedWardrobeItems and hides the color dropdown and both DNA holders.
    /// </summary>
    private void DeletePreviousUI()
    {
        // The iterator runs i-- then i++, so i stays 0 and each pass destroys and removes the
        // first entry until Count is 0. With three clones: index 0 is removed three times, Count
        // goes 3, 2, 1, 0, and the loop ends.
        for (int i = 0; i < spawnedWardrobeItems.Count; i-- , i++)
        {
            // Unity defers Destroy to the end of the frame, so the old buttons can remain in the
            // hierarchy for the rest of this frame even though they are already out of the list.
            Destroy(spawnedWardrobeItems[i]);
            spawnedWardrobeItems.RemoveAt(i);
        }
        colorDropdownPanel.SetActive(false);
        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
    }

    #region HAIR
    /// <summary>
    /// Shows the hair list, hides the other lists and both DNA holders, moves the camera to
    /// default, then fills parentObject with the race's hair buttons. Hair is the only category
    /// that turns hairColor on at the end; the others switch both color panels off.
    /// </summary>
    public void CheckGenderHair(GameObject parentObject)
    {
        hairScrollList.SetActive(true);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(false);

        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.DefaultCam();

        if (avatar.activeRace.name == "HumanMale")
        {
            PopulateMHairButtons(parentObject);
        }
        else if (avatar.activeRace.name == "HumanFemale")
        {
            PopulateFHairButtons(parentObject);
        }

        eyeSkinColor.SetActive(false);
        hairColor.SetActive(true);
    }
    #endregion

    #region SHIRT
    /// <summary>
    /// Same sequence as CheckGenderHair using the shirt list and arrays, with both color panels
    /// hidden at the end.
    /// </summary>
    public void CheckGenderShirt(GameObject parentObject)
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(true);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(false);

        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.DefaultCam();

        if (avatar.activeRace.name == "HumanMale")
        {
            PopulateMShirtButtons(parentObject);
        }
        else if (avatar.activeRace.name == "HumanFemale")
        {
            PopulateFShirtButtons(parentObject);
        }

        eyeSkinColor.SetActive(false);
        hairColor.SetActive(false);
    }
    #endregion

    #region PANTS
    /// <summary>
    /// Same sequence for pants.
    /// </summary>
    public void CheckGenderPants(GameObject parentObject)
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(true);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(false);

        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.DefaultCam();

        if (avatar.activeRace.name == "HumanMale")
        {
            PopulateMPantsButtons(parentObject);
        }
        else if (avatar.activeRace.name == "HumanFemale")
        {
            PopulateFPantsButtons(parentObject);
        }

        eyeSkinColor.SetActive(false);
        hairColor.SetActive(false);
    }
    #endregion

    #region SHOES
    /// <summary>
    /// Same sequence for shoes.
    /// </summary>
    public void CheckGenderShoes(GameObject parentObject)
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(true);
        eyeScrollList.SetActive(false);

        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.DefaultCam();

        if (avatar.activeRace.name == "HumanMale")
        {
            PopulateMShoesButtons(parentObject);
        }
        else if (avatar.activeRace.name == "HumanFemale")
        {
            PopulateFShoesButtons(parentObject);
        }

        eyeSkinColor.SetActive(false);
        hairColor.SetActive(false);
    }
    #endregion

    #region EYES
    /// <summary>
    /// Same sequence for eyes, except the camera goes to the face close-up, which swaps the avatar
    /// to the T-pose controller and resets its rotation.
    /// </summary>
    public void CheckGenderEyes(GameObject parentObject)
    {
        hairScrollList.SetActive(false);
        shirtScrollList.SetActive(false);
        pantsScrollList.SetActive(false);
        shoesScrollList.SetActive(false);
        eyeScrollList.SetActive(true);

        BodyDnaHolder.gameObject.SetActive(false);
        FaceDnaHolder.gameObject.SetActive(false);
        MoveCam.instance.CloseUp();

        if (avatar.activeRace.name == "HumanMale")
        {
            PopulateMEyeButtons(parentObject);
        }
        else if (avatar.activeRace.name == "HumanFemale")
        {
            PopulateFEyeButtons(parentObject);
        }

        eyeSkinColor.SetActive(false);
        hairColor.SetActive(false);
    }
    #endregion
    //--------------CODE FOR FEMALE CHARACTERS-------------------
    #region FEMALE
    private void PopulateFHairButtons(GameObject parentObject)
    {
        // Clearing first means the list holds only the clones made below, so AddListenerHairBtn
        // attaches listeners to this set alone.
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for(int i = 0; i < femaleHairObjects.Length; i++)
        {
            // The clone is placed at the parent's x and y with z 0, then reparented with
            // worldPositionStays false, which keeps its local transform values instead of its
            // world placement.
            GameObject obj = Instantiate(femaleHairObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }

        // Runs after the loop because it walks the whole list; an empty prefab array leaves the
        // list empty and adds nothing.
        AddListenerHairBtn();
    }

    private void PopulateFShirtButtons(GameObject parentObject)
    {
        // Each Populate method below follows the hair version: clear, instantiate every prefab of
        // its array under parentObject, then attach listeners for its own category.
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < femaleShirtObjects.Length; i++)
        {
            GameObject obj = Instantiate(femaleShirtObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }

        AddListenerShirtBtn();
    }

    private void PopulateFPantsButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < femalePantsObjects.Length; i++)
        {
            GameObject obj = Instantiate(femalePantsObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }

        AddListenerPantsBtn();
    }

    private void PopulateFShoesButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < femaleShoesObjects.Length; i++)
        {
            GameObject obj = Instantiate(femaleShoesObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }

        AddListenerShoesBtn();
    }

    private void PopulateFEyeButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < femaleEyeObjects.Length; i++)
        {
            GameObject obj = Instantiate(femaleEyeObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }
        // The eye listeners send the stripped names to ChangeEyeBtn.
        AddListenerEyeBtn();
    }
    #endregion
    //--------------------------------------------------------------------
    //--------------CODE FOR MALE CHARACTER-------------------
    #region MALE
    private void PopulateMHairButtons(GameObject parentObject)
    {
        // Male counterparts of the methods above, identical apart from reading the male arrays.
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < maleHairObjects.Length; i++)
        {
            GameObject obj = Instantiate(maleHairObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }
        AddListenerHairBtn();
    }

    private void PopulateMShirtButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < maleShirtObjects.Length; i++)
        {
            GameObject obj = Instantiate(maleShirtObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }
        AddListenerShirtBtn();
    }

    private void PopulateMPantsButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < malePantsObjects.Length; i++)
        {
            GameObject obj = Instantiate(malePantsObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }
        AddListenerPantsBtn();
    }

    private void PopulateMShoesButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < maleShoesObjects.Length; i++)
        {
            GameObject obj = Instantiate(maleShoesObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }
        AddListenerShoesBtn();
    }

    private void PopulateMEyeButtons(GameObject parentObject)
    {
        if (spawnedWardrobeItems.Any()) { DeletePreviousUI(); }

        for (int i = 0; i < maleEyeObjects.Length; i++)
        {
            GameObject obj = Instantiate(maleEyeObjects[i], new Vector3(parentObject.transform.position.x, parentObject.transform.position.y, 0f), Quaternion.identity);
            obj.transform.SetParent(parentObject.transform, false);
            spawnedWardrobeItems.Add(obj);
        }
        AddListenerEyeBtn();
    }
    #endregion

    #region LISTENERS
    /// <summary>
    /// Gives each clone a listener that sends its item name to CharacterCreator. Unity names a
    /// clone "&lt;prefab&gt;(Clone)", so removing that text recovers the prefab name:
    /// "Braid(Clone)" becomes "Braid". Entries whose names lack the text get no listener.
    /// </summary>
    private void AddListenerHairBtn()
    {
        for (int i = 0; i < spawnedWardrobeItems.Count; i++)
        {
            if (spawnedWardrobeItems[i].gameObject.name.Contains("(Clone)"))
            {
                // Declared inside the loop body so each lambda captures its own string; a lambda
                // capturing i would read the loop's final value on every button.
                string hair = spawnedWardrobeItems[i].gameObject.name;
                string cloneName = "(Clone)";
                // Replace removes every occurrence of the text, not only a trailing one.
                hair = hair.Replace(cloneName, "");

                // Each clone needs a Button on its root object for GetComponent to find.
                spawnedWardrobeItems[i].gameObject.GetComponent<Button>().onClick.AddListener(() => ClickHairBtn(hair));
            }
        }
    }
    /// <summary>
    /// Forwards the stripped prefab name to CharacterCreator.ChangeHairBtn.
    /// </summary>
    private void ClickHairBtn(string hair) { charFunctions.ChangeHairBtn(hair); }

    /// <summary>
    /// Same as AddListenerHairBtn, routed to ChangeShirtBtn.
    /// </summary>
    private void AddListenerShirtBtn()
    {
        for (int i = 0; i < spawnedWardrobeItems.Count; i++)
        {
            if (spawnedWardrobeItems[i].gameObject.name.Contains("(Clone)"))
            {
                string shirt = spawnedWardrobeItems[i].gameObject.name;
                string cloneName = "(Clone)";
                shirt = shirt.Replace(cloneName, "");

                spawnedWardrobeItems[i].gameObject.GetComponent<Button>().onClick.AddListener(() => ClickShirtBtn(shirt));
            }
        }
    }
    private void ClickShirtBtn(string shirt) { charFunctions.ChangeShirtBtn(shirt); }

    /// <summary>
    /// Same as AddListenerHairBtn, routed to ChangePantsBtn.
    /// </summary>
    private void AddListenerPantsBtn()
    {
        for (int i = 0; i < spawnedWardrobeItems.Count; i++)
        {
            if (spawnedWardrobeItems[i].gameObject.name.Contains("(Clone)"))
            {
                string pants = spawnedWardrobeItems[i].gameObject.name;
                string cloneName = "(Clone)";
                pants = pants.Replace(cloneName, "");

                spawnedWardrobeItems[i].gameObject.GetComponent<Button>().onClick.AddListener(() => ClickPantsBtn(pants));
            }
        }
    }
    private void ClickPantsBtn(string pants) { charFunctions.ChangePantsBtn(pants); }

    /// <summary>
    /// Same as AddListenerHairBtn, routed to ChangeShoesBtn.
    /// </summary>
    private void AddListenerShoesBtn()
    {
        for (int i = 0; i < spawnedWardrobeItems.Count; i++)
        {
            if (spawnedWardrobeItems[i].gameObject.name.Contains("(Clone)"))
            {
                string shoes = spawnedWardrobeItems[i].gameObject.name;
                string cloneName = "(Clone)";
                shoes = shoes.Replace(cloneName, "");

                spawnedWardrobeItems[i].gameObject.GetComponent<Button>().onClick.AddListener(() => ClickShoesBtn(shoes));
            }
        }
    }
    private void ClickShoesBtn(string shoes) { charFunctions.ChangeShoesBtn(shoes); }

    /// <summary>
    /// Same as AddListenerHairBtn, routed to ChangeEyeBtn.
    /// </summary>
    private void AddListenerEyeBtn()
    {
        for (int i = 0; i < spawnedWardrobeItems.Count; i++)
        {
            if (spawnedWardrobeItems[i].gameObject.name.Contains("(Clone)"))
            {
                string eyes = spawnedWardrobeItems[i].gameObject.name;
                string cloneName = "(Clone)";
                eyes = eyes.Replace(cloneName, "");

                spawnedWardrobeItems[i].gameObject.GetComponent<Button>().onClick.AddListener(() => ClickEyeBtn(eyes));
            }
        }
    }
    private void ClickEyeBtn(string eyes) { charFunctions.ChangeEyeBtn(eyes); }
    #endregion
}
