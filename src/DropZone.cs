/*
 * A slot that accepts the one weapon part whose template matches the slot's sibling position in
 * the weapon's part list. Hovering checks the item on the parent DropZones' drag layer and tints
 * the slot green or red. A later drop event fills the slot only if that check passed and the
 * dropped inventory part has the same template. DropZones reads IsFilled and PartResult.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DG.Tweening;
using ScriptableObjectArchitecture;

[RequireComponent (typeof(AudioSource))]
public class DropZone : MonoBehaviour
{
    public bool IsFilled { get; private set; } = false;
    private bool canDrop = false;

    [Header ("Audio")]
    public AudioClip dropClip;

    [Header ("Events")]
    [SerializeField] private IntGameEvent dropItemEvent;

    private WeaponPart partTemplate;
    private AudioSource sfx;

    private InventoryWindowItem draggedItem
    {
        // Resolved on every read: the first InventoryWindowItem under the parent's drag layer, or
        // null if either link is missing.
        get => GetComponentInParent<DropZones> ()?.DragLayer?.GetComponentInChildren<InventoryWindowItem> ();
    }
    public WeaponPartResult? PartResult { get; private set; }

    private void Awake ()
    {
        sfx = GetComponent<AudioSource> ();
        dropItemEvent.AddListener (OnItemDrop);
    }

    public void Configure (object argument)
    {
        var weapon = (Weapon) argument;
        var id = transform.GetSiblingIndex ();

        // Example: for a three-part weapon, the slots at indexes 0 to 2 take parts 0 to 2, and a
        // slot at index 3 hides itself.
        if (id >= 0 && id < weapon.Parts.Length)
            partTemplate = weapon.Parts[id];
        else
            gameObject.SetActive (false);
    }

    private GameObject CreateSprite (WeaponPartResult part)
    {
        var obj = new GameObject (part.Template.Weapon.WeaponName + "-" + part.Template.PartName);
        var sr = obj.AddComponent<SpriteRenderer> ();

        obj.transform.SetSiblingIndex (transform.GetSiblingIndex () + 1);
        sr.sprite = part.Template.GetFinalSprite (part);
        obj.transform.position = transform.position;
        obj.transform.eulerAngles = new Vector3 (0, 0, 90f);
        obj.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
        sr.sortingOrder = 1;

        return obj;
    }

    private void OnDestroy ()
    {
        dropItemEvent.RemoveListener (OnItemDrop);
    }

    private void OnItemDrop (int id)
    {
        // canDrop is set only by a matching hover and cleared on exit, so drops anywhere else are
        // ignored.
        if (!canDrop) return;

        var invItem = Manager<InventoryManager>.SO.Parts[id];

        if (invItem.Template != partTemplate) return;

        PartResult = invItem;
        IsFilled = true;

        GetComponentInChildren<Text> ().text = invItem.Template.PartName;
        sfx.PlayOneShot (dropClip);
    }

    public void OnPointerEnter ()
    {
        if (draggedItem == null) return;

        var dragTemplate = Manager<InventoryManager>.SO.Parts[draggedItem.ValidationId].Template;
        canDrop = dragTemplate == partTemplate;

        GetComponent<Image> ().color = canDrop ? Color.green : Color.red;
    }

    public void OnPointerExit ()
    {
        canDrop = false;

        GetComponent<Image> ().color = Color.white;
    }
}
