/*
 * Shows every inventory item the player has seen, with its current count, as a list in the
 * screen's top-left UI panel. Start creates the list container once, and Update fills it each
 * frame from the world's inventory.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UIElements;

public class InventoryUI : MonoBehaviour
{
    private VisualElement listElement;
    // Start is called before the first frame update
    private void Start()
    {
        // Needs a ScreenUIHolder whose UIDocument has a "top-left" element.
        VisualElement topLeft = FindObjectOfType<ScreenUIHolder>().GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>("top-left");
        listElement = new VisualElement()
        {
            name = "inventory-list"
        };
        topLeft.Add(listElement);
    }

    // Update is called once per frame
    void Update()
    {
        // Because the list is emptied first, the lookup below finds nothing, and each row is
        // created anew every frame with the current name and count.
        listElement.Clear();
        World world = SystemHolder.instance.world;
        foreach (InventoryItemPrototypeId id in Enum.GetValues(typeof(InventoryItemPrototypeId)))
        {
            // The MAX_VALUE entry of the enum is not shown as an item, and items not yet seen stay
            // hidden.
            if (id == InventoryItemPrototypeId.MAX_VALUE) continue;
            if (!world.data.inventory.getSeen(id)) continue;

            VisualElement item = listElement.Q<VisualElement>($"{id}-item");
            if (item == null)
            {
                item = new VisualElement();
                item.AddToClassList("item");
                // Row names follow "{id}-item", which is the name the query above searches for.
                item.name = $"{id}-item";
                item.Add(new Label() { name = "item-name", text = InventoryItemPrototypes.instance[id].name });
                item.Add(new Label() { name = "item-count", text = "0" });
                listElement.Add(item);
            }
            item.Q<Label>("item-name").text = InventoryItemPrototypes.instance[id].name;
            item.Q<Label>("item-count").text = world.data.inventory.getCount(id).ToString();
        }
    }
}
