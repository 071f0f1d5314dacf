/*
 * Swaps to a highlight sprite while the pointer is over the object and plays a random clip when
 * the pointer enters.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(SpriteRenderer), typeof(Collider2D))]
public class HighlightClickable2D : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private AudioClip[] highlightAudioClips;
    [SerializeField]
    private Sprite highlightSprite;

    private Sprite defaultSprite;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // The starting sprite is cached so that pointer exit can restore it.
        defaultSprite = spriteRenderer.sprite;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        spriteRenderer.sprite = highlightSprite;

        // Random.Range with int arguments excludes the maximum, so the index stays within the
        // array's length.
        Manager<AudioManager>.SO.PlaySFX(highlightAudioClips[Random.Range(0, highlightAudioClips.Length)], false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        spriteRenderer.sprite = defaultSprite;
    }
}
