/*
 * Plays music through two AudioSources that are created on first use, one of them marked as main.
 * Crossfade starts the new clip on the other source at zero volume, fades the two with DOTween,
 * and then makes that source the main one. clip, Play and the loop flag act only on the main
 * source, while Stop, DoFade and VolumeToZero act on every source created so far.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class DualAudioSource : MonoBehaviour
{
	public AudioClip       clip
	{
		set { source.clip = value; }
		get { return source.clip; }
	}
	public bool            loop;
	public AudioMixerGroup outputAudioMixerGroup;

	private AudioSource[]	sources = new AudioSource[2];
	private int             currentMainSource = 0;

	/// <summary>
	/// Reading this property creates the main source if it does not exist yet.
	/// </summary>
	private AudioSource     source { get { return Get(this.currentMainSource); }}

	// ----- private -----

	private AudioSource Get(int i)
	{
		if (sources[i] == null)
		{
			sources[i]						 = gameObject.AddComponent<AudioSource>();
			sources[i].outputAudioMixerGroup = outputAudioMixerGroup;
		}

		return sources[i];
	}

	private void Awake()
	{
		// Creates source 0 and applies the loop setting to it.
		SwitchMainSourceTo(0);
	}

	private void OnDestroy()
	{
		foreach (var targetSource in sources)
			DOTween.Kill(targetSource);
	}

	// ----- public -----

	public void Crossfade(AudioClip newClip, float fadeDuration)
	{
		// Toggles between the two sources: 0 becomes 1 and 1 becomes 0.
		int   newMainSourceIndex        = (currentMainSource == 0) ? 1 : 0;
		var          currentSource = source;
		AudioSource newSource      = Get(newMainSourceIndex);

		// Killing the running tweens first stops an unfinished earlier fade from fighting the new
		// one.
		DOTween.Kill(currentSource);
		DOTween.Kill(newSource);

		newSource.volume = 0;
		newSource.clip   = newClip;
		newSource.Play();

		// The old source is stopped only after its fade-out completes.
		currentSource.DOFade(0, fadeDuration)
			.OnComplete(() => currentSource.Stop());
		newSource.DOFade(1, fadeDuration);

		SwitchMainSourceTo(newMainSourceIndex);
	}

	public void DoFade(float to, float duration)
	{
		foreach (var targetSource in sources)
			if (targetSource != null)
			{
				DOTween.Kill(targetSource);
				targetSource.DOFade(to, duration);
			}
	}

	public void Play()
	{
		// Stopping both sources first cuts off any fade-out still playing on the other source.
		Stop();
		source.Play();
	}

	public void Stop()
	{
		foreach (var targetSource in sources)
		{
			if (targetSource == null)
				continue;

			targetSource.Stop();
		}
	}

	private void SwitchMainSourceTo(int i)
	{
		// The outgoing source stops looping so it can end, and the new main source takes the
		// component's loop flag.
		source.loop            = false;
		this.currentMainSource = i;
		source.loop            = loop;

	}

	public void VolumeToZero()
	{
		foreach (var targetSource in sources)
			if (targetSource != null)
			{
				DOTween.Kill(targetSource);
				targetSource.volume = 0;
			}
	}
 }
