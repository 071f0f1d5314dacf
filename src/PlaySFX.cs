/*
 * Fungus command that asks the audio manager to play a sound effect and passes on the keepAlive
 * flag.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Hammer Song",
			 "Play SFX",
			 "Play a thing.")]
public class PlaySFX : Command
{
	[SerializeField]
	private AudioClip	clip;
	[SerializeField]
	private bool		keepAlive;

	// ----- public -----

	public override void OnEnter()
	{
		// With no clip the sound is skipped, but the flow still continues.
		if (clip != null)
			Manager<AudioManager>.SO.PlaySFX(clip, keepAlive);
		Continue();
	}

	public override string GetSummary()
	{
		if (clip == null)
			return "Error: Please select an audio clip";

		return "Play SFX: " + clip.name;
	}
	
	public override Color GetButtonColor()
	{
		return Color.magenta;
	}
}
