/*
 * A single row in the inventory list that shows a part's name, grade styling and count. When
 * selected, it raises selectedEvent with its validation id. Selection comes from a click or from
 * finishing a drag, depending on the owning window's ValidationMode, which is Click when no window
 * is set. Dragging moves a copy under a drag container, not the row itself. Disable greys the row
 * and blocks both selection paths until Enable restores the saved colour.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryWindowItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [System.Serializable]
    public struct GradeUIGraphics
    {
        public Sprite Background;
        public Sprite Counter;
    }
    
    [SerializeField] private IntGameEvent selectedEvent;

    [SerializeField] private GradeUIGraphics[] gradeGraphics;

    /// <summary>
    /// Reports -1 until Initialize has set an id.
    /// </summary>
    public int ValidationId => validationId.HasValue ? validationId.Value : -1;
    public InventoryWindow InventoryWindow;
    public Canvas DragCanvas;

    int? validationId;
    GameObject dragCopy;
    bool disabled = false;
    Color savedColor;

    /// <summary>
    /// Falls back from this item's DragCanvas to the window's DragCanvas. With neither set,
    /// GetComponentInParent includes this object, so it returns the item's own transform.
    /// </summary>
    private Transform dragContainer => DragCanvas != null ? DragCanvas.transform : InventoryWindow != null && InventoryWindow.DragCanvas != null ? InventoryWindow.DragCanvas.transform : GetComponentInParent<Transform>();

    private InventoryWindow.Mode validationMode => InventoryWindow != null ? InventoryWindow.ValidationMode : InventoryWindow.Mode.Click;

    public void Initialize(int id, string name, Weapon.Grade? grade = null, int? count = null)
    {
        var counterTransform = transform.Find("Counter");
        validationId = id;
        // Example: name Blade gives "Blade (++)" for Perfect, "Blade (+)" for any grade other than
        // None, Ok or Perfect, and plain "Blade" for None, Ok or a null grade.
        GetComponentInChildren<Text>().text = $"{name}{(grade != null && grade != Weapon.Grade.None && grade != Weapon.Grade.Ok ? (grade == Weapon.Grade.Perfect ? " (++)" : " (+)") : "")}";
        // A null grade compares as false here, so its styling is left as is.
        if (grade > Weapon.Grade.None)
        {
            // The graphics array starts at grade value 1; None gets no grade graphics.
            var graphics = gradeGraphics[(int) grade.Value - 1];
            transform.Find("Inner").GetComponent<Image>().sprite = graphics.Background;
            counterTransform.GetComponent<Image>().sprite = graphics.Counter;
        }

        if (count != null)
        {
            counterTransform.GetComponentInChildren<Text>().text = $"{count.Value}";
        }
        else
        {
            // Without a count the counter object is removed entirely.
            Destroy(counterTransform.gameObject);
        }
    }

    GameObject CreateCopy()
    {
        // The clone keeps this validation id, but its component is disabled so the copy does not
        // run drag or click handling itself. It goes on layer 2, Unity's Ignore Raycast layer, and
        // copies this row's size.
        var copy = Instantiate(gameObject, Vector2.zero, Quaternion.identity);
        copy.GetComponent<InventoryWindowItem>().validationId = validationId;
        copy.GetComponent<InventoryWindowItem>().enabled = false;
        copy.transform.SetParent(dragContainer);
        copy.transform.SetAsLastSibling();
        copy.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
        copy.layer = 2;
        return copy;
    }

    public void Disable()
    {
        if (disabled) return;
        disabled = true;
        // The current colour is saved so Enable can restore it; repeated calls keep the first one.
        savedColor = GetComponent<Image>().color;
        GetComponent<Image>().color = new Color(.54f, .54f, .54f, .8f);
    }

    public void Enable()
    {
        if (!disabled) return;
        disabled = false;
        GetComponent<Image>().color = savedColor;
    }

    /// <summary>
    /// An item without an id raises nothing.
    /// </summary>
    void Select()
    {
        if (this.validationId != null)
            selectedEvent.Raise(this.validationId.Value);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (disabled || validationMode != InventoryWindow.Mode.Drag)
            return;
        // Any leftover copy is removed so at most one copy follows the pointer.
        if (dragCopy != null)
            Destroy(dragCopy);
        dragCopy = CreateCopy();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (disabled || validationMode != InventoryWindow.Mode.Drag)
            return;
        if (dragCopy != null)
            dragCopy.transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The copy is removed before the checks, so it does not outlive the drag even if the item
        // was disabled mid-drag.
        if (dragCopy != null)
            Destroy(dragCopy);
        if (disabled || validationMode != InventoryWindow.Mode.Drag)
            return;
        Select();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (disabled || validationMode != InventoryWindow.Mode.Click)
            return;
        Select();
    }
}
