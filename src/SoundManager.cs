using UnityEngine;

/// <summary>
/// Plays the menu's sounds: one clip for each Sound value, in the order of the enum.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum Sound
    {
        buttonDown,
        switchShopState,
        spendCoins,
        shopUnlock
    }

    public AudioSource audioSource;
    public AudioClip[] clips;

    private static SoundManager instance = null;

    public static SoundManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
                if (!instance)
                    return null;
            }

            return instance;
        }
    }

    public void Play(Sound sound)
    {
        audioSource.clip = clips[(int)sound];
        audioSource.Play();
    }
}
