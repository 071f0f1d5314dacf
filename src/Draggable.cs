/*
 * Lets the player drag the object with the mouse inside a rectangle and plays optional grab and
 * release clips. Awake turns the serialized rectangle's position from local into world space once.
 * Mouse-down records the offset between the object and the cursor, and dragging reapplies that
 * offset so the grab point stays under the cursor. Movement and sounds are skipped while the
 * gameplay input flag is false.
 */
using UnityEngine;

public class Draggable : MonoBehaviour
{
    public Rect constraints;

    public AudioClip grabSound;
    public AudioClip releaseSound;

    private Vector3 offset;

    private AudioSource soundSource;

    private void Awake()
    {
        // Only the position is transformed. The size keeps its serialized units, so scale or
        // rotation on the transform does not resize the rectangle.
        constraints = new Rect(transform.TransformPoint(constraints.position), constraints.size);

        // The audio source is added only when a clip exists. Each play call below checks its own
        // clip first.
        if (grabSound != null || releaseSound != null)
        {
            soundSource = gameObject.AddComponent<AudioSource>();
            soundSource.outputAudioMixerGroup = Manager<GameManager>.SO.SFXMixerGroup;
        }
    }

    private void OnMouseDown()
    {
        // The offset is recorded before the gameplay check, so it is updated even while input is
        // disabled.
        offset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if (!Manager<GameManager>.SO.Inputs.Gameplay) return;

        if (grabSound != null)
        {
            soundSource.PlayOneShot(grabSound);
        }
    }

    private void OnMouseUp()
    {
        if (!Manager<GameManager>.SO.Inputs.Gameplay) return;

        if (releaseSound != null)
        {
            soundSource.PlayOneShot(releaseSound);
        }
    }

    private void OnMouseDrag()
    {
        if (!Manager<GameManager>.SO.Inputs.Gameplay) return;

        Vector2 cursor = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Example: cursor x of 2.0 plus offset x of 0.5 gives 2.5, which is then clamped to
        // xMin..xMax. The z position keeps the object's own depth.
        transform.position = new Vector3(Mathf.Clamp(cursor.x + offset.x, constraints.xMin, constraints.xMax), Mathf.Clamp(cursor.y + offset.y, constraints.yMin, constraints.yMax), transform.position.z);
    }
}
