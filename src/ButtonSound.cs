/*
 * Plays interface sounds for the nearest Button on this object or a parent, using this object's
 * AudioSource: a random hover clip when the pointer enters it and the pressed clip when it is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(AudioSource))]
public class ButtonSound : MonoBehaviour
{
    [Header("Audio")]
    public AudioClip[] hover;
    public AudioClip pressed;

    private Button button;
    private AudioSource sfx;
    private EventTrigger trigger;

    private void Awake() {
        var entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.PointerEnter,
        };
        button = GetComponentInParent<Button>();
        // The EventTrigger is added to the Button's own object, so pointer-enter is detected over
        // the button.
        trigger = button.gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(entry);
        button.onClick.AddListener(OnPressed);
        entry.callback.AddListener(OnEnter);
        sfx = GetComponent<AudioSource>();
    }

    private void OnDestroy() {
        button.onClick.RemoveListener(OnPressed);
        foreach (var entry in trigger.triggers) {
            entry.callback.RemoveListener(OnEnter);
        }
    }

    private void OnEnter(BaseEventData eventData) {
        // With int arguments, Random.Range excludes its upper bound, so any hover index can be
        // picked.
        sfx.PlayOneShot(hover[Random.Range(0, hover.Length)]);
    }

    private void OnPressed() {
        sfx.PlayOneShot(pressed);
    }
}
