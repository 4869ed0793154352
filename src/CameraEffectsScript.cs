/*
 * Builds the camera's per-frame effects from the car's state in DriveScript. A braking amount from
 * the pedal and a nitro flag each widen the field of view and add a position offset, and a shake
 * adds a random offset that fades out. A black-and-white material fades in while the car stands
 * still. None of the offsets move the camera here: they are written to
 * CameraMoveScript.effectsOffset, which that component adds to its target offset. NitroChanged and
 * StartShake are called from outside, and ApplyBWEffect blits through the material whose amount
 * UpdateBWEffect sets.
 */
using UnityEngine;

public class CameraEffectsScript : MonoBehaviour
{
    public static CameraEffectsScript instance;

    private CameraMoveScript cms;
    private Camera cam;
    private float defFov;

    public Vector3 nitroPosAdd;
    public float nitroFovAdd;
    private bool nitroOn;
    [Space]
    public Vector3 brakingPosAdd;
    public float brakingFovAdd;
    [HideInInspector]
    public float brakingPercent;
    [Space]
    public float shakeTime;
    public float shakeStrength;
    private float nowShakeStrength;
    private bool shaking;
    private float nowShakeTime;

    [Space]
    public bool allowBlackAndWhite;
    private float blackAndWhitePercent;
    public float blackAndWhiteMaxAmount = 0.5f;
    public float blackAndWhiteTime = 5f;
    /// <summary>
    /// float.MaxValue means no slow moment is recorded yet. UpdateBWEffect stores Time.time when
    /// speed first drops below 2 and puts MaxValue back when driving resumes.
    /// </summary>
    private float lastBWTime = float.MaxValue;
    public Material blackAndWhiteMat;

    private bool computerVersion;

    // Use this for initialization
    void Start()
    {
        if (instance == null) instance = this;
        cms = GetComponent<CameraMoveScript>();
        cam = GetComponent<Camera>();
        // Captured once, this is the base that every frame's target field of view is built on.
        defFov = cam.fieldOfView;
    }

    // Update is called once per frame
    void Update()
    {
        float targetFovToBe = defFov;
        // Reset every frame so braking, nitro and shake offsets do not pile up across frames.
        cms.effectsOffset = Vector3.zero;

        float pedalPercent = DriveScript.instance.pedalPercent;
        // Maps the pedal value through -(p-1)^2+1: p=1 gives 1, p=0.5 gives 0.75 and p=0 gives 0,
        // so the amount rises fast away from 0 and flattens near 1.
        brakingPercent = -Mathf.Pow(pedalPercent - 1, 2) + 1;

        PlayerCarModelScript.brakingPercent = brakingPercent;

        // Braking only counts while the pedal is held and nitro (instantPedal) is off.
        if (brakingPercent != 0 && !DriveScript.instance.pedalUp && !DriveScript.instance.instantPedal)
        {
            targetFovToBe += brakingPercent * brakingFovAdd;
            cms.effectsOffset += brakingPosAdd * brakingPercent;
        }

        if (nitroOn)
        {
            targetFovToBe += nitroFovAdd;
            cms.effectsOffset += nitroPosAdd;
        }

        // Eases the field of view toward the target by a deltaTime*3 fraction each frame instead
        // of jumping to it.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFovToBe, Time.deltaTime * 3f);


        if (shaking)
        {
            nowShakeTime -= Time.deltaTime;
            // Clearing on expiry also drops the braking and nitro offsets added earlier in this
            // frame.
            if (nowShakeTime <= 0) { shaking = false; cms.effectsOffset = Vector3.zero; }
            // The amplitude scales with the share of time left, so with half of shakeTime
            // remaining the shake runs at half strength.
            cms.effectsOffset += Random.insideUnitSphere * (nowShakeTime / shakeTime) * nowShakeStrength;
        }

        if(allowBlackAndWhite)
        {
            UpdateBWEffect();
        }
    }

    public void NitroChanged()
    {
        bool instantPedal = DriveScript.instance.instantPedal;

        // A repeated call with an unchanged state returns here, so the offset is not reset.
        if (instantPedal == nitroOn) return;

        nitroOn = instantPedal;

        if (nitroOn)
        {
            // Writes the offset at once; Update rebuilds it from scratch on the next frame anyway.
            cms.effectsOffset = nitroPosAdd;
        }
        else
        {
            cms.effectsOffset = Vector3.zero;
        }
    }

    public void StartShake() { StartShake(1f); }

    public void StartShake(float multiplier)
    {
        // Vibration runs before the shakeTime check, so it still fires when no shake is equipped.
        if(PlayerPrefs.GetInt("VibrationEnabled",1)==1 && !computerVersion) Handheld.Vibrate();

        if (shakeTime <= 0) return; //if shake isn't equipped - don't shake

        // The multiplier scales only this shake, e.g. 2 doubles shakeStrength until the next call.
        nowShakeStrength = shakeStrength * multiplier;
        shaking = true;
        nowShakeTime = shakeTime;
    }

    private void UpdateBWEffect()
    {
        // On the first slow frame the time is stored. Once that moment has passed, the percent
        // grows by deltaTime/blackAndWhiteTime, reaching 1 after 5 seconds at the default.
        if (DriveScript.instance.nowSpeed < 2f && lastBWTime > Time.time)
        {
            lastBWTime = Time.time;
        }
        else if (lastBWTime < Time.time)
        {
            blackAndWhitePercent += Time.deltaTime / blackAndWhiteTime;
            if (blackAndWhitePercent > 1f) blackAndWhitePercent = 1f;
        }

        if (DriveScript.instance.nowSpeed >= 2f || DriveScript.instance.pedalUp || DriveScript.instance.gameOver || !DriveScript.instance.startedDriving)
        {
            // Uses unscaled time so the fade back to colour still runs while the game is paused.
            blackAndWhitePercent = Mathf.Lerp(blackAndWhitePercent, 0f, 12f * Time.unscaledDeltaTime);
            lastBWTime = float.MaxValue;
        }
        
        // A paused game keeps its last amount. At full effect the shader gets 1 * 0.5 = 0.5 with
        // the default maximum.
        if(Time.timeScale!=0) blackAndWhiteMat.SetFloat("_EffectAmount", blackAndWhitePercent * blackAndWhiteMaxAmount);

    }

    public void ApplyBWEffect(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, blackAndWhiteMat);
    }
}
