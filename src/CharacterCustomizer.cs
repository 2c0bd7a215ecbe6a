using UnityEngine;

namespace UMACustomizer
{
    /// <summary>
    /// Only the type of CharacterUIController's customizer field; it has no behaviour of its own.
    /// </summary>
    public class CharacterCustomizer : MonoBehaviour
    {
    }
}
