/*
 * Holds the game's audio clips, most paired with a volume, all set in the Inspector. Other scripts
 * reach them through the static instance.
 */
using UnityEngine;

/// <summary>
/// The game's sound clips and their volumes.
/// </summary>
public class SoundsScript : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with several SoundsScript objects the one that wakes last is the one
    /// reached.
    /// </summary>
    public static SoundsScript instance;

    public AudioClip menuButton;
    public float menuButtonVolume = 1f;
    public AudioClip carBuy;
    public float carBuyVolume = 1f;
    public AudioClip nextLevelSound;
    public float nextLevelVolume = 1f;
    public AudioClip coinPickupSound;
    public float coinPickupVolume = 1f;
    /// <summary>
    /// A volume with no clip field here.
    /// </summary>
    public float gatesVolume = 1f;

    [Header("Music")]
    public AudioClip gameplayLoopMusic;
    public AudioClip menuLoopMusic;
    public float musicVolume = 0.5f;

    [Header("Cars")]
    public AudioClip[] trafficSounds;
    public AudioClip playerCarSound;
    public AudioClip playerBrakeSound;
    public AudioClip[] crashSound;
    public float crashSoundVolume = 1f;
    public AudioClip killerCrashSound;
    public float killerCrashSoundVolume = 1f;

    void Awake()
    {
        instance = this;
    }
}
