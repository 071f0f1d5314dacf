/*
 * Two-choice selector that shows only the button at the selected index, with an arrow beside it
 * that is mirrored for index 0. Click stores the index and raises eventTrigger. Update reapplies
 * Select with the stored value every frame, so the display follows the last Click. Configure
 * removes the whole control for a part whose template need not be sharpened.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class WheelModeButton : MonoBehaviour
{
    [Header("Links to components")] [SerializeField] private RectTransform arrow;

    private Button[] buttons;
    private int value = 1;

    [Header("Events")] [SerializeField] private IntGameEvent eventTrigger;
    private float xOffset = 20f;

    private void Awake()
    {
        buttons = GetComponentsInChildren<Button>();
    }

    private void Configure(object argument)
    {
        // Casting with as to a nullable gives null for a null argument or any other type, which
        // leaves the control in place.
        var result = argument as WeaponPartResult?;
        if (result != null && !result.Value.Template.MustBeSharpened)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        Select(value);
    }

    public void Select(int index)
    {
        // Example: index 0 flips the arrow to x scale -1 and puts it 20 units left of that button;
        // any other index keeps normal scale, 20 units to the right.
        var neg = index == 0 ? -1 : 1;
        arrow.localScale = new Vector3(1 * neg, 1, 1);
        arrow.localPosition = buttons[index].GetComponent<RectTransform>().localPosition + new Vector3(xOffset * neg, 0, 0);
        for (var i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(i == index);
        }
    }
    
    /// <summary>
    /// Method called by the onClick event to call by itself the event
    /// </summary>
    public void Click(int index)
    {
        value = index;
        eventTrigger.Raise(index);
    }
}
