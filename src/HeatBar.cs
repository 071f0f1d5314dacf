/*
 * Each frame, sets the fill of the child image named "Percentage" from the current metal
 * temperature.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class HeatBar : MonoBehaviour
{
    public Metal metal;
    [SerializeField]
    private FloatReference currentMetalTemperature;


    private Image foreground;
    private Image background;

    private void Awake()
    {
        foreground = transform.Find("Percentage").GetComponent<Image>();
        background = GetComponent<Image>();
    }

    public void Update()
    {
        // The fraction from metal.InverseLerp is mapped onto a fill of 0.054 to 0.8. For example,
        // 0.5 gives 0.054 + 0.5 × 0.746 = 0.427.
        foreground.fillAmount = Mathf.Lerp(0.054f, 0.8f, metal.InverseLerp(currentMetalTemperature.Value));
    }
}
