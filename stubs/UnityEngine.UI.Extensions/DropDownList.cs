// Stand-in for the DropDownList control of the Unity UI Extensions asset: only the members the game
// calls (Items[i].Caption, OnSelectionChanged). Its items come from the scene (serialized list). At
// Start it builds its own UI under it: a header button "Selected" whose text is the chosen caption,
// and a hidden "List" with one button per item, named after the caption. Pressing the header opens or
// closes the list; pressing an item selects it, closes the list and raises OnSelectionChanged with
// the item's index.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    [Serializable]
    public class DropDownListItem
    {
        public string Caption = "";
    }

    public class DropDownList : MonoBehaviour
    {
        public List<DropDownListItem> Items = new List<DropDownListItem>();

        /// <summary>Raised with the index in Items of the item the user picked.</summary>
        public event Action<int> OnSelectionChanged;

        private Text selectedText;
        private GameObject list;

        private void Start()
        {
            GameObject header = new GameObject("Selected", typeof(Image), typeof(Button));
            header.transform.SetParent(transform, false);
            selectedText = AddLabel(header, "");
            header.GetComponent<Button>().onClick.AddListener(() => list.SetActive(!list.activeSelf));

            list = new GameObject("List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < Items.Count; i++)
            {
                int index = i;
                string caption = Items[i] == null ? "" : Items[i].Caption;
                GameObject item = new GameObject(caption, typeof(Image), typeof(Button));
                item.transform.SetParent(list.transform, false);
                AddLabel(item, caption);
                item.GetComponent<Button>().onClick.AddListener(() => Select(index));
            }
            list.SetActive(false);
        }

        private static Text AddLabel(GameObject owner, string caption)
        {
            GameObject label = new GameObject("Text", typeof(Text));
            label.transform.SetParent(owner.transform, false);
            Text text = label.GetComponent<Text>();
            text.text = caption;
            return text;
        }

        private void Select(int index)
        {
            selectedText.text = Items[index] == null ? "" : Items[index].Caption;
            list.SetActive(false);
            OnSelectionChanged?.Invoke(index);
        }
    }
}
