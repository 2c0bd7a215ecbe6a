using UMA.CharacterSystem;
using UnityEngine;

namespace UMACustomizer
{
    /// <summary>
    /// Sits on the avatar; each wardrobe button puts the recipe of that name on its slot and
    /// rebuilds.
    /// </summary>
    public class CharacterCreator : MonoBehaviour
    {
        private DynamicCharacterAvatar avatar;

        private void Awake()
        {
            avatar = GetComponent<DynamicCharacterAvatar>();
        }

        public void ChangeHairBtn(string name) { Wear("Hair", name); }
        public void ChangeShirtBtn(string name) { Wear("Chest", name); }
        public void ChangePantsBtn(string name) { Wear("Legs", name); }
        public void ChangeShoesBtn(string name) { Wear("Feet", name); }
        public void ChangeEyeBtn(string name) { Wear("Eyes", name); }

        private void Wear(string slot, string recipeName)
        {
            avatar.SetSlot(slot, recipeName);
            avatar.BuildCharacter();
            Debug.Log($"[CharacterCreator] {recipeName} on {slot}.");
        }
    }
}
