/*
 * Finds clip groups by id and plays them on the AudioSource given to Init, which must run before
 * any other method. In music mode the group's first clip becomes the looping clip of the source,
 * so IsPlayingClip can recognise it later. Otherwise a random clip of the group plays as a
 * one-shot. play(id) returns true only when music mode has started a clip.
 */
using UnityEngine;
using System.Collections;

public class SoundPlayer : MonoBehaviour
{
    private AudioSource audioSource = null;
    private ClipAudio[] clipAudios = null;
    private bool isMusicController = false;

    public void Init(ClipAudio[] clips, AudioSource source, bool musicController)
    {
        audioSource = source;
        clipAudios = clips;
        isMusicController = musicController;
    }

    public void setLoop(bool loop)
    {
        audioSource.loop = loop;
    }

    /// <summary>
    /// Stops the current clip first when asked; the result of play(id) is dropped and false is
    /// returned.
    /// </summary>
    public bool play(string id, bool stopCurrent)
    {
        if (stopCurrent)
        {
            stopClip();
        }
        play(id);
        return false;
    }

    IEnumerator playRandomMusic(string id)
    {
        ClipAudio clip = getClip(id);
        // With int bounds Random.Range excludes the upper bound, so index lies in 0..Length-1.
        int index = Random.Range(0, clip.audioClips.Length);
        audioSource.loop = true;
        audioSource.clip = clip.audioClips[index];
        audioSource.Play();

        // Waits one clip length, so a coroutine yielding on this one resumes after a single pass
        // of the looping clip.
        yield return new WaitForSeconds(audioSource.clip.length);
    }

    public IEnumerator playOnce(string id)
    {
        ClipAudio clip = getClip(id);
        if (clip != null)
        {
            if (isMusicController)
            {
                // Music mode hands over to playRandomMusic, which picks a random clip of the group
                // rather than the first.
                yield return StartCoroutine("playRandomMusic", id);
            }
            else if (clip.audioClips.Length > 0)
            {
                int index = Random.Range(0, clip.audioClips.Length);
                audioSource.PlayOneShot(clip.audioClips[index]);
                yield return false;
            }
        }
        else
        {
            Debug.Log("[ERR]can't find clip for id : " + id);
            yield return false;
        }
    }

    public bool play(string id)
    {
        ClipAudio clip = getClip(id);
        if (clip != null)
        {
            if (isMusicController)
            {
                audioSource.loop = true;
                // Music mode uses only the group's first clip here.
                audioSource.clip = clip.audioClips[0];
                audioSource.Play();
                return true;
            }
            else if (clip.audioClips.Length > 0)
            {
                int index = Random.Range(0, clip.audioClips.Length);
                // A one-shot leaves audioSource.clip unchanged, so IsPlayingClip won't match clips
                // played this way.
                audioSource.PlayOneShot(clip.audioClips[index]);
                return false;
            }
        }
        else
        {
            Debug.Log("[ERR]can't find clip for id : " + id);
        }
        return false;
    }

    /// <summary>
    /// Linear search that returns the first group whose id matches, or null when none does; a later
    /// group with the same id is never reached.
    /// </summary>
    public ClipAudio getClip(string id)
    {
        ClipAudio res = null;
        for (int i = 0; i < clipAudios.Length; i++)
        {
            if (id == clipAudios[i].id)
            {
                res = clipAudios[i];
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// True only while the source is playing and its assigned clip belongs to the group with this
    /// id.
    /// </summary>
    public bool IsPlayingClip(string id)
    {
        ClipAudio clipAudio = getClip(id);
        bool isPlayingClip = false;
        if (clipAudio != null && audioSource.isPlaying)
        {
            for (int i = 0; i < clipAudio.audioClips.Length; i++)
            {
                if (clipAudio.audioClips[i] == audioSource.clip && clipAudio.id == id)
                {
                    isPlayingClip = true;
                    break;
                }

            }
        }
        return isPlayingClip;
    }

    public void stopClip()
    {
        audioSource.Stop();
    }

    public void stopClip(string clip)
    {
    }
}
