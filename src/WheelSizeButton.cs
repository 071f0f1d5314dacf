/*
 * Moves the frame over the button that matches the shared IntReference value each frame, counting
 * buttons from the end.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class WheelSizeButton : MonoBehaviour
{
    [SerializeField] private IntReference value;

    [Header("Links to components")] [SerializeField]
    private RectTransform frame;

    private Button[] buttons;

    private void Awake()
    {
        buttons = GetComponentsInChildren<Button>();
    }

    private void Update()
    {
        Select(value.Value);
    }

    public void Select(int index)
    {
        // Example with three buttons: value 0 selects the last button found (index 2), and value 2
        // selects the first.
        index = buttons.Length - 1 - index;
        frame.position = buttons[index].GetComponent<RectTransform>().position;
    }
}
