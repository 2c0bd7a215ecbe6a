// Stand-in for the UMA avatar system: avatar state only (race, wardrobe slots, shared colours, DNA, recipe text), no meshes or textures.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace UMA
{
    /// <summary>What the avatar's build events carry.</summary>
    public class UMAData
    {
    }

    [Serializable]
    public class UMADataEvent : UnityEvent<UMAData>
    {
    }

    public class OverlayColorData
    {
        public string name;
        public Color color;
    }

    /// <summary>Reads and writes one DNA value of the avatar it came from.</summary>
    public class DnaSetter
    {
        readonly Dictionary<string, float> values;
        readonly string name;

        internal DnaSetter(Dictionary<string, float> values, string name)
        {
            this.values = values;
            this.name = name;
        }

        public float Get() => values[name];
        public void Set(float value) => values[name] = value;
    }
}

namespace UMA.CharacterSystem
{
    public class UMAWardrobeRecipe : ScriptableObject
    {
        public string wardrobeSlot;
    }

    public class DynamicCharacterAvatar : MonoBehaviour
    {
        [Flags]
        public enum ChangeRaceOptions { none = 0 }

        [Serializable]
        public class RaceSetter
        {
            public string name;
        }

        const float DefaultDna = 0.5f;
        static readonly string[] DnaNames = { "height", "upperWeight", "lowerWeight", "upperMuscle", "lowerMuscle", "forearmWidth", "armWidth" };

        public RaceSetter activeRace = new RaceSetter { name = "HumanMale" };
        public bool hide;
        public UMADataEvent CharacterCreated = new UMADataEvent();
        public UMADataEvent CharacterUpdated = new UMADataEvent();

        readonly Dictionary<string, UMAWardrobeRecipe> wardrobe = new Dictionary<string, UMAWardrobeRecipe>();
        readonly Dictionary<string, OverlayColorData> colors = new Dictionary<string, OverlayColorData>();
        readonly Dictionary<string, float> dna = DnaNames.ToDictionary(n => n, n => DefaultDna);
        readonly UMAData umaData = new UMAData();
        bool created;

        /// <summary>Saved form of the avatar, as GetCurrentRecipe writes it.</summary>
        class Recipe
        {
            public string race;
            public Dictionary<string, string> wardrobe = new Dictionary<string, string>();
            public Dictionary<string, Color> colors = new Dictionary<string, Color>();
            public Dictionary<string, float> dna = new Dictionary<string, float>();
        }

        public Dictionary<string, UMAWardrobeRecipe> CurrentWardrobeSlots => new Dictionary<string, UMAWardrobeRecipe>(wardrobe);
        public OverlayColorData[] CurrentSharedColors => colors.Values.ToArray();

        /// <summary>
        /// Events fire at once and synchronously here, while UMA builds the avatar over later
        /// frames; CharacterCreated comes only on the first call in this stub.
        /// </summary>
        public void BuildCharacter()
        {
            if (!created)
            {
                created = true;
                CharacterCreated.Invoke(umaData);
            }
            CharacterUpdated.Invoke(umaData);
        }

        // Colours are kept as state only; there are no textures to regenerate.
        public void UpdateColors(bool triggerDirtyUpdate = false)
        {
        }

        public Dictionary<string, DnaSetter> GetDNA() => dna.Keys.ToDictionary(n => n, n => new DnaSetter(dna, n));

        public OverlayColorData GetColor(string name) => colors.TryGetValue(name, out OverlayColorData data) ? data : null;

        public void SetColor(string name, Color color)
        {
            if (!colors.TryGetValue(name, out OverlayColorData data)) colors[name] = data = new OverlayColorData { name = name };
            data.color = color;
        }

        public void ClearColor(string name) => colors.Remove(name);

        public void ClearSlots(Dictionary<string, UMAWardrobeRecipe> slots)
        {
            foreach (string slot in slots.Keys) wardrobe.Remove(slot);
        }

        public void SetSlot(UMAWardrobeRecipe recipe) => wardrobe[recipe.wardrobeSlot] = recipe;

        /// <summary>
        /// UMA looks the named recipe up in its library, but this stub builds a new empty recipe
        /// that carries only the name and slot, so any name is accepted and no items come with it.
        /// </summary>
        public void SetSlot(string slotName, string recipeName)
        {
            var recipe = ScriptableObject.CreateInstance<UMAWardrobeRecipe>();
            recipe.name = recipeName;
            recipe.wardrobeSlot = slotName;
            SetSlot(recipe);
        }

        public void ChangeRace(string racename, ChangeRaceOptions customChangeRaceOptions, bool forceChange)
        {
            if (activeRace.name == racename && !forceChange) return;
            activeRace.name = racename;
            // No keep options exist here, so nothing of the old race stays: wardrobe, colours and DNA reset.
            wardrobe.Clear();
            colors.Clear();
            foreach (string n in dna.Keys.ToList()) dna[n] = DefaultDna;
        }

        /// <summary>
        /// The text is this stub's own JSON of race, slot-to-recipe-name map, colours and DNA, not
        /// UMA's recipe format.
        /// </summary>
        public string GetCurrentRecipe() => JsonConvert.SerializeObject(new Recipe
        {
            race = activeRace.name,
            wardrobe = wardrobe.ToDictionary(p => p.Key, p => p.Value.name),
            colors = colors.ToDictionary(p => p.Key, p => p.Value.color),
            dna = new Dictionary<string, float>(dna),
        });

        /// <summary>Replaces race, wardrobe, colours and DNA with the recipe's, then rebuilds.</summary>
        public void LoadFromRecipeString(string recipeString)
        {
            Recipe recipe = JsonConvert.DeserializeObject<Recipe>(recipeString);
            activeRace.name = recipe.race;
            wardrobe.Clear();
            foreach (var slot in recipe.wardrobe) SetSlot(slot.Key, slot.Value);
            colors.Clear();
            foreach (var color in recipe.colors) SetColor(color.Key, color.Value);
            foreach (string n in dna.Keys.ToList()) dna[n] = recipe.dna.TryGetValue(n, out float v) ? v : DefaultDna;
            BuildCharacter();
        }
    }
}
