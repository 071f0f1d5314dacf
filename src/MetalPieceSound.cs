using UnityEngine;

[RequireComponent( typeof( AudioSource ) )]
public class MetalPieceSound : MonoBehaviour
{
    /// <summary>
    /// Each clip array needs at least one entry, since Play indexes the array chosen by the
    /// category and an empty one has no valid index.
    /// </summary>
    public AudioClip[] cold;
    public AudioClip[] medium;
    public AudioClip[] warm;

    private MetalPiece metalPiece;
    private AudioSource source;

    public void Awake()
    {
        this.source = GetComponent<AudioSource>();
    }

    public void Start()
    {
        // Fetched in Start rather than Awake, so a hammer hit before Start would find no
        // MetalPiece.
        this.metalPiece = GetComponent<MetalPiece>();
    }

    public void Play(Metal.TemperatureCategory category)
    {        
        switch(category)
        {
            case Metal.TemperatureCategory.Cold:
                // The integer Random.Range excludes its upper bound, so three clips give an index
                // of 0, 1 or 2.
                this.source.clip = this.cold[ Random.Range( 0, this.cold.Length ) ];
                break;
            case Metal.TemperatureCategory.Medium:
                this.source.clip = this.medium[ Random.Range( 0, this.medium.Length ) ];
                break;
            case Metal.TemperatureCategory.Warm:
                this.source.clip = this.warm[ Random.Range( 0, this.warm.Length ) ];
                break;
        }

        // A category outside the three cases keeps the previous clip and replays it.
        source.Play();
    }

    public void OnHammerHit(Hammer hammer)
    {
        // The current temperature is mapped to a category by the piece's metal, which then picks
        // the clip pool.
        this.Play( this.metalPiece.Metal.GetTemperatureCategory( this.metalPiece.CurrentTemperature.Value ) );
    }
}
