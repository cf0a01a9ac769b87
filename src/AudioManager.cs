using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioClip switchViewsClip;
    public AudioSource audioSource;

    void Awake()
    {
        instance = this;
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A missing clip, such as an unassigned hover sound, plays nothing.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        if (clip == null) return;
        audioSource.PlayOneShot(clip);
    }
}
