using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenbeZo.Audio;
using Xunit;
using static Build;

public class SoundTests
{
    static string Playing(GenericSounds sounds) => string.Join(",", sounds.m_activeSources.Select(s => s.Source.clip.name));

    static GenericSounds Sequence(bool loop) => World.Add<GenericSounds>("Sounds", s =>
    {
        s.AddClip(Clip("A"));
        s.AddClip(Clip("B"));
        s.LoopSequence = loop;
    });

    [Fact]
    public void J21_ASequencePlaysItsClipsInTurnLoopsWhenAskedAndStops()
    {
        World.Start();
        GenericSounds once = null, looped = null;
        World.Load(() => { once = Sequence(false); looped = Sequence(true); });
        once.PlaySequence();
        looped.PlaySequence();
        EngineHost.Frame();
        Assert.Equal("A", Playing(once));
        Assert.True(once.m_activeSources[0].Source.isPlaying);
        World.Seconds(1.1f);
        Assert.Equal("B", Playing(once));
        World.Seconds(1.1f);
        Assert.Equal("", Playing(once));
        Assert.False(once.m_sequenceIsActive);
        Assert.Equal("A", Playing(looped));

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
            s.CrossFadeTime = 0.3f;
            s.FadeOut = true;
            s.FadeOutTime = 0.3f;
        }));
        sounds.PlaySequence();
        World.Seconds(0.85f);
        Assert.Equal("A,B", Playing(sounds));
        sounds.StopSequence();
        EngineHost.Frame();
        Assert.True(sounds.m_activeSources.All(s => s.IsFadingOut && s.Source.volume < 1));
        World.Seconds(0.5f);
        Assert.Equal("", Playing(sounds));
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
        music.PlayComicMusic(false);
        music.PlayGameplayMusic();
        EngineHost.Frame();
        Assert.Equal("", Playing(music.ComicMusic));
        Assert.Equal("Gameplay", Playing(music.GameplayMusic));

        Assert.Equal(0, sounds.GlobalAudio.volume);
        World.Seconds(1.1f);
        Assert.Equal(0.8f, sounds.GlobalAudio.volume);
        sounds.PlayPickup();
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
        source._audioSource.PlayXAS(source);
        Assert.Equal(AntlerExtendedAudioSource.EmitterStates.Playing, source.emitterState);
        World.Seconds(1.2f);
        World.Seconds(1.2f);
        Assert.Equal(new[] { "A", "B", "A" }, source._audioSource.played.Select(c => c.name).Take(3));
        source._audioSource.StopImmediate(source);
        Assert.Equal(AntlerExtendedAudioSource.EmitterStates.Stopped, source.emitterState);
        Assert.False(source._audioSource.isPlaying);
    }

    [Fact]
    public void TheMasterVolumeFollowsTheSlider()
    {
        World.Start();
        AudioMute mute = null;
        AudioListener.volume = 1;
        World.Load(() => mute = World.Add<AudioMute>("Mute", m => m.SlideToRead = Go("Slider").Add<Slider>()));
        Assert.Equal(1, mute.SlideToRead.value);
        mute.SlideToRead.value = 0.25f;
        mute.SetSlideValue();
        EngineHost.Frame();
        Assert.Equal(0.25f, AudioListener.volume);
        AudioListener.volume = 1;
    }
}
