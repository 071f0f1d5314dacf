using UnityEngine;
using ScriptableObjectArchitecture;

/// <summary>
/// Controls the graphics of the wheel. Positions and size based on the values of WheelSize enum.
/// </summary>
/// <remarks>
/// Scrolling effect is toggled when the wheel gets activated.
/// The scrolling effect is also dependent on the given speed.
/// </remarks>
public class WheelGraphics : MonoBehaviour
{
    [SerializeField] private FloatReference speed; // Reference to the wheel's speed. Controls the scrolling of the wheel's materials.
    [SerializeField] private float speedRatio = 100; // Ratio of speed per second.

    // Local variables
    private GameObject small;
    private GameObject medium;
    private GameObject large;

    private Material material;
    private float offset;

    void Awake()
    {
        small = transform.Find("SmallWheel").gameObject;
        medium = transform.Find("MediumWheel").gameObject;
        large = transform.Find("BigWheel").gameObject;

        Wheel wheel = GetComponentInParent<Wheel>();
        if (wheel != null)
        {
            ChangeGraphicsSize(wheel.Size);
        }
    }

    public void ChangeGraphicsSize(Wheel.WheelSize size)
    {
        small.SetActive(size == Wheel.WheelSize.Small);
        medium.SetActive(size == Wheel.WheelSize.Medium);
        large.SetActive(size == Wheel.WheelSize.Large);

        switch (size)
        {
            // Uses the shared material, so the scroll offset applies to every renderer using that
            // asset.
            case Wheel.WheelSize.Small: material = small.GetComponent<SpriteRenderer>().sharedMaterial; break;
            case Wheel.WheelSize.Medium: material = medium.GetComponent<SpriteRenderer>().sharedMaterial; break;
            case Wheel.WheelSize.Large: material = large.GetComponent<SpriteRenderer>().sharedMaterial; break;
        }

        // Each size restarts scrolling from the top of its own texture.
        offset = 0;
    }

    public void Update()
    {
        // Scroll distance per second is speed divided by speedRatio; speed 250 with ratio 100
        // moves 2.5 units a second.
        offset += Time.deltaTime * (speed.Value / speedRatio);
        offset = offset % material.mainTexture.height; // Reset offset to 0 after it goes past the end of the texture. Texture height determines the position of the point where the material repeats.
        // Needs a shader with an _Offset property; ChangeGraphicsSize must have run first, or
        // material is null.
        material.SetVector("_Offset", new Vector2(0, offset));
    }
}
