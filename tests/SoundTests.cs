/*
 * Drives the game's audio components in a fresh world per test: each test starts the world, builds
 * its objects inside the scene-load callback, then runs frames or simulated seconds and checks
 * which clips are active, their volumes and the emitter states. Playing joins the clip names of a
 * GenericSounds's active sources, so an empty string means nothing is active. Objects are captured
 * into locals from the load callback, so they can only be used after World.Load has run that
 * callback and its first frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenbeZo.Audio;
using Xunit;
using static Build;

public class SoundTests
{
    /// <summary>
    /// Names come out in the order m_activeSources holds them, so "A,B" below means A's source is
    /// still listed when B's has started.
    /// </summary>
    static string Playing(GenericSounds sounds) => string.Join(",", sounds.m_activeSources.Select(s => s.Source.clip.name));

    /// <summary>
    /// Builds a two-clip GenericSounds; loop sets LoopSequence, which decides whether the sequence
    /// comes back to A after B or ends.
    /// </summary>
    static GenericSounds Sequence(bool loop) => World.Add<GenericSounds>("Sounds", s =>
    {
        s.AddClip(Clip("A"));
        s.AddClip(Clip("B"));
        s.LoopSequence = loop;
    });

    [Fact]
    public void ASequencePlaysItsClipsInTurnLoopsWhenAskedAndStops()
    {
        World.Start();
        GenericSounds once = null, looped = null;
        // Both sounds are made inside the load callback so they belong to the loaded scene; the
        // locals are only assigned when World.Load runs it.
        World.Load(() => { once = Sequence(false); looped = Sequence(true); });
        once.PlaySequence();
        looped.PlaySequence();
        EngineHost.Frame();
        Assert.Equal("A", Playing(once));
        Assert.True(once.m_activeSources[0].Source.isPlaying);
        // World.Seconds(1.1f) runs CeilToInt(1.1 / FrameTime) frames; the test relies on each clip
        // ending within one such wait, so the non-looping sequence moves A, B, then nothing, while
        // the looping one is back on A.
        World.Seconds(1.1f);
        Assert.Equal("B", Playing(once));
        World.Seconds(1.1f);
        Assert.Equal("", Playing(once));
        Assert.False(once.m_sequenceIsActive);
        Assert.Equal("A", Playing(looped));

        // Stopping clears m_sequenceIsActive at once, while the emptied source list is only
        // checked after two more seconds.
        looped.StopSequence();
        Assert.False(looped.m_sequenceIsActive);
        World.Seconds(2);
        Assert.Equal("", Playing(looped));
    }

    [Fact]
    public void CrossFadeStartsTheNextClipBeforeTheEndAndFadeOutRampsDown()
    {
        World.Start();
        GenericSounds sounds = null;
        World.Load(() => sounds = World.Add<GenericSounds>("Sounds", s =>
        {
            s.AddClip(Clip("A"));
            s.AddClip(Clip("B"));
            // With a 0.3-second CrossFadeTime, B starts before A ends, so after 0.85 seconds both
            // sources are listed, A first.
            s.CrossFadeTime = 0.3f;
            s.FadeOut = true;
            s.FadeOutTime = 0.3f;
        }));
        sounds.PlaySequence();
        World.Seconds(0.85f);
        Assert.Equal("A,B", Playing(sounds));
        // With FadeOut set, after one frame every listed source is marked IsFadingOut with volume
        // below 1, and the list is empty once 0.5 seconds, more than FadeOutTime, have passed.
        sounds.StopSequence();
        EngineHost.Frame();
        Assert.True(sounds.m_activeSources.All(s => s.IsFadingOut && s.Source.volume < 1));
        World.Seconds(0.5f);
        Assert.Equal("", Playing(sounds));
    }

    [Fact]
    public void AStopWithSpeedVolumeFadesAudibleSourcesOutAndTheNextPlayStartsAgain()
    {
        World.Start();
        GenericSounds sounds = null;
        World.Load(() =>
        {
            var rock = Go("Rock");
            // Gravity is off and the body moves right at one unit per second, giving a steady
            // nonzero speed for PhysicalSpeedAffectsVolume to turn into volume.
            rock.Add<Rigidbody>(r => { r.useGravity = false; r.velocity = Vector3.right; });
            sounds = rock.Add<GenericSounds>(s => { s.AddClip(Clip("Rock"), true); s.PhysicalSpeedAffectsVolume = true; });
        });
        sounds.PlaySequence();
        World.Seconds(0.5f);
        Assert.True(sounds.m_activeSources[0].Source.volume > 0);
        sounds.StopSequence();
        World.Seconds(0.5f);
        Assert.Equal("", Playing(sounds));
        // Playing again after the faded stop must restart the clip, so the stop must not leave the
        // component unable to play.
        sounds.PlaySequence();
        EngineHost.Frame();
        Assert.Equal("Rock", Playing(sounds));
    }

    [Fact]
    public void MenuComicAndGameplayMusicSwitchAndOneShotsPlay()
    {
        World.Start();
        GlobalMusic music = null;
        GlobalSounds sounds = null;
        World.Load(() =>
        {
            music = World.Add<GlobalMusic>("Music", m =>
            {
                m.MenuMusic = Sounds("Menu", m.transform, "Menu");
                m.ComicMusic = Sounds("Comic", m.transform, "Comic");
                m.GameplayMusic = Sounds("Gameplay", m.transform, "Gameplay");
                // ComicMusic lists MenuMusic in AudioToStopOnPlay, so playing comic music is
                // expected to empty the menu music's sources.
                m.ComicMusic.AudioToStopOnPlay.Add(m.MenuMusic);
            });
            sounds = World.Add<GlobalSounds>("Sounds", s =>
            {
                s.GlobalAudio = s.gameObject.Add<AudioSource>(a => a.volume = 0.8f);
                s.PickupClip = Clip("Pickup");
            });
        });
        music.PlayMenuMusic();
        EngineHost.Frame();
        Assert.Equal("Menu", Playing(music.MenuMusic));
        music.PlayComicMusic(true);
        EngineHost.Frame();
        Assert.Equal("", Playing(music.MenuMusic));
        Assert.Equal("Comic", Playing(music.ComicMusic));
        // PlayComicMusic(false) stops the comic music before the gameplay music starts; both
        // results are checked after a single frame.
        music.PlayComicMusic(false);
        music.PlayGameplayMusic();
        EngineHost.Frame();
        Assert.Equal("", Playing(music.ComicMusic));
        Assert.Equal("Gameplay", Playing(music.GameplayMusic));

        // GlobalAudio reads 0 although it was set to 0.8, and reads 0.8 again after 1.1 seconds,
        // so GlobalSounds ramps it up from silence.
        Assert.Equal(0, sounds.GlobalAudio.volume);
        World.Seconds(1.1f);
        Assert.Equal(0.8f, sounds.GlobalAudio.volume);
        sounds.PlayPickup();
        // played records clips handed to the source, so its last entry shows PlayPickup used
        // PickupClip.
        Assert.Equal("Pickup", sounds.GlobalAudio.played.Last().name);
    }

    [Fact]
    public void AnExtendedSourcePlaysItsSequenceAndLoopsThroughIt()
    {
        World.Start();
        AntlerExtendedAudioSource source = null;
        World.Load(() =>
        {
            var go = Go("Emitter");
            go.Add<AudioSource>(a => { a.loop = true; a.playOnAwake = false; });
            source = go.Add<AntlerExtendedAudioSource>(x =>
            {
                x.triggerBehaviour = AntlerExtendedAudioSource.TriggerBehaviours.Sequence;
                x.audioClips.AddRange(new[] { Clip("A"), Clip("B") });
            });
        });
        // PlayXAS is called on the AudioSource with the emitter passed in; with a Sequence trigger
        // and a looping source, two 1.2-second waits are expected to give A, B, A.
        source._audioSource.PlayXAS(source);
        Assert.Equal(AntlerExtendedAudioSource.EmitterStates.Playing, source.emitterState);
        World.Seconds(1.2f);
        World.Seconds(1.2f);
        Assert.Equal(new[] { "A", "B", "A" }, source._audioSource.played.Select(c => c.name).Take(3));
        // StopImmediate is expected to stop the source and set the emitter to Stopped without
        // waiting for any fade.
        source._audioSource.StopImmediate(source);
        Assert.Equal(AntlerExtendedAudioSource.EmitterStates.Stopped, source.emitterState);
        Assert.False(source._audioSource.isPlaying);

        source._audioSource.loop = true;
        // Restarting from sequenceIndex 1 plays B first, and afterwards the source's clip already
        // holds A, the next entry in the sequence.
        source.sequenceIndex = 1;
        source._audioSource.PlayXAS(source);
        Assert.Equal("B", source._audioSource.played.Last().name);
        Assert.Equal("A", source._audioSource.clip.name);
    }

    /// <summary>
    /// Builds an emitter tagged ExtendedAudioSource, with an AudioSource that does not play on
    /// awake and clips A and B, then lets set change fields before the component is returned.
    /// </summary>
    static AntlerExtendedAudioSource Emitter(string name, Transform parent, AntlerExtendedAudioSource.TriggerBehaviours behaviour, System.Action<AntlerExtendedAudioSource> set)
    {
        var go = Go(name, parent);
        go.tag = "ExtendedAudioSource";
        go.Add<AudioSource>(a => a.playOnAwake = false);
        return go.Add<AntlerExtendedAudioSource>(x =>
        {
            x.triggerBehaviour = behaviour;
            x.audioClips.AddRange(new[] { Clip("A"), Clip("B") });
            set(x);
        });
    }

    [Fact]
    public void AnExtendedSourceStopsWithoutAFadeAndKeepsItsVolumeRangeInDecibelsAfterOne()
    {
        World.Start();
        AntlerExtendedAudioSource plain = null, faded = null;
        World.Load(() =>
        {
            // plain has only fade-out bounds set, and StopAllowFadeOut is expected to stop it at
            // once rather than fade.
            plain = Emitter("Plain", null, AntlerExtendedAudioSource.TriggerBehaviours.PlaySingleClip, x => { x.clipToPlay = Clip("A"); x.fadeOutRandMin = 0.2f; x.fadeOutRandMax = 0.5f; });
            faded = Emitter("Faded", null, AntlerExtendedAudioSource.TriggerBehaviours.PlaySingleClip, x => { x.clipToPlay = Clip("A"); x.enableRandomisation = true; });
            faded.GetComponent<AudioSource>().volume = 0.5f;
        });
        plain._audioSource.PlayXAS(plain);
        plain._audioSource.StopAllowFadeOut(plain);
        Assert.False(plain._audioSource.isPlaying);
        Assert.Equal(AntlerExtendedAudioSource.EmitterStates.Stopped, plain.emitterState);

        faded._audioSource.PlayXAS(faded);
        faded._audioSource.StopAllowFadeOut(faded);
        World.Seconds(0.5f);
        // With randomisation on and a source volume of 0.5, randVolumeMax is expected near -6 to
        // one decimal place; 20 times log10 of 0.5 is about -6.02, so the value is kept in
        // decibels.
        Assert.Equal(-6, faded.randVolumeMax, 1);
    }

    [Fact]
    public void ScatterAndBlendParentsSpawnTheirChildrenOnceAndScattererEmittersStop()
    {
        World.Start();
        AntlerExtendedAudioSource root = null, scatter = null, blend = null;
        World.Load(() =>
        {
            // Root is a parent that spawns and plays on awake, so straight after loading it has
            // played and sits within 1.5 units of the origin.
            root = Emitter("Root", null, AntlerExtendedAudioSource.TriggerBehaviours.Scatter, x => { x.isParent = true; x.spawnOnAwake = true; });
            root.GetComponent<AudioSource>().playOnAwake = true;
            // A polyphony of 2 is expected to give two child emitters in scattererList, the first
            // of which is used below.
            scatter = Emitter("Scatter", null, AntlerExtendedAudioSource.TriggerBehaviours.Scatter, x => { x.polyphony = 2; x.randScatterTimeMax = 0.2f; });
            blend = Emitter("Blend", Go("Holder").transform, AntlerExtendedAudioSource.TriggerBehaviours.Blend, x => { });
        });
        Assert.NotEmpty(root._audioSource.played);
        Assert.True(Vector3.Distance(Vector3.zero, root.transform.position) < 1.5f);
        // A Blend emitter keeps one track per clip, indices 0 and 1, and leaves its own source at
        // zero volume.
        Assert.Equal(new[] { 0, 1 }, blend.blendTrackList.Select(t => t.blendTrackIndex));
        Assert.Equal(0, blend._audioSource.volume);

        var child = scatter.scattererList[0];
        World.Seconds(1);
        Assert.NotEmpty(child._audioSource.played);
        // After StopScattererEmitter and half a second, the child's played count must not grow
        // over the next two seconds, so no further scatter plays are scheduled.
        child._audioSource.StopScattererEmitter(child);
        World.Seconds(0.5f);
        int played = child._audioSource.played.Count;
        World.Seconds(2);
        Assert.Equal(played, child._audioSource.played.Count);

        scatter.gameObject.SetActive(false);
        scatter.gameObject.SetActive(true);
        EngineHost.Frame();
        // Deactivating and reactivating runs the disable and enable path; counts still at two show
        // the children are not spawned a second time.
        Assert.Equal(2, scatter.scattererList.Count);
        Assert.Equal(2, scatter.transform.childCount);
    }

    [Fact]
    public void TheMasterVolumeFollowsTheSlider()
    {
        World.Start();
        AudioMute mute = null;
        // AudioListener.volume is global and outlives the test, so it is set to 1 here and put
        // back at the end.
        AudioListener.volume = 1;
        World.Load(() => mute = World.Add<AudioMute>("Mute", m => m.SlideToRead = Go("Slider").Add<Slider>()));
        // After loading, the slider reads 1, the same as the listener volume.
        Assert.Equal(1, mute.SlideToRead.value);
        mute.SlideToRead.value = 0.25f;
        mute.SetSlideValue();
        EngineHost.Frame();
        Assert.Equal(0.25f, AudioListener.volume);
        AudioListener.volume = 1;
    }
}
