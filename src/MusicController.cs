/*
 * Plays looping music through a SoundPlayer set to music mode on this object's AudioSource, and
 * fades the volume over fadeDuration seconds. playSound with check true fades in only when the
 * SoundPlayer reports that it started a clip. stopSound fades out, and Update stops the clip once
 * the volume reaches zero. The fade target is the smaller of soundControllerVolume and
 * referenceVolume.
 */
using UnityEngine;
using System.Collections;

public class MusicController : MonoBehaviour
{
    private SoundPlayer soundPlayer;
    private AudioSource audioSource;

    public ClipAudio[] clipAudios = null;

    public float soundControllerVolume;
    public float referenceVolume = 0.5f;

    private string lastId = null;
    private float oldVolume;
    /// <summary>
    /// Time.time at the start of a fade, or -1 while idle.
    /// </summary>
    private float fadeTimer = -1;
    private float fadeDuration = 1;
    private float newVolume = 1;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        soundPlayer = gameObject.AddComponent<SoundPlayer>();
        soundPlayer.Init(clipAudios, audioSource, true);
    }

    public void PlayStageMusic(string clipName)
    {
        playSound(clipName, true);
    }

    public void changeBasisVolume(float volume)
    {
        referenceVolume = volume;
    }

    /// <summary>
    /// Each pass restarts the id after the SoundPlayer's playOnce coroutine returns, so this
    /// coroutine only ends when it is stopped from outside.
    /// </summary>
    public IEnumerator playSoundAndWait(string id)
    {
        while (true)
        {
            lastId = id;
            if (audioSource != null)
            {
                audioSource.Stop();
                yield return soundPlayer.StartCoroutine("playOnce", id);
            }
        }
    }

    public void playSound(string id, bool check)
    {
        lastId = id;
        if (!check)
        {
            audioSource.Stop();
            soundPlayer.play(id);
        }
        else if (soundPlayer != null && !soundPlayer.IsPlayingClip(id))
        {
            if (soundPlayer.play(id))
            {
                fadeIn();
            }
        }
    }

    public void stopSound()
    {
        if (audioSource.isPlaying)
        {
            fadeOut();
        }
    }

    public void play()
    {
        if(lastId != string.Empty && soundPlayer != null)
            soundPlayer.play(lastId);
    }

    public void fadeIn()
    {
        oldVolume = 0.0f;
        audioSource.volume = oldVolume;
        // Target is min(soundControllerVolume, referenceVolume); 0.8 and 0.5 give 0.5.
        newVolume = (soundControllerVolume > referenceVolume ? referenceVolume : soundControllerVolume);
        fadeTimer = Time.time;
    }

    public void fadeOut()
    {
        oldVolume = (soundControllerVolume > referenceVolume ? referenceVolume : soundControllerVolume);
        newVolume = 0.0f;
        audioSource.volume = oldVolume;
        fadeTimer = Time.time;
    }

    private void Update()
    {
        if (fadeTimer != -1 && Time.time - fadeTimer < fadeDuration)
        {
            // Normalised progress from 0 to 1; with fadeDuration 1, a fade at 0.25 s sets the
            // volume a quarter of the way from oldVolume to newVolume.
            float offsetTime = (Time.time - fadeTimer) / fadeDuration;
            audioSource.volume = Mathf.Lerp(oldVolume, newVolume, offsetTime);
        }
        else if (fadeTimer != -1 && (Time.time - fadeTimer) >= fadeDuration)
        {
            fadeTimer = -1;
            audioSource.volume = newVolume;
            // Only a fade-out, whose target is 0, stops the clip, so a faded-in track keeps
            // playing.
            if (newVolume == 0.0)
            {
                soundPlayer.stopClip();
            }
        }
    }
}
