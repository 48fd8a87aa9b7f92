using NORRELIX.Utilities;
using UnityEngine;

public enum SFX
{
    CoinAdded,
    NewMultiplierUnlocked,
    GameOver
}

public class SoundManager : MonoSingleton<SoundManager>
{
    [SerializeField] AudioSource audioSource;
    // One clip for each SFX, in the enum's order.
    [SerializeField] AudioClip[] sfxClips;

    public void PlaySFX(SFX sfx)
    {
        audioSource.PlayOneShot(sfxClips[(int)sfx]);
    }
}
