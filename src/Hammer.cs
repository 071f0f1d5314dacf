using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Controls the hammer at the end of a sword. Also handles collision with sword by sending the HammerHit message to the collided object.
/// </summary>
/// <remarks>
/// Has functions OnHammerHit, which is called when the player presses space. Does raycast, and sends the message to the object that got hit.
/// </remarks>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(AudioSource))]
public class Hammer : MonoBehaviour
{
    // Script config

    [Range(1, 5)] public float Strength = 2; // 1 = small hits (dents, some grabstones), 2 = medium hits, 3 = big hits (gatherers)

    public AudioClip[] WooshSounds; // Audio clips of the woosh effect when the hammer swings down.

    public Vector2[] Vertices => vertices; // Sorted in clock-wise order. Used to find the corners of the hammer in the WheelMinigame script, to check collisions.
    
    // Script variables
    private Vector2 basePosition;
    private Rigidbody2D body;
    private Vector2[] vertices;
    
    private Collider2D hitTarget;
    private float hitTargetYPosition;

    // Script objects
    private AudioSource wooshSource;

    void Awake()
    {
        basePosition = transform.position;
        body = GetComponent<Rigidbody2D>();

        // Generates vertices
        Mesh mesh = GetComponent<Collider2D>().CreateMesh(false, false);
        // Collider vertices in local space, used by the minigame as the hammer's corners.
        List<Vector2> vertices = mesh.vertices.ToList().ConvertAll(v => (Vector2)v);
        Destroy(mesh);

        // Sort the vertices.
        vertices.Sort(new ClockwiseComparer(Vector2.zero));

        // Set.
        this.vertices = vertices.ToArray();

        // Get sound object.
        wooshSource = GetComponent<AudioSource>();
    }

    private void HitTheTarget()
    {
        if (hitTarget != null)
        {
            // Sends the OnHammerHit message to the colliders.
            hitTarget.SendMessage("OnHammerHit", this);

            // Hit effects.
            GetComponentInChildren<ParticleSystem>()?.Play();
            GameObject.Find("Main Camera").SendMessage("Shake", 0.2f);

            // A delay of 0 still defers the return to a later frame instead of starting it inside
            // the hit callback.
            Invoke("ResetPosition", 0);

            // Clearing the target lets Update accept the next swing.
            this.hitTarget = null;

            GetComponent<Animator>().Play("HammerBang");
        }
    }

    private void Woosh()
    {
        // Int Range excludes the upper bound, so every clip can be picked; an empty array throws.
        wooshSource.clip = WooshSounds[UnityEngine.Random.Range(0, WooshSounds.Length)];
        wooshSource.Play();
    }

    private void ResetPosition()
    {
        transform.DOMove(basePosition, 0.2f)
            .OnComplete(() => Manager<GameManager>.SO.Inputs.EnableGameplay());
    }

    public void StartHit()
    {
        // Hits the piece that needs to be hit.
        transform.DOMoveY(hitTargetYPosition, 0.2f).SetEase(Ease.OutBounce).OnComplete(HitTheTarget);
    }

    // Update is called once per frame
    void Update()
    {
        // Input is disabled for a whole swing, from cast to return, so only one hit runs at a
        // time.
        if (!Manager<GameManager>.SO.Inputs.Gameplay) return;

        if (hitTarget == null) // Make sure the sword isn't in the middle of a hit.
        {
            if (Input.GetButtonDown("Hammer Hit"))
            {
                RaycastHit2D[] results = new RaycastHit2D[1];
                // Casts the hammer's own collider shape straight down; only the nearest hit lands
                // in the single slot.
                body.Cast(Vector2.down, results);

                // A distance of 0 means already touching or overlapping, so no swing starts.
                if (results[0].distance > 0 && results[0].collider != null)
                {
                    this.hitTarget = results[0].collider;
                    // Stops 0.01 short of contact so the hammer lands on the surface instead of
                    // sinking into it.
                    hitTargetYPosition = transform.position.y - (results[0].distance + 0.01f);

                    Woosh();

                    GetComponent<Animator>().Play("HammerHit");

                    Manager<GameManager>.SO.Inputs.DisableGameplay();
                }
            }
        }
    }
}
