/*
 * Keeps the chosen camera perspective as an index into playerPerspectives, stepped by arrow
 * buttons with wraparound and shown on a label. SaveChanges turns index 0 or 1 into isFirstPerson
 * and stores both the index and the flag in PlayerPrefs.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public class GSGeneral : MonoSingleton<GSGeneral>
{
    [Header("Player Perspective Settings")]
    [SerializeField]
    [Tooltip("Options to fill Player Perspective Dropdown Options")]
    private int selectedPerspective;

    public List<string> playerPerspectives;
    public TMP_Text perspectiveLabel;

    public bool isFirstPerson;

    public const string ISFIRSTPERSON_SETTING = "isFirstPerson", PERSPECTIVEINDEX = "selectedPerspective";

    public override void Init()
    {
        // An index never saved reads as 0, the first entry.
        selectedPerspective = PlayerPrefs.GetInt(PERSPECTIVEINDEX);
        UpdatePersLabel();
    }

    /// <summary>
    /// With two perspectives, stepping left from 0 wraps to 1.
    /// </summary>
    public void PersLeft()
    {
        selectedPerspective--;

        if (selectedPerspective < 0)
        {
            selectedPerspective = playerPerspectives.Count - 1;
        }

        UpdatePersLabel();
    }

    public void PersRight()
    {
        selectedPerspective++;

        if (selectedPerspective > playerPerspectives.Count - 1)
        {
            selectedPerspective = 0;
        }

        UpdatePersLabel();
    }

    public void UpdatePersLabel()
    {
        perspectiveLabel.text = $"{playerPerspectives[selectedPerspective]}";
    }

    /// <summary>
    /// Sets the index without refreshing the label.
    /// </summary>
    public void SelectFirstPersonView()
    {
        selectedPerspective = 0;
    }

    public void SelectThirdPersonView()
    {
        selectedPerspective = 1;
    }

    public void SaveChanges()
    {
        Debug.Log($"General Settings Saved");
        // Only 0 and 1 are mapped; any other index leaves isFirstPerson as it was, and the index
        // is still saved.
        switch (selectedPerspective)
        {
            case 0:
                isFirstPerson = true;
                break;
            case 1:
                isFirstPerson = false;
                break;
        }

        PlayerPrefs.SetInt(PERSPECTIVEINDEX, selectedPerspective);
        PlayerPrefs.SetString(ISFIRSTPERSON_SETTING, isFirstPerson.ToString());
    }
}
