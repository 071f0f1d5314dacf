using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using ScriptableObjectArchitecture;

public class Wheel : MonoBehaviour
{
    // Script config
    [Header("Mode")]
    public WheelMode Mode;
    /// <summary>
    /// Reference to currentMode. Set to the values in WheelMode enum.
    /// </summary>
    /// <remarks>
    /// This value will be saved to Manager&lt;SaveData&gt; by SaveDataManager.
    /// Reading the value will not read the value from the save data, but only the last set value is returned. For that, call SaveDataManager.GetSaveValues()
    /// </remarks>
    [SerializeField] private IntReference currentMode;
    [Header("Size")]
    public WheelSize Size; // Default size of the wheel. Diameter of the wheel.
    [SerializeField] private float[] actualSizes; // Real sizes of the wheel. The distance from the middle of the wheel to all cursor peaks. Not diameters.
    /// <summary>
    /// Reference to currentSize. Set to the values in actualSizes.
    /// </summary>
    /// <remarks>
    /// A copy of currentSizeFlag, but float instead of int.
    /// </remarks>
    [SerializeField] private FloatReference currentSize;
    /// <summary>
    /// Reference to currentSizeFlag. Set to the values in WheelSize enum.
    /// </summary>
    /// <remarks>
    /// This value will be saved to Manager&lt;SaveData&gt; by SaveDataManager.
    /// Reading the value will not read the value from the save data, but only the last set value is returned. For that, call SaveDataManager.GetSaveValues()
    /// </remarks>
    [SerializeField] private IntReference currentSizeFlag;
    /// <summary>
    /// Reference to currentSpeed.
    /// </summary>
    /// <remarks>
    /// This value will not be saved to Manager&lt;SaveData&gt;.
    /// </remarks>
    [SerializeField] private FloatReference currentSpeed;
    [Header("Speed")]
    public float SpeedIncrement = 20; // Speed gain when clicking
    public float Deceleration = 16; // Deceleration of the wheel

    [Header("Audio")]
    public AudioClip modeChangeClip; // Audio clip for when the mode changes.

    // Script variables
    private float decelerationRate = 1;
    private bool modeChange = false;

    private ParticleSystem particles;
    private AudioSource modeChangeSource;
    private Transform graphics;

    [Header("Events")]
    [SerializeField] private BoolGameEvent sharpeningEvent; // When the wheel is or is not sharpening
    [SerializeField] private IntGameEvent wheelModeChangeEvent; // When the wheel's mode changes

    // Enums
    public enum WheelMode
    {
        Sharpen,
        Polish
    }

    public enum WheelSize
    {
        Small,
        Medium,
        Large
    }

    public void ChangeMode(WheelMode mode)
    {
        Mode = mode;
        currentMode.Value = (int)Mode;
    }

    public void ChangeSize(WheelSize size, bool callChangeGraphicsSize = true)
    {
        Size = size;
        currentSizeFlag.Value = (int)Size;

        // Indexes actualSizes by the enum value, so actualSizes needs one entry per WheelSize, in
        // Small, Medium, Large order, or this throws.
        currentSize.Value = actualSizes[currentSizeFlag.Value];

        if (callChangeGraphicsSize)
        {
            // Passing false leaves the child graphics at the old size, so a caller can wait for
            // the wheel to stop before swapping them.
            BroadcastMessage("ChangeGraphicsSize", size, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Int overload so it can be wired to an int event or UI; the cast is unchecked, and a value
    /// outside WheelSize fails at the actualSizes lookup.
    /// </summary>
    public void ChangeSize(int size)
    {
        // Stops sparks and the sharpening sound before the resize starts.
        sharpeningEvent.Raise(false);

        IEnumerator ChangeSizeRoutine()
        {
            ChangeSize((WheelSize)size, false);

            Manager<GameManager>.SO.Inputs.DisableGameplay();
            // Brakes twenty times faster than normal; input stays off until the speed reaches
            // zero.
            decelerationRate = 20;

            // Relies on Update to drive the speed down; it stops at zero.
            while (currentSpeed.Value > 0)
            {
                yield return null;
            }

            decelerationRate = 1;

            // The visible wheel swaps only once it has stopped, using the size already stored
            // above.
            BroadcastMessage("ChangeGraphicsSize", Size, SendMessageOptions.DontRequireReceiver);

            Manager<GameManager>.SO.Inputs.EnableGameplay();
        }

        StartCoroutine(ChangeSizeRoutine());
    }

    void Awake()
    {
        // Pushes the inspector values into the shared references so listeners start from the same
        // mode and size.
        ChangeMode(Mode);
        ChangeSize(Size, false);

        sharpeningEvent.AddListener(OnSharpeningEvent);
        wheelModeChangeEvent.AddListener(OnWheelModeChange);

        Manager<GameManager>.SO.Inputs.EnableGameplay();
        // Clears any speed left in the shared reference from a previous scene or run.
        currentSpeed.Value = 0;

        particles = GetComponentInChildren<ParticleSystem>();

        if (modeChangeClip != null)
        {
            modeChangeSource = gameObject.AddComponent<AudioSource>();
            modeChangeSource.outputAudioMixerGroup = Manager<GameManager>.SO.SFXMixerGroup;
            modeChangeSource.clip = modeChangeClip;
        }

        graphics = transform.Find("Graphics");
    }

    // Update is called once per frame
    void Update()
    {
        // Every tap adds a fixed burst of speed; at the defaults, 20 per tap against 16 lost per
        // second.
        if (Manager<GameManager>.SO.Inputs.GetGameplayButtonDown("Wheel"))
        {
            currentSpeed.Value += SpeedIncrement;
        }
        // Speed stops at zero while idle, so a tap always starts the wheel.
        currentSpeed.Value = Mathf.Max(currentSpeed.Value - Deceleration * decelerationRate * Time.deltaTime, 0); // Player has to spam space to keep the wheel going.

        // Set by the mode change coroutine once the wheel has stopped, so the slide starts on the
        // main thread in Update.
        if (modeChange)
        {
            modeChange = false;

            modeChangeSource?.Play();

            // Clears any running slide first, so two quick mode changes do not fight over the
            // position.
            DOTween.Kill(graphics);
            // Toggles the graphics between x 0 and x 18 over one second; gameplay input returns
            // only when the slide ends.
            graphics.DOMoveX(graphics.position.x <= 0 ? 18 : 0, 1)
                .OnComplete(() => Manager<GameManager>.SO.Inputs.EnableGameplay());
        }

        if (currentSpeed.Value <= 0)
        {
            particles.Stop();
        }
    }

    private void OnDestroy()
    {
        sharpeningEvent.RemoveListener(OnSharpeningEvent);
        wheelModeChangeEvent.RemoveListener(OnWheelModeChange);
    }

    private void OnSharpeningEvent(bool isSharpening)
    {
        // Sparks show only while the blade touches a moving wheel.
        if (isSharpening && currentSpeed.Value > 0)
        {
            particles.Play();
        }
        else
        {
            particles.Stop();
        }
    }

    private void OnWheelModeChange(int value)
    {
        sharpeningEvent.Raise(false);

        IEnumerator ModeChange()
        {
            ChangeMode((WheelMode)value);

            Manager<GameManager>.SO.Inputs.DisableGameplay();
            decelerationRate = 20;

            while (currentSpeed.Value > 0)
            {
                yield return null;
            }

            decelerationRate = 1;

            // Gameplay stays disabled here; Update turns it back on after the slide completes.
            modeChange = true;
        }

        StartCoroutine(ModeChange());
    }
}
