/*
 * Shows and hides a template overlay that compares the graded piece with the weapon part's
 * template sprite. Show disables gameplay input and the piece, moves the piece into a fixed
 * comparison pose while saving its transform, and passes the grade to a Fungus flowchart. Hide
 * reverses this, so the two must alternate, which Toggle ensures.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Fungus;

public class Template : MonoBehaviour
{
    [Header("General"), SerializeField]
    private WeaponPart debugWeapon;

    [Header("Links to components")]
    public AGradable gradable;
    public MouseMask overlay;
    public Flowchart flowchart;

    [Header("Audio"), SerializeField]
    private AudioClip clipOpen;

    [SerializeField]
    private AudioClip clipClose;

    Vector3 defaultPosition, savedPosition, savedRotation, savedScale;

    WeaponPart weapon;
    bool active;

    void Awake() {
        var sr = GetComponent<SpriteRenderer>();
        sr.enabled = active = false;
        // The comparison pose sits 1.5 units below where the graded piece starts.
        defaultPosition = gradable.transform.position + new Vector3(0f, -1.5f);
        if (debugWeapon)
        {
            Configure(new WeaponPartResult()
            {
                Template = debugWeapon,
            });
        }
    }

    public void Configure(object argument) {
        if (argument is WeaponPartResult result)
        {
            weapon = result.Template;
            // The template sprite goes on the second SpriteRenderer found under this object.
            GetComponentsInChildren<SpriteRenderer>()[1].sprite = weapon.SmithingTemplate;
        }
    }

    public void Hide() {
        GetComponent<AudioSource>().PlayOneShot(clipClose);   
        active = false;
        // Input, the renderer and the piece's SetEnabled are restored only when the 0.3-second
        // slide finishes, while the piece starts returning at once.
        transform.DOMoveY(10f, 0.3f).OnComplete(() => {
            GetComponent<Renderer>().enabled = active;
            Manager<GameManager>.SO.Inputs.EnableGameplay();
            gradable.gameObject.SendMessage("SetEnabled", true, SendMessageOptions.DontRequireReceiver);
            flowchart.ExecuteBlock("Reset text");
            if (overlay) {
                overlay.RemoveClickListener(Hide);
            }
        });
        RestoreMetalPieceFromComparison();
    }

    /// <summary>
    /// This overload lets event-system callbacks that pass BaseEventData close the overlay.
    /// </summary>
    public void Hide(BaseEventData pointerEvent) {
        Hide();
    }

    void MoveMetalPieceToComparison()
    {
        // The piece's transform is saved here so Hide can restore it, so Show must run before
        // Hide.
        savedPosition = gradable.transform.position;
        savedRotation = gradable.transform.eulerAngles;
        savedScale = gradable.transform.localScale;
        gradable.transform.DOMove(defaultPosition, 0.3f);
        gradable.transform.DORotate(Vector3.zero, 0.3f);
        gradable.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    void RestoreMetalPieceFromComparison()
    {
        gradable.transform.DOMove(savedPosition, 0.3f);
        gradable.transform.DORotate(savedRotation, 0.3f);
        gradable.transform.localScale = savedScale;
    }

    public void Show() {
        GetComponent<AudioSource>().PlayOneShot(clipOpen);

        active = true;
        Manager<GameManager>.SO.Inputs.DisableGameplay();
        GetComponent<Renderer>().enabled = active;
        transform.DOMoveY(1f, 0.3f);

        MoveMetalPieceToComparison();
        gradable.gameObject.SendMessage("SetEnabled", false, SendMessageOptions.DontRequireReceiver);

        // A failed piece sends -1 to the flowchart instead of its grade.
        flowchart.SetIntegerVariable("Grade", !gradable.IsFailed ? (int)gradable.Grade : -1);
        flowchart.ExecuteBlock("Update text");

        if (overlay) {
            overlay.AddClickListener(Hide);
        }
    }

    public void Toggle() {
        if (active) {
            Hide();
        } else {
            Show();
        }
    }
}
