using TMPro;
using UnityEngine;

/// <summary>
/// Store category button; StoreManager sets its label to the category id and wires its Button to
/// Store.ShowCategory.
/// </summary>
public class CategoryButtonManager : MonoBehaviour
{
    public TextMeshProUGUI text;
}
