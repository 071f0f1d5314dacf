/*
 * Groups the inventory's parts into category tabs and shows one tab at a time as a list of item
 * widgets. Open rebuilds the grouping from InventoryManager.Parts. It drops parts that the weapon
 * and phase filters reject, and merges parts that share a template and grade into one entry with a
 * count. It then rebuilds the category buttons, shows the first category and turns on the overlay.
 * A category button calls ChangeTab, which clears the list and spawns one InventoryWindowItem per
 * entry. Configure swaps the weapon filter, and Enable and Disable find spawned items by
 * validation id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Object managing validators (see InventoryWindowItem). It lists all active validators.
/// Can be opened and closed manually, it feeds the inventory and fills all components available at start,
/// or can listen to Detectors announcing parameters to it.
/// </summary>
public class InventoryWindow : MonoBehaviour
{
    /// <summary>
    /// Grouping key: struct equality compares both fields, so parts with the same template and
    /// grade fall into one listed entry.
    /// </summary>
    private struct InventoryItemKey
    {
        public WeaponPart Part;
        public Weapon.Grade Grade;
    }

    /// <summary>
    /// Part is the first part seen for its key and is the one shown. Count is how many filtered
    /// parts share that key.
    /// </summary>
    private struct InventoryItemValue
    {
        public WeaponPartResult Part;
        public int Count;
    }

    public enum Mode
    {
        Click,
        Drag
    }

    public enum PhaseFilterMode
    {
        None, Sharpening, Assembling
    }
    
    /// <summary>
    /// Each spawned item reads this through its InventoryWindow link to decide whether selection
    /// comes from a click or from the end of a drag.
    /// </summary>
    [Header("General Settings")] public Mode ValidationMode = Mode.Click;
    public bool AutoOpen = false;
    
    /// <summary>
    /// When set, Open keeps only parts whose template belongs to this weapon. Null keeps all
    /// weapons.
    /// </summary>
    [Header("Filters")] public Weapon WeaponFilter;
    public PhaseFilterMode PhaseFilter; 
    
    [Header("Categories")]
    public CategoryDefinition[] Categories;

    [Header("Links to components")] public Canvas DragCanvas;
    [SerializeField] private GameObject overlay;
    [SerializeField] private GameObject inventoryWindowItem;
    [SerializeField] private GameObject inventoryWindowCategoryButton;

    private InventoryManager inventory;
    /// <summary>
    /// Category, then key, then entry. Its key order is used both to create the category buttons
    /// and to find which button the selector frame moves to.
    /// </summary>
    private Dictionary<WeaponPart.Type, Dictionary<InventoryItemKey, InventoryItemValue>> inventoryItems;
    private WeaponPart.Type currentTab;
    private GameObject overlayGO;
    
    private GameObject panel;
    private Transform buttonsList;
    private Transform buttonFrame;
    private Transform itemsList;

    [System.Serializable]
    public struct CategoryDefinition
    {
        public WeaponPart.Type Category;
        public Sprite Icon;
        public Sprite HLIcon;
        public string Name;
    }

    /// <summary>
    /// The hierarchy must contain Panel, CategoryButtons/Inner, CategoryButtons/Selector and Items
    /// under this object. Because Awake may call Open, InventoryManager has to be available by
    /// then.
    /// </summary>
    public void Awake()
    {
        inventory = Manager<InventoryManager>.SO;
        
        panel = transform.Find("Panel").gameObject;
        buttonsList = panel.transform.Find("CategoryButtons").Find("Inner");
        buttonFrame = panel.transform.Find("CategoryButtons").Find("Selector");
        itemsList = panel.transform.Find("Items");
        
        if (AutoOpen)
        {
            Open();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Called by Detector
    /// </summary>
    /// <param name="argument">Weapon filter</param>
    public void Configure(object argument)
    {
        // A non-null argument that is not a Weapon makes this cast throw; null clears the filter.
        // A hidden window is not rebuilt and picks up the filter on its next Open.
        WeaponFilter = (Weapon) argument;
        if (panel.activeSelf)
        {
            Close();
            Open();
        }
    }

    public Sprite GetCategorySprite(WeaponPart.Type category)
    {
        // Returns the Icon of the first matching definition, or null when no definition has this
        // category.
        return Categories
            .Where(def => def.Category == category)
            .Select(def => def.Icon)
            .FirstOrDefault();
    }
    
    public string GetCategoryName(WeaponPart.Type category)
    {
        return Categories
            .Where(def => def.Category == category)
            .Select(def => def.Name)
            .FirstOrDefault();
    }

    void Add(InventoryItemValue part)
    {
        Add(part.Part, part.Count);
    }
    
    void Add(WeaponPartResult part, int count = 1)
    {
        var item = Object.Instantiate(inventoryWindowItem).GetComponent<InventoryWindowItem>();
        // Passing false keeps the prefab's local layout values instead of its world position under
        // the list.
        item.transform.SetParent(itemsList, false);

        item.Initialize(part.Id, part.Template.PartName, part.Grade, count);
        // The item reads its validation mode and drag canvas from this link.
        item.InventoryWindow = this;
    }

    void ChangeTab(WeaponPart.Type category)
    {
        currentTab = category;
        // Only the widgets are cleared; the grouped entries are kept so the new tab can be filled
        // from them.
        Empty(false);
        // The coroutine is started by name and waits one frame before moving the selector.
        StartCoroutine("UpdateTabFrame");
        // A category with no entries leaves the list empty and the title unchanged.
        if (!inventoryItems.ContainsKey(currentTab))
            return;
        
        // The first Text found under this object, including inactive ones, receives the category
        // name.
        GetComponentInChildren<Text>(true).text = GetCategoryName(currentTab);
        foreach (var part in inventoryItems[currentTab].Values)
        {
            Add(part);
        }
        
        // Forces the panel to size itself to the new items in this frame instead of the next
        // layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(panel.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Close the window
    /// </summary>
    public void Close()
    {
        // The overlay exists only after OpenOverlay has instantiated it, so it can still be null
        // here.
        if(overlayGO != null)
            overlayGO.SetActive(false);
        panel.SetActive(false);
    }

    public void Disable(int id)
    {
        foreach (var item in GetItemsForId(id)) item.Disable();
    }

    /// <summary>
    /// With full set to true the grouping is dropped as well. Destroy takes effect at the end of
    /// the frame, so childCount stays the same while the loop runs and every child is visited.
    /// </summary>
    void Empty(bool full = true)
    {
        if (full)
        {
            inventoryItems = new Dictionary<WeaponPart.Type, Dictionary<InventoryItemKey, InventoryItemValue>>();
        }

        for (var child = 0; child < itemsList.childCount; child++)
        {
            Object.Destroy(itemsList.GetChild(child).gameObject);
        }
    }

    public void Enable(int id)
    {
        foreach (var item in GetItemsForId(id)) item.Enable();
    }

    IEnumerable<InventoryWindowItem> GetItemsForId(int id)
    {
        // Only active items are searched. Items never initialized report -1 and match only that
        // id.
        return GetComponentsInChildren<InventoryWindowItem>().Where(item => item.ValidationId == id);
    }

    /// <summary>
    /// Open the window, fills inventory items list
    /// </summary>
    public void Open()
    {
        // A full reset, then regrouping. Example: two Ok parts of template A and one Ok part of
        // template B in one category give two entries, A with count 2 and B with count 1.
        Empty();

        foreach (var part in inventory.Parts)
        {
            if(ShouldBeFilteredOut(part))
                continue;
            var key = new InventoryItemKey()
            {
                Part = part.Template,
                Grade = part.Grade
            };
            if (!inventoryItems.ContainsKey(part.Template.Category))
            {
                inventoryItems[part.Template.Category] = new Dictionary<InventoryItemKey, InventoryItemValue>();
            }

            if (inventoryItems[part.Template.Category].ContainsKey(key))
            {
                // A struct stored in a dictionary cannot be changed in place, so a new value with
                // the count plus one is written back.
                inventoryItems[part.Template.Category][key] = new InventoryItemValue()
                {
                    Part = inventoryItems[part.Template.Category][key].Part,
                    Count = inventoryItems[part.Template.Category][key].Count + 1
                };
            }
            else
            {
                inventoryItems[part.Template.Category][key] = new InventoryItemValue()
                {
                    Part = part,
                    Count = 1
                };
            }
        }

        // Buttons are rebuilt before the first tab is shown. If no part passes the filters, no tab
        // is chosen and the list stays empty.
        UpdateButtons();
        if (inventoryItems.Keys.Count > 0)
        {
            ChangeTab(inventoryItems.Keys.First());
        }
        OpenOverlay();
        panel.SetActive(true);
    }

    void OpenOverlay()
    {
        if (overlay != null)
        {
            // The overlay is created once and reused on later opens.
            if (overlayGO == null)
            {
                overlayGO = Instantiate(overlay);
                overlayGO.transform.SetParent(transform);
                // As the first child it is drawn behind the panel. Zero offsets make its edges
                // match its anchors.
                overlayGO.transform.SetAsFirstSibling();
                var rect = overlayGO.GetComponent<RectTransform>();
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
            overlayGO.SetActive(true);
        }
    }

    private bool ShouldBeFilteredOut(WeaponPartResult part)
    {
        // && binds tighter than ||, so a part is dropped when it belongs to another weapon or when
        // the phase rule rejects it. Sharpening keeps only parts whose SharpeningGrade is None.
        // Assembling drops parts graded None or lower.
        return WeaponFilter != null && part.Template.Weapon != WeaponFilter || PhaseFilter switch
        {
            PhaseFilterMode.Sharpening => part.SharpeningGrade != Weapon.Grade.None,
            PhaseFilterMode.Assembling => part.Grade <= Weapon.Grade.None,
            _ => false
        };
    }

    void UpdateButtons()
    {
        for (var child = 0; child < buttonsList.childCount; child++)
        {
            Object.Destroy(buttonsList.GetChild(child).gameObject);
        }

        // One button per category with entries. The foreach variable is a fresh capture on each
        // pass, so each button's listener opens its own category.
        foreach (var tab in inventoryItems.Keys)
        {
            CategoryDefinition? definition = Categories
                .Where(def => def.Category == tab)
                .FirstOrDefault();
            if (definition == null)
                continue;

            var buttonObject = Object.Instantiate(inventoryWindowCategoryButton);
            var button = buttonObject.GetComponent<Button>();
            var spriteState = new SpriteState
            {
                highlightedSprite = definition.Value.HLIcon
            };
            buttonObject.transform.SetParent(buttonsList);
            buttonObject.GetComponent<Image>().sprite = definition.Value.Icon;
            button.onClick.AddListener(() => ChangeTab(tab));
            button.spriteState = spriteState;
        }
    }

    IEnumerator UpdateTabFrame()
    {
        // Waiting one frame lets the layout place the new buttons and lets the destroyed ones go,
        // so child indexes match the key order. Example: if the current tab is the second key, the
        // frame moves to child 1.
        yield return null;
        var idx = inventoryItems.Keys.ToList().FindIndex(k => k == currentTab);
        buttonFrame.position = buttonsList.GetChild(idx).transform.position;
    }
}
