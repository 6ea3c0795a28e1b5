using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Plays the game's music and sounds. It lives through scene loads; the first copy stays. Music
// follows PlayerGlobalSettings.Music (true while music is switched off), every sound follows
// PlayerGlobalSettings.Sound (true while sounds are on), read when the sound is played.
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioFiles audioFiles;
    [Tooltip("Plays the background music: its clip is the music of every scene")]
    public AudioSource bgSource;
    public AudioSource uiSource;
    public AudioSource effectsSource;
    public AudioSource shootSource;
    public float crossfadeTime = 1f;

    // Set while a thorn sound plays, so hit sounds do not pile on it.
    public bool isThornsPlaying;

    AudioClip sceneMusic;
    float musicVolume;
    readonly List<AudioSource> newSources = new List<AudioSource>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        if (audioFiles == null)
        {
            audioFiles = ScriptableObject.CreateInstance<AudioFiles>();
        }
        bgSource = Source(bgSource);
        bgSource.loop = true;
        uiSource = Source(uiSource);
        effectsSource = Source(effectsSource);
        shootSource = Source(shootSource);
        sceneMusic = bgSource.clip;
        musicVolume = bgSource.volume;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    // The settings are read in Start, once GlobalController has made them.
    void Start()
    {
        ApplyMusic();
        TurnSoundOn();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    AudioSource Source(AudioSource source)
    {
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
        }
        return source;
    }

    static bool SoundOn => PlayerGlobalSettings.Instance.Sound;

    // A new scene starts with its usual music again and without the drums of the last match.
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StopDrums();
        StopAllCoroutines();
        bgSource.volume = musicVolume;
        if (bgSource.clip != sceneMusic)
        {
            bgSource.clip = sceneMusic;
            bgSource.Stop();
        }
        ApplyMusic();
    }

    void ApplyMusic()
    {
        if (PlayerGlobalSettings.Instance.Music)
        {
            TurnOffMusic();
        }
        else
        {
            TurnOnMusic();
        }
    }

    public void TurnOffMusic()
    {
        bgSource.mute = true;
    }

    public void TurnOnMusic()
    {
        bgSource.mute = false;
        if (!bgSource.isPlaying)
        {
            bgSource.Play();
        }
    }

    // Applies the current Sound flag to every sound source, also to the ones playing now.
    public void TurnSoundOn()
    {
        bool mute = !SoundOn;
        uiSource.mute = mute;
        effectsSource.mute = mute;
        shootSource.mute = mute;
        foreach (AudioSource source in newSources)
        {
            source.mute = mute;
        }
    }

    void PlayOneShot(AudioSource source, AudioClip clip)
    {
        if (clip == null || !SoundOn)
        {
            return;
        }
        source.mute = false;
        source.PlayOneShot(clip);
    }

    public void PlayOneShotUiMixer(AudioClip clip)
    {
        PlayOneShot(uiSource, clip);
    }

    public void PlayOneShotEffectsMixer(AudioClip clip)
    {
        PlayOneShot(effectsSource, clip);
    }

    public void PlayOneShotShootMixer(AudioClip clip)
    {
        PlayOneShot(shootSource, clip);
    }

    public void PlayOneShotTrapEffectsMixer(AudioClip clip)
    {
        PlayOneShot(effectsSource, clip);
    }

    // Plays on a source of its own, which StopDrums (or the next scene) stops.
    public void PlayEffectWithNewSourceMixer(AudioClip clip)
    {
        if (clip == null || !SoundOn)
        {
            return;
        }
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.Play();
        newSources.Add(source);
    }

    public void StopDrums()
    {
        foreach (AudioSource source in newSources)
        {
            Destroy(source);
        }
        newSources.Clear();
    }

    // The music goes quiet until the next scene and the clip plays over it.
    public void MuteBgAndPlaySound(AudioClip clip)
    {
        bgSource.mute = true;
        PlayOneShotEffectsMixer(clip);
    }

    // The music fades out, then the clip plays as the music and fades in.
    public void CrossfadeBgAudio(AudioClip clip)
    {
        StopAllCoroutines();
        StartCoroutine(Crossfade(clip));
    }

    IEnumerator Crossfade(AudioClip clip)
    {
        // Unscaled time, since the game over slows the game down.
        for (float t = 0f; t < crossfadeTime && bgSource.isPlaying; t += Time.unscaledDeltaTime)
        {
            bgSource.volume = musicVolume * (1f - t / crossfadeTime);
            yield return null;
        }
        bgSource.clip = clip;
        bgSource.Play();
        for (float t = 0f; t < crossfadeTime; t += Time.unscaledDeltaTime)
        {
            bgSource.volume = musicVolume * t / crossfadeTime;
            yield return null;
        }
        bgSource.volume = musicVolume;
    }

    public void Click()
    {
        PlayOneShotUiMixer(audioFiles.click);
    }

    public void BackButton()
    {
        PlayOneShotUiMixer(audioFiles.backButton);
    }

    public void MenuAndSettingsButtonAudio()
    {
        PlayOneShotUiMixer(audioFiles.menuButton);
    }

    public void Select()
    {
        PlayOneShotUiMixer(audioFiles.select);
    }

    public void Scrolling()
    {
        PlayOneShotUiMixer(audioFiles.scrolling);
    }

    public void SlidePlane()
    {
        PlayOneShotUiMixer(audioFiles.slidePlane);
    }

    public void NoCoins()
    {
        PlayOneShotUiMixer(audioFiles.notEnoughCoins);
    }

    public void NoSouls()
    {
        PlayOneShotUiMixer(audioFiles.notEnoughSouls);
    }

    public void RandomPunch()
    {
        if (audioFiles.punchAudio != null && audioFiles.punchAudio.Length > 0)
        {
            PlayOneShotEffectsMixer(audioFiles.punchAudio[Random.Range(0, audioFiles.punchAudio.Length)]);
        }
    }
}
