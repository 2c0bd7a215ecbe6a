// Stand-in for the Modern UI Pack widgets: SliderManager and HorizontalSelector, state and events only.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    public class SliderManager : MonoBehaviour
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] Slider slider;

        /// <summary>Setting the slider hooks its changes to onValueChanged at once, whatever the Awake order.</summary>
        public Slider mainSlider
        {
            get => slider;
            set
            {
                slider?.onValueChanged.RemoveListener(Forward);
                slider = value;
                Hook();
            }
        }

        // Copies made by Instantiate carry the slider field without having hooked it.
        void Awake() => Hook();

        void Hook()
        {
            if (slider == null) return;
            slider.onValueChanged.RemoveListener(Forward);
            slider.onValueChanged.AddListener(Forward);
        }

        void Forward(float value) => onValueChanged.Invoke(value);
    }

    public class HorizontalSelector : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemTitle;
        }

        public List<Item> itemList = new List<Item>();
        public int index;

        public void CreateNewItem(string title)
        {
            itemList.Add(new Item { itemTitle = title });
        }

        public void PreviousClick()
        {
            if (itemList.Count == 0) return;
            index = index <= 0 ? itemList.Count - 1 : index - 1;
        }

        public void ForwardClick()
        {
            if (itemList.Count == 0) return;
            index = index >= itemList.Count - 1 ? 0 : index + 1;
        }
    }
}
