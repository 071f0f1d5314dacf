/*
 * Checks the game's audio through the shared AudioManager. A scene's AudioAtmosphere sets the
 * clips of the two AudioSource components on the "AudioManager" object, which must stay the same
 * components after each load. One-shot effects appear as "[AudioManager] name" objects that end
 * with their clip. Each test registers its scenes, loads one with ChangeScene plus one Host.Frame,
 * and reads the sources by index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AudioTests : EngineTest
{
    readonly AudioClip Wind, Rain, Song;

    public AudioTests() => (Wind, Rain, Song) = (Clip("Wind", 0.25f), Clip("Rain", 0.25f), Clip("Song", 0.25f));

    /// <summary>
    /// Samples are seconds times the 100 Hz rate, truncated: 0.25 s gives 25, 0.5 s gives 50 and 5
    /// s gives 500.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);
    static AudioManager Audio => Manager<AudioManager>.SO;
    /// <summary>
    /// Index 0 is read as the atmosphere source and index 1 as the music source.
    /// </summary>
    static AudioSource[] Sources => GameObject.Find("AudioManager").GetComponents<AudioSource>();

    static void Scene(string name, AudioClip atmosphere, AudioClip music) => Host.RegisterScene(name, () =>
    {
        var sound = new GameObject(name).AddComponent<AudioAtmosphere>();
        (sound.Atmosphere, sound.Music) = (atmosphere, music);
    });

    static void Load(string name)
    {
        Game.ChangeScene(name);
        Host.Frame();
    }

    [Fact]
    public void ManagerSourcesOutliveSceneChangesAndOneShotsEnd()
    {
        Scene("Smithy", Wind, Song);
        Scene("Smithing", Rain, Song);
        Load("Smithy");
        var (atmosphere, music) = (Sources[0], Sources[1]);
        Assert.Equal((Wind, Song, true, true), (atmosphere.clip, music.clip, atmosphere.isPlaying, music.isPlaying));

        // Clang (0.5 s) is played with the flag set and Hiss (5 s) without it. After the load only
        // Clang's object remains, still under AudioManager, so the flag is what lets a one-shot
        // outlive a scene change.
        Audio.PlaySFX(Clip("Clang", 0.5f), true);
        Audio.PlaySFX(Clip("Hiss", 5f));
        Load("Smithing");
        Assert.Equal(new[] { atmosphere, music }, Sources);
        Assert.Equal((Rain, Song, true), (atmosphere.clip, music.clip, atmosphere.isPlaying));
        Assert.Equal("AudioManager", GameObject.Find("[AudioManager] Clang").transform.parent.name);
        Assert.Null(GameObject.Find("[AudioManager] Hiss"));

        // The 30 frames are expected to outlast Clang's half second, after which its object is
        // gone while the music keeps playing.
        Host.Frames(30);
        Assert.Null(GameObject.Find("[AudioManager] Clang"));
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void UnchangedClipsAreLeftAloneAndNullStops()
    {
        Audio.PlayMusic(Song);
        Scene("Smithy", null, null);
        Load("Smithy");
        Assert.Equal(new AudioClip[] { null, null }, Sources.Select(s => s.clip));

        var atmosphere = Resources.FindObjectsOfTypeAll<AudioAtmosphere>().Single();
        void Set(AudioClip clip, AudioClip music)
        {
            atmosphere.SetAtmosphere(clip);
            atmosphere.SetMusic(music);
        }
        Set(Wind, Song);
        Assert.Equal(new[] { true, true }, Sources.Select(s => s.isPlaying));
        foreach (var source in Sources) source.Stop();
        // With the sources stopped by hand, setting the same clips again does not restart them: an
        // unchanged clip is left alone.
        Set(Wind, Song);
        Assert.Equal(new[] { false, false }, Sources.Select(s => s.isPlaying));
        // A null atmosphere clears that source and leaves it stopped, while a different music clip
        // replaces Song and plays.
        Set(null, Rain);
        Assert.Equal(new[] { null, Rain }, Sources.Select(s => s.clip));
        Assert.Equal(new[] { false, true }, Sources.Select(s => s.isPlaying));
    }

    [Fact]
    public void ButtonSoundPlaysHoverAndPressedClips()
    {
        var go = new GameObject("Button", typeof(Button));
        var child = new GameObject("Label");
        child.transform.SetParent(go.transform);
        // The child is inactive while the clips are assigned, so ButtonSound already has them when
        // it is enabled.
        child.SetActive(false);
        var sound = child.AddComponent<ButtonSound>();
        (sound.hover, sound.pressed) = (new[] { Wind }, Song);
        child.SetActive(true);
        var sfx = child.GetComponent<AudioSource>();

        go.GetComponent<EventTrigger>().OnPointerEnter(new PointerEventData());
        Assert.Equal(Wind, sfx.lastOneShot);
        go.GetComponent<Button>().OnPointerClick(new PointerEventData());
        Assert.Equal(Song, sfx.lastOneShot);
    }

    [Fact]
    public void HighlightSwapsTheSpriteAndPlaysAClipWhilePointedAt()
    {
        var plain = Resources.Load<Sprite>("Sprites/Placeholder");
        var lit = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 100f);
        var go = new GameObject("Anvil");
        go.SetActive(false);
        go.AddComponent<SpriteRenderer>().sprite = plain;
        var highlight = go.AddComponent<HighlightClickable2D>();
        Host.SetField(highlight, "highlightSprite", lit);
        Host.SetField(highlight, "highlightAudioClips", new[] { Rain });
        go.SetActive(true);

        highlight.OnPointerEnter(new PointerEventData());
        Assert.Equal(lit, go.GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(GameObject.Find("[AudioManager] Rain"));
        highlight.OnPointerExit(new PointerEventData());
        Assert.Equal(plain, go.GetComponent<SpriteRenderer>().sprite);
    }
}
