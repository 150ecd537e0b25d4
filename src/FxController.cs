/*
 * Plays mob sound effects through a second AudioSource that Awake adds beside the AudioSource
 * already on the object, which it keeps as a reference source. Init must run after Awake, since it
 * binds a new SoundPlayer to that added source and the inspector-set clip groups. playMobSound
 * then routes ids to the SoundPlayer and stops the reference source. Update runs a one-second fade
 * that ends by muting the added source.
 */
using UnityEngine;

/// <summary>
/// A named group of clips; SoundPlayer finds a group by id and plays one of its clips.
/// </summary>
[System.Serializable]
public class ClipAudio
{
    public override string ToString()
    {
        return "ClipAudio [" + id + "] " + audioClips.Length;
    }

    public string id;
    public AudioClip[] audioClips;
}

public class FxController : MonoBehaviour
{
    public ClipAudio[] clipAudios = null;
    public string referenceClipName = null;

    /// <summary>
    /// Time.time when a fade-out began, or -1 while no fade is running; Update tests for -1 before
    /// using it.
    /// </summary>
    private float startFadeOutTimer = -1;

    private SoundPlayer soundPlayer;
    private AudioSource audioSource;
    private AudioSource referenceAudioSource;

    public AudioSource getAudioSource()
    {
        return audioSource;
    }

    private void Awake()
    {
        referenceAudioSource = GetComponent<AudioSource>();

        audioSource = gameObject.AddComponent<AudioSource>();
        // Linear rolloff from 8 to 14 units gives full volume within 8 units and silence beyond
        // 14.
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.minDistance = 8;
        audioSource.maxDistance = 14;
        audioSource.spread = 0;
        audioSource.panStereo = 1;
        audioSource.loop = true;

    }

    private void stopSounds()
    {
        startFadeOutTimer = Time.time;
    }

    private void Update()
    {
        if (startFadeOutTimer != -1 && Time.time - startFadeOutTimer <= 1.0f)
        {
            float offsetTime = Time.time - startFadeOutTimer;
            // The lerp starts from the current volume rather than a stored one, so each frame
            // scales the volume by (1 - elapsed); at 0.5 s that frame halves it.
            audioSource.volume = Mathf.Lerp(audioSource.volume, 0.0f, offsetTime);
        }
        else if(startFadeOutTimer != -1 && Time.time - startFadeOutTimer > 1.0f)
        {
            startFadeOutTimer = -1;
            audioSource.mute = true;
        }
    }

    public void Init()
    {
        soundPlayer = gameObject.AddComponent<SoundPlayer>();
        soundPlayer.Init(clipAudios, audioSource, false);
    }

    private void playReferenceSound()
    {
        if (!referenceAudioSource.isPlaying)
        {
            referenceAudioSource.Play();
        }
    }

    /// <summary>
    /// With check false the added source is stopped and the group replayed; with check true the
    /// group plays only if its clip isn't already the playing one. In both cases the reference
    /// source is stopped when present.
    /// </summary>
    public void playMobSound(string id, bool check)
    {
        if (!check)
        {
            audioSource.Stop();
            soundPlayer.play(id);
        }
        else if (!soundPlayer.IsPlayingClip(id))
        {
            soundPlayer.play(id);
        }

        if (referenceAudioSource != null)
        {
            referenceAudioSource.Stop();
        }
    }

    public void stopSound(string soundToStop)
    {
        audioSource.Stop();
    }

    public SoundPlayer getSoundPlayer()
    {
        return soundPlayer;
    }
}
