/*
 * Checks that AudioManager follows the PlayerGlobalSettings flags. A true Music flag mutes the
 * background source, a false Sound flag stops effects from getting a new source, and TurnSoundOn
 * mutes an existing effect source again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesAudioTests
{
    [Fact]
    public void AudioFollowsTheMusicAndSoundSettings()
    {
        Engine.Reset();
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;
        PlayerGlobalSettings.Instance.Music = true;
        PlayerGlobalSettings.Instance.Sound = false;
        var drums = AudioClip.Create("drums", 44100, 1, 44100, false);
        AudioManager audio = null;
        Engine.Build(() =>
        {
            var go = new GameObject("Audio");
            var music = go.AddComponent<AudioSource>();
            music.clip = AudioClip.Create("music", 441000, 1, 44100, false);
            audio = go.AddComponent<AudioManager>();
            audio.bgSource = music;
        });
        // Both flags are set before Build and Step, so the manager's first frame already sees
        // them.
        Engine.Step();

        // Music true means the music is switched off.
        Assert.True(audio.bgSource.mute);
        audio.PlayEffectWithNewSourceMixer(drums);
        // With Sound false, the effect call must leave no source that holds the drums clip.
        Assert.DoesNotContain(audio.GetComponents<AudioSource>(), s => s.clip == drums);

        PlayerGlobalSettings.Instance.Sound = true;
        audio.PlayEffectWithNewSourceMixer(drums);
        // Single also fails if a second source holding the clip was added.
        var source = audio.GetComponents<AudioSource>().Single(s => s.clip == drums);
        Assert.True(source.isPlaying);

        PlayerGlobalSettings.Instance.Sound = false;
        // TurnSoundOn is expected to apply the current Sound flag, which is false here, to the
        // source made above.
        audio.TurnSoundOn();
        Assert.True(source.mute);
    }
}
