/*
 * Singleton that plays one of four inspector-assigned clips as a one-shot on a shared AudioSource,
 * chosen by a GlobalSound value; the last instance to run Awake is the one GetInstance returns.
 */
using UnityEngine;

public class GlobalAnimSound : MonoBehaviour {


    private static GlobalAnimSound instance;

    public static GlobalAnimSound GetInstance() { return instance; }

    //audio
    public AudioSource mAudioSource;
    public AudioClip brakeSound;
    public AudioClip fanSound;
    public AudioClip kidSound;
    public AudioClip manHoleSound;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySound(GlobalSound type)
    {
        // A value without a case plays nothing.
        switch (type)
        {
            case GlobalSound.BRAKE:
            mAudioSource.PlayOneShot(brakeSound);
            break;
            
            case GlobalSound.FANS:
            mAudioSource.PlayOneShot(fanSound);
            break;
            
            case GlobalSound.KIDS:
            mAudioSource.PlayOneShot(kidSound);
            break;
            
            case GlobalSound.WORKER:
            mAudioSource.PlayOneShot(manHoleSound);
            break;
        }
    }

}
