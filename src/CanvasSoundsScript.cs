/*
 * Plays interface sound effects on one AudioSource, using clips and volumes held by SoundsScript,
 * and crossfades music on another. ChangeSoundtrack only picks the clip and raises a flag. Update
 * then fades the music to zero, swaps in and plays the new clip, and fades back up to defVolume.
 * Awake also enlarges the canvas reference height on tall screens.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSoundsScript : MonoBehaviour
{
    public static CanvasSoundsScript instance;
    public AudioSource myMusicSource;
    public AudioSource mySource;
    private AudioClip nowSoundtrack;
    private bool changingSoundtrack;
    private float defVolume = 0.5f;

    private string lastSountrackName = "none";

    void Awake()
    {
        instance = this;

        // Only screens narrower than 0.7 width/height are affected. E.g. 1080x2400:
        // 2400/(1080*0.88888) = 2.5, so the reference height becomes 0.5*2.5*1600 = 2000.
        if ((float)Screen.width / (float)Screen.height < 0.7f)
        {
            Debug.Log("W/H="+(float)Screen.width / (float)Screen.height);
            CanvasScaler cs = GetComponent<CanvasScaler>();
            Vector2 vec = cs.referenceResolution;
            vec.y = 0.5f * (Screen.height / (Screen.width * 0.88888f)) * 1600;
            cs.referenceResolution = vec;
        }

    }

    // Use this for initialization
    void Start()
    {
        if (!myMusicSource)
            myMusicSource = GetComponent<AudioSource>();

        // The fade target is read once from SoundsScript here.
        defVolume = SoundsScript.instance.musicVolume;
    }

    public void ButtonPressed()
    {
        mySource.PlayOneShot(SoundsScript.instance.menuButton, SoundsScript.instance.menuButtonVolume);
    }

    public void BuyPressed()
    {
        mySource.PlayOneShot(SoundsScript.instance.carBuy, SoundsScript.instance.carBuyVolume);
    }

    public void NextLevel()
    {
        mySource.PlayOneShot(SoundsScript.instance.nextLevelSound, SoundsScript.instance.nextLevelVolume);
    }

    public void CoinPickup()
    {
        mySource.PlayOneShot(SoundsScript.instance.coinPickupSound, SoundsScript.instance.coinPickupVolume);
    }

    public void GateSound(AudioClip gateSound)
    {
        mySource.PlayOneShot(gateSound, SoundsScript.instance.gatesVolume);
    }

    public void ChangeSoundtrack(string stage)
    {
        // A repeat request for the current stage is ignored. A stage other than gameplay or menu
        // keeps the previous clip but still restarts the fade.
        if (lastSountrackName == stage) return;

        if (stage == "gameplay")
        {
            nowSoundtrack = SoundsScript.instance.gameplayLoopMusic;
        }
        else if (stage == "menu")
        {
            nowSoundtrack = SoundsScript.instance.menuLoopMusic;
        }

        // On the very first change, volume starts at zero, so Update swaps the clip immediately
        // and only fades up.
        if (lastSountrackName == "none" && defVolume != 0f) 
            myMusicSource.volume = 0f;

        changingSoundtrack = true;
        lastSountrackName = stage;
    }

    void Update()
    {
        if (changingSoundtrack)
        {
            // Changes by defVolume per half second, so a full fade takes 0.5 seconds whatever the
            // volume level.
            myMusicSource.volume -= defVolume * Time.deltaTime / 0.5f;
            if (myMusicSource.volume <= 0)
            {
                myMusicSource.clip = nowSoundtrack;
                myMusicSource.Play();
                changingSoundtrack = false;
            }
        }
        else
        {
            if (myMusicSource.volume < defVolume)
            {
                myMusicSource.volume += defVolume * Time.deltaTime / 0.5f;
            }
            // Clamps the overshoot from the last fade-up step.
            if (myMusicSource.volume >= defVolume) myMusicSource.volume = defVolume;
        }
    }
}
