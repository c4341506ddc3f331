using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that opens a list of items. Picking one closes the list, shows the item on the
/// button and raises itemSelected. items[0] is the "all" item.
/// </summary>
public class DropdownButton : MonoBehaviour
{
    public delegate void ItemSelectedEvent(string item);
    public event ItemSelectedEvent itemSelected;

    public List<string> items = new List<string>();

    public Text label;
    public RectTransform list;
    /// <summary>
    /// Copied once per item; its child Text shows the item.
    /// </summary>
    public Button itemTemplate;
    public float itemHeight = 60f;

    void Start()
    {
        if (itemTemplate != null)
            itemTemplate.gameObject.SetActive(false);
        close();
        if (items.Count > 0)
            showSelected(items[0]);
    }

    /// <summary>
    /// Replaces the items and rebuilds the list.
    /// </summary>
    public void setItems(IEnumerable<string> newItems)
    {
        items = new List<string>(newItems);
        if (list != null && itemTemplate != null)
        {
            foreach (Transform child in list)
            {
                if (child != itemTemplate.transform)
                    Destroy(child.gameObject);
            }
            for (int i = 0; i < items.Count; i++)
            {
                string item = items[i];
                Button button = Instantiate(itemTemplate, list);
                button.name = "Item " + i;
                button.gameObject.SetActive(true);
                button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -i * itemHeight);
                Text text = button.GetComponentInChildren<Text>(true);
                if (text != null)
                    text.text = item;
                button.onClick.AddListener(() => select(item));
            }
            list.sizeDelta = new Vector2(list.sizeDelta.x, items.Count * itemHeight);
        }
        if (items.Count > 0)
            showSelected(items[0]);
    }

    public void toggle()
    {
        if (list != null)
            list.gameObject.SetActive(!list.gameObject.activeSelf);
    }

    public void close()
    {
        if (list != null)
            list.gameObject.SetActive(false);
    }

    public void select(string item)
    {
        close();
        showSelected(item);
        if (itemSelected != null)
            itemSelected(item);
    }

    private void showSelected(string item)
    {
        if (label != null)
            label.text = item.ToUpper();
    }
}
