using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Attach this component to a full screen image allow to deactivate it from anywhere.
/// See UIAction to use it.
/// </summary>
[RequireComponent(typeof(Image))]
public class MouseMask : MonoBehaviour
{
    private InputsManager inputs;
    private Image image;
    private EventTrigger trigger;

    void Awake()
    {
        inputs = Manager<InputsManager>.SO;

        image = GetComponent<Image>();
        // Fully transparent so the mask catches clicks without being visible.
        image.color = new Color(1, 1, 1, 0);

        trigger = GetComponent<EventTrigger>();
    }

    void Update()
    {
        // Catches clicks only while gameplay input is disabled.
        image.raycastTarget = !inputs.Gameplay;
    }

    public void AddClickListener(UnityEngine.Events.UnityAction<BaseEventData> callback)
    {
        // Assumes an EventTrigger whose first entry is the click callback.
        trigger.triggers[0].callback.AddListener(callback);
    }

    public void RemoveClickListener(UnityEngine.Events.UnityAction<BaseEventData> callback)
    {
        trigger.triggers[0].callback.RemoveListener(callback);
    }
}
