using UnityEngine;

/// <summary>
/// Plays the game's sounds by index.
/// </summary>
public class SoundController : MonoBehaviour
{
    public static SoundController instance;
    public AudioSource[] sounds;

    void Awake()
    {
        instance = this;
    }

    public void PlaySound(int index)
    {
        sounds[index].Play();
    }
}
