/*
 * Drives every sound of one car: in Start it builds a child AudioSource for each built-in sound,
 * one per wheel for tire bumps, a turbo pair when the drivetrain's PSI is non-zero, and one for
 * each entry in extraAudioClips. Each unpaused Update then reads speed, rpm, throttle, slip and
 * wheel contact from the IRDSCarControllInput and IRDSDrivetrain components and sets volume and
 * pitch on those sources. Public flags such as collision, braking or overtaking are raised by
 * other callers or by this class's own update methods. ProcessExtraAudioClips turns those flags
 * into plays of the configured extra clips and then clears the one-frame ones. Start must run
 * before Update, because every update method writes to sources it creates. While Time.timeScale is
 * zero, silence zeroes volumes instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The car component is required because Start, Update and most update methods use car without a
/// null check.
/// </summary>
[RequireComponent(typeof(IRDSCarControllInput))]
public class IRDSSoundController : MonoBehaviour {

    /// <summary>
    /// Triggers an extra clip can listen for; one clip may list several. Most play the clip through
    /// PlaySoundByEvent while a matching flag is set. Physic_Material instead mutes or unmutes the
    /// source. None hands the clip to manual button control.
    /// </summary>
    public enum IRDSAudioEvents {
        None,
        Overtake,
        OvertakeLeft,
        OvertakeRight,
        Braking,
        Avoiding,
        AvoidingLeft,
        AvoidingRight,
        Backfire,
        Scratch,
        TurboBlowoff,
        StartEngine,
        Physic_Material,
        Crash,
        Shifting,
        WinningRace,
        LossingRace,
        PlaceOnRace,
        Nitro,
        shiftingUp,
        shiftingDown,
    }


    /// <summary>
    /// Per-frame pitch rule for an extra clip. In the dependent modes minPitch is an offset and
    /// maxPitch a scale factor; Randomized picks a new pitch between them every frame.
    /// </summary>
    public enum IRDSAudioPitchOptions {
        None,
        RpmDependent,
        SpeedDependent,
        ThrottleDependent,
        Randomized,
        Tire_Grip_n_Force,

    }

    /// <summary>
    /// Per-frame volume rule for an extra clip; every mode except Tire_Grip_n_Force multiplies by
    /// masterVolume.
    /// </summary>
    public enum IRDSAudioVolumeOptions {
        None,
        RpmDependent,
        SpeedDependent,
        ThrottleDependent,
        Tire_Grip_n_Force,
    }

    /// <summary>
    /// Chooses which Input query reads onOffInput for clips driven by the None event.
    /// </summary>
    public enum IRDSButtonEvents {
        GetButtonUp,
        GetButton,
        GetButtonDown,
    }

    /// <summary>
    /// Settings for one designer-added sound. Serialization lets the list be edited in the
    /// inspector and stored with the object.
    /// </summary>
    [System.Serializable]
    public class IRDSAudioClips {
        public AudioClip audio;
        /// <summary>
        /// Replaced in Start by a newly created child source, so a value assigned in the inspector
        /// is discarded.
        /// </summary>
        public AudioSource source;
        /// <summary>
        /// Must not be null: Start calls Contains on it, and ProcessExtraAudioClips walks it every
        /// frame.
        /// </summary>
        public List<IRDSAudioEvents> events;

        public IRDSAudioPitchOptions pitchOpt = IRDSAudioPitchOptions.None;
        public IRDSAudioVolumeOptions volOpt = IRDSAudioVolumeOptions.None;

        /// <summary>
        /// Read only on the manual-button path: a held button then fires PlayOneShot at most once
        /// per rate seconds instead of starting and stopping the source.
        /// </summary>
        public bool playOneShot;

        /// <summary>
        /// When both this and useCurves are set, the rpm and throttle curves run after the mode
        /// switches, scaling the volume and replacing the pitch.
        /// </summary>
        public bool engineDependent;
        public bool useCurves;

        public float volume = 1f;
        public float volumeMultiplier = 1f;
        public float pitch = 1f;
        /// <summary>
        /// In the dependent modes the pitch is minPitch + maxPitch * ratio, so minPitch 0.5 and
        /// maxPitch 1 at half of max rpm give 1.0, not a value clamped between the two.
        /// </summary>
        public float minPitch = 1f;
        public float maxPitch = 1f;
        public float minVol = 1f;
        public float maxVol = 1f;
        /// <summary>
        /// Divisor for SpeedDependent volume; the car's speed is divided by this, not by its top
        /// speed.
        /// </summary>
        public float volMaxSpeed = 100f;
        public float pitchMaxSpeed = 100f;
        /// <summary>
        /// SpeedDependent volume is forced to 0 at or below this speed.
        /// </summary>
        public float volMinSpeed = 0f;
        public float pitchMinSpeed = 0f;
        public int priority = 128;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public float minDistance = 1f;

        public bool loop = false;
        public bool play = false;
        public bool playOnAwake = false;
        public bool bypassEffects = false;
        public float pan = 0f;
        public float spread = 0f;

        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        public bool onOffManualCtrl = false;
        public string onOffInput = string.Empty;
        public bool isSwitch = false;
        /// <summary>
        /// Minimum seconds between one-shot plays while a manual button is held.
        /// </summary>
        public float rate = 0.2f;
        public IRDSButtonEvents buttonEvents = IRDSButtonEvents.GetButton;
        /// <summary>
        /// Counts plays for isPerNumberOfPlays; the event handlers reset it to 0 on any frame the
        /// event is not active.
        /// </summary>
        public int numberOfTimesPlayed = 0;
        /// <summary>
        /// Race position that triggers the PlaceOnRace event once raceEnded is set.
        /// </summary>
        public int endRacePlaceNumber = 0;
        public int numberOfPlaysPerEvent = 1;
        public float lastTimePlayed = 0f;
        /// <summary>
        /// Each of these two flags adds its own gate in PlaySoundByEvent; both can be on at once.
        /// </summary>
        public bool isTimeInterval = false;
        public bool isPerNumberOfPlays = false;
        public string audioName = "audioClip";
        public float timeInterval = 1f;
        /// <summary>
        /// Copied into the source's spatialBlend in Start, replacing the value of 1 that
        /// CreateAudioSource sets.
        /// </summary>
        public float panLevel = 1f;
        /// <summary>
        /// Compared by reference with the sharedMaterial of the collider under each wheel.
        /// </summary>
        public PhysicMaterial materialName;
        /// <summary>
        /// Set by UpdateTireBumpSound while any wheel touches materialName. ProcessExtraAudioClips
        /// reads and clears it each frame, so it has to be raised again every frame to stay on.
        /// </summary>
        public bool isTouchingMaterial = false;
        public bool playIfImCurrentCar = false;
        /// <summary>
        /// Shared by the 0.2 second toggle debounce and the one-shot rate check.
        /// </summary>
        public float lastimeButtonPress = 0f;

        /// <summary>
        /// rpmPitch and rpmVol are evaluated at raw rpm, not at an rpm ratio, and throttleVol at
        /// the drivetrain's EngineLoad. The grip curves take absolute slip velocity divided by 20,
        /// and the tire-force curves take tiresForce in [0,1].
        /// </summary>
        public AnimationCurve rpmPitch;
        public AnimationCurve rpmVol;
        public AnimationCurve throttleVol;
        public AnimationCurve gripSpeedVol;
        public AnimationCurve gripSpeedPitch;
        public AnimationCurve tireForceVol;
        public AnimationCurve tireForcePitch;
    }


    /// <summary>
    /// Built-in clips. Update skips a sound's update method while its clip is null; gear shifting
    /// is gated inside GearShiftUpdate.
    /// </summary>
    public AudioClip engine;
    public AudioClip skid;
    public AudioClip turbo;
    public AudioClip blowOffValve;
    public AudioClip gears;
    public AudioClip gravel;
    public AudioClip crashLowSpeedSound;
    public AudioClip crashHighSpeedSound;
    public AudioClip backFire;

    /// <summary>
    /// Created in Start and null before it; the Get accessors below return these references.
    /// </summary>
    private AudioSource crashSource;
    private AudioSource engineSource;
    private AudioSource skidSource;
    private AudioSource turboSource;
    private AudioSource blowOffValveSource;
    private AudioSource gearsSource;
    private AudioSource gravelSource;
    private AudioSource backFireSource;
    /// <summary>
    /// Crash plays only once crashTime seconds have passed since this timestamp.
    /// </summary>
    private float lastCrashTime = 0.0f;
    /// <summary>
    /// Set in Start to the backfire clip's length and used as BackFire's minimum spacing; stays 0,
    /// giving no spacing, when no clip is assigned.
    /// </summary>
    private float backFireTime = 0.0f;
    private float lastBackFireTime = 0f;
    /// <summary>
    /// Latch that allows one blow-off per lift of the throttle plate; it is cleared once the plate
    /// reaches 0.5 again.
    /// </summary>
    private bool blowedOff = false;
    private IRDSCarControllInput car;
    private IRDSDrivetrain drivetrain;

    public AudioClip startEngine;
    /// <summary>
    /// Public, but Start overwrites it with a freshly created source.
    /// </summary>
    public AudioSource startEngineSource;
    /// <summary>
    /// Remembers that the start sound already fired for the current drivetrain.startEngine period,
    /// so it plays once per false-to-true change.
    /// </summary>
    public bool startedEngine = false;

    public AudioClip tireBump;
    /// <summary>
    /// One source per car.wheels entry, at matching indexes; CreateTireBumpSound fills it.
    /// </summary>
    public AudioSource[] tireBumpSource;
    private float[] lastTireBumpTime;

    public AudioClip wind;
    public AudioSource windSource;

    public AudioClip breakSound;
    public AudioSource breakSoundSource;

    public AudioClip grass;
    public AudioSource grassSource;

    public AudioClip scratch;
    public AudioSource scratchSource;

    public float crashLowVolume = 1f;
    public float crashHighVolume = 1f;

    /// <summary>
    /// Crash cooldown in seconds; Start replaces it with the longer crash clip length when both
    /// crash clips are assigned.
    /// </summary>
    float crashTime = 0.2f;
    public float startEngineVolume = 1f;
    public float timeBetweenBumps = 0.1f;
    public float engineVolumeMultiplier = 1f;
    public float skidVolumeMultiplier = 1f;
    public float turboVolumeMultiplier = 1f;
    public float blowOffValveVolumeMultiplier = 1f;
    public float gearsVolumeMultiplier = 1f;
    public float gravelVolumeMultiplier = 1f;
    public float backFireVolumeMultiplier = 1f;
    public float tireBumpVolumeMultiplier = 1f;

    public float tireBumpSensitivity = 10f;
    public float windPitchRatio = 1f;
    public float windVolume = 1f;
    public float breakSoundVolume = 1f;
    public float grassVolume = 1f;
    public float scratchVolumeMultiplier = 1f;
    public float policeSirenVolume = 1f;
    public float masterVolume = 1f;
    public float backFireDopplerLevel = 1f;
    public float gearsDopplerLevel = 1f;
    public float tireBumpsDopplerLevel = 1f;
    public float blowOffDopplerLevel = 1f;
    /// <summary>
    /// Skid volume is Clamp01(|slip| * skidEffectsSensitivity - skidEffectsThreshold): with the
    /// defaults, slip 10 gives 0.7 - 0.3 = 0.4, and the sound starts only above slip of about 4.3.
    /// </summary>
    public float skidEffectsThreshold = 0.3f;
    public float skidEffectsSensitivity = 0.07f;
    public float grassMinPitch = 0.5f;
    public float grassMaxPitch = 1f;
    public float grassMinVol = 0.5f;
    public float grassMaxVol = 1f;
    public float gravelMinPitch = 0.5f;
    public float gravelMaxPitch = 1f;
    public float gravelMinVol = 0.5f;
    public float gravelMaxVol = 1f;
    public float skidMinPitch = 0.8f;
    public float skidMaxPitch = 1.1f;
    /// <summary>
    /// Engine pitch is engineMinPitch + engineMaxPitch * rpm / maxRPM, so with these defaults it
    /// reaches 1.8 at max rpm.
    /// </summary>
    public float engineMinPitch = 0.5f;
    public float engineMaxPitch = 1.3f;
    public float turboMinPitch = 0.5f;
    public float turboMaxPitch = 0.5f;
    public float turboMinVol = 0.3f;
    public float turboMaxVol = 0.6f;
    public float scratchMinPitch = 0.8f;
    public float scratchMaxPitch = 1.1f;
    /// <summary>
    /// ScratchUpdate clamps this to [0,1] every frame and uses it as the scratch level; within this
    /// class it is only zeroed in Start, so whoever raises it also has to lower it.
    /// </summary>
    public float scratchVolume = 0f;
    /// <summary>
    /// Speed over top speed, recomputed at the start of each unpaused Update and shared by the
    /// wind, brake, grass, gravel and scratch updates.
    /// </summary>
    public float speedRatio = 0f;
    public AudioClip policeSiren;
    public AudioSource policeSirenSource;

    [SerializeField]
    public List<IRDSAudioClips> extraAudioClips;
    /// <summary>
    /// One-frame event flags. backfire, braking, collision, scratching, startingEngine,
    /// turboBlowingOff and currentCar are cleared at the end of ProcessExtraAudioClips, and
    /// shifting at the end of Update. The avoiding, overtaking, raceEnded and racePosition values
    /// are not cleared here and hold until their setter changes them.
    /// </summary>
    public bool backfire = false;
    public bool startingEngine = false;
    public bool avoiding = false;
    public bool avoidingLeft = false;
    public bool avoidingRight = false;
    public bool overtaking = false;
    public bool overtakingLeft = false;
    public bool overtakingRight = false;
    public bool shifting = false;
    public bool braking = false;
    public bool scratching = false;
    public bool turboBlowingOff = false;
    public bool collision = false;
    public bool raceEnded = false;
    /// <summary>
    /// Cleared every frame, so clips marked playIfImCurrentCar hear it only on a frame it was set
    /// again before ProcessExtraAudioClips ran.
    /// </summary>
    public bool currentCar = false;
    public int racePosition = 0;

    /// <summary>
    /// Indexes into extraAudioClips of the entries that listen for Physic_Material. Start appends
    /// to it, so it must already exist, and entries present from serialization stay in it.
    /// </summary>
    public List<int> audioWithMaterialsIndex;

    /// <summary>
    /// Gate for the skid sound, set from outside this class; while it is false the skid volume is
    /// held at 0.
    /// </summary>
    public bool isSkid;

  /// <summary>
  /// Accessors return null before Start runs; the turbo and blow-off sources also stay null when
  /// the drivetrain's PSI is 0.
  /// </summary>
  public AudioSource GetCrashSource() {
    return crashSource;
  }
  public AudioSource GetEngineSource() {
    return engineSource;
  }
  public AudioSource GetSkidSource() {
    return skidSource;
  }
  public AudioSource GetTurboSource() {
    return turboSource;
  }
  public AudioSource GetBlowOffValveSource() {
    return blowOffValveSource;
  }
  public AudioSource GetGearsSource() {
    return gearsSource;
  }
  public AudioSource GetGravelSource() {
    return gravelSource;
  }
  public AudioSource GetBackFireSource() {
    return backFireSource;
  }
  public AudioSource GetStartEngineSource() {
    return startEngineSource;
  }
  public AudioSource[] GetTireBumpSource() {
    return tireBumpSource;
  }

  /// <summary>
  /// Average of the wheels' force over normal force, clamped to [0,1]; recomputed by
  /// UpdateTireBumpSound each unpaused frame and used by the Tire_Grip_n_Force modes.
  /// </summary>
  private float _tiresForce = 0f;
    public float tiresForce {
        get { return _tiresForce; }
    }

    /// <summary>
    /// Places the new source at the car's own origin with no rotation.
    /// </summary>
    private AudioSource CreateAudioSource(AudioClip clip,bool loop,float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio)
    {
        return CreateAudioSource(clip, loop, volume,  play,  playOnAwake, noAudioClip, nameAudio, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Makes a child GameObject named "audio" plus nameAudio, adds an AudioSource and configures
    /// it; the source is returned so callers can set further properties. noAudioClip leaves the
    /// clip unset.
    /// </summary>
    private AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio, Vector3 pos,Quaternion rot) {
        GameObject audio = new GameObject("audio" + nameAudio);
        audio.transform.parent = transform;
        audio.transform.localPosition =pos;
        audio.transform.localRotation = rot;
        audio.AddComponent(typeof(AudioSource));
        if (!noAudioClip)
        {
            audio.GetComponent<AudioSource>().clip = clip;
        }
        
        audio.GetComponent<AudioSource>().loop = loop;
        audio.GetComponent<AudioSource>().volume = volume;
        // Unless the engine's version string starts with "4", spatialBlend 1 makes the source
        // fully 3D, so distance and doppler apply.
        if (!Application.unityVersion.StartsWith("4"))
            audio.GetComponent<AudioSource>().spatialBlend = 1f;
        // Looping sounds are started here at volume 0, and their update methods afterwards only
        // change volume and pitch, never Play or Stop.
        if (play) audio.GetComponent<AudioSource>().Play();
        else
            audio.GetComponent<AudioSource>().Stop();
        if (playOnAwake)
            audio.GetComponent<AudioSource>().playOnAwake = true;
        else
            audio.GetComponent<AudioSource>().playOnAwake = false;

        return audio.GetComponent<AudioSource>();
    }


    /// <summary>
    /// The order matters: car must be fetched before CreateTireBumpSound reads car.wheels, and
    /// drivetrain before the PSI test that decides whether turbo sources exist.
    /// </summary>
    void Start() {
        int i = 0;
        // Records the list positions of Physic_Material clips so wheel contact checks only scan
        // those entries.
        foreach(IRDSAudioClips ac in extraAudioClips)
        {
            if(ac.events.Contains(IRDSAudioEvents.Physic_Material))
            {
                audioWithMaterialsIndex.Add(i);
            }
            i++;
        }

        scratchVolume = 0f;
        
        engineSource = CreateAudioSource(engine,true,0f,true,true,false,"Engine");
        windSource = CreateAudioSource(wind,true,0f,true,true,false,"Wind");
        breakSoundSource = CreateAudioSource(breakSound,true,0f,true,true,false,"BreakSound");
        grassSource = CreateAudioSource(grass, true, 0f, true, true, false, "Grass Sound");
        scratchSource = CreateAudioSource(scratch, true, 0f, true, true, false, "ScratchSound");
        skidSource = CreateAudioSource(skid,true,0f,true,true,false, "Skid");
        gravelSource = CreateAudioSource(gravel,true,0f,true,true,false,"Gravel");
        // One-shot sounds are created stopped and later fired with PlayOneShot, so overlapping
        // plays can stack.
        backFireSource = CreateAudioSource(backFire,false,0f,false,false,false,"BackFire");
        backFireSource.dopplerLevel = backFireDopplerLevel;

        crashSource = CreateAudioSource(crashLowSpeedSound,false,0f,false,false,false,"Crash");
        startEngineSource = CreateAudioSource(startEngine,false,0f,false,false,false,"Start Engine");
        policeSirenSource = CreateAudioSource(policeSiren,true,0f,true,true,false,"Police Siren");
        // The cooldown covers the longer clip, so neither crash sound restarts before it could
        // finish; with one clip missing the 0.2 second default remains.
        if (crashLowSpeedSound && crashHighSpeedSound)
            crashTime = Mathf.Max(crashLowSpeedSound.length, crashHighSpeedSound.length);
        if (backFire)
            backFireTime = backFire.length;
        gearsSource = CreateAudioSource(gears,false,0f,false,false,false,"gears");
        gearsSource.dopplerLevel = gearsDopplerLevel;
        car = GetComponent<IRDSCarControllInput>();
        drivetrain = GetComponent<IRDSDrivetrain>();
        CreateTireBumpSound();

        // Turbo sources exist only for a drivetrain with non-zero PSI; Update checks the same
        // condition before touching them.
        if (drivetrain && drivetrain.PSI != 0f)
        {
            turboSource = CreateAudioSource(turbo,true,0f,true,true,false,"Turbo");
            blowOffValveSource = CreateAudioSource(blowOffValve,false,0f,false,false,false,"BlowoffValve");
            blowOffValveSource.dopplerLevel = blowOffDopplerLevel;
        }

        if(extraAudioClips.Count != 0)
        {
            foreach(IRDSAudioClips ac in extraAudioClips)
            {
                // Extra sources start at volume 0; ac.play decides whether a looping clip is
                // already running before its first update.
                ac.source = CreateAudioSource(ac.audio, ac.loop, 0f, ac.play, ac.playOnAwake, false, ac.audioName);
                ac.source.bypassEffects = ac.bypassEffects;
                ac.source.priority = ac.priority;
                ac.source.dopplerLevel = ac.dopplerLevel;
                ac.source.maxDistance = ac.maxDistance;
                ac.source.minDistance = ac.minDistance;
                ac.source.panStereo = ac.pan;
                ac.source.spatialBlend = ac.panLevel;
                ac.source.spread = ac.spread;
                ac.source.rolloffMode = ac.rolloffMode;
            }
        }
    }


    // Update is called once per frame
    void Update () {
        // Time.timeScale 0 means paused, so all volumes are zeroed instead of updated.
        if (Time.timeScale != 0)
        {
            // Below 0.1 speed the ratio is 0; otherwise, for example, speed 50 with top speed 200
            // gives 0.25.
            speedRatio = car.GetCarSpeed() > 0.1f ? car.GetCarSpeed() / car.GetTopSpeed() : 0f;
            if (drivetrain && engine)
            {
                engineSoundUpdate();
            }
            if (skid)
            {
                skidSoundUpdate();
            }
            if (gravel)
            {
                graveSoundUpdate();
            }
            if(grass)
            {
                GrassSoundUpdate();
            }
            // Runs before ProcessExtraAudioClips so a shift signalled this frame reaches clips
            // listening for Shifting before the flag is cleared at the end of Update.
            GearShiftUpdate();
            if(scratch)
            {
                ScratchUpdate();
            }
            if (drivetrain && drivetrain.PSI != 0f)
            {
                
                if (turbo != null && turboSource != null)
                {
                    
                    turboSounsUpdate();
                }
                if (blowOffValve != null)
                {
                    blowOffValveSoundUpdate();
                }
            }
            // Fires the start sound once on each change of drivetrain.startEngine from false to
            // true; resetting startedEngine when it goes false re-arms it.
            if (drivetrain && drivetrain.startEngine)
            {
                if(!startedEngine)
                {
                    if (startEngine)
                    {
                        StartEngineSound();
                    }
                    startedEngine = true;
                }
            }
            else if (drivetrain && !drivetrain.startEngine)
            {
                startedEngine = false;
            }

            // Must run before ProcessExtraAudioClips, which reads the tiresForce and
            // isTouchingMaterial values it produces this frame.
            UpdateTireBumpSound();
            if(wind)
            {
                WindSoundUpdate();
            }

            if(breakSound)
            {
                BreakSoundUpdate();
            }
            if(policeSiren)
            {
                PoliceSirenSoundUpdate();
            }
            if(extraAudioClips.Count != 0)
            {
                ProcessExtraAudioClips();
            }
        }
        else
        {
            silence();
        }

        // Runs even while paused, so a shift signal raised during a pause is dropped without a
        // sound.
        if(car.GetDrivetrain() != null)
        car.GetDrivetrain().shiftingSoundSignal = shifting = false;

    }


    /// <summary>
    /// Only volumes are zeroed; looping sources keep playing and regain volume when the update
    /// methods run again. Relies on Start having created every source, with turbo and blow-off
    /// checked because they may not exist.
    /// </summary>
    void silence()
    {
        engineSource.volume = 0;
        crashSource.volume = 0;
        engineSource.volume = 0;
        skidSource.volume = 0;

        if (turboSource)
            turboSource.volume = 0;
        if (blowOffValveSource)
            blowOffValveSource.volume = 0;
        gearsSource.volume = 0;
        gravelSource.volume = 0;
        backFireSource.volume = 0;
        breakSoundSource.volume = 0;
        grassSource.volume = 0;
        windSource.volume = 0;
        scratchSource.volume = 0;
        policeSirenSource.volume = 0;
        foreach(IRDSAudioClips ac in extraAudioClips)
        {
            ac.source.volume = 0;
        }
       }

    /// <summary>
    /// Each wheel's source is placed at that wheel's position expressed in the car's local space,
    /// so bumps are heard from the wheel.
    /// </summary>
    void CreateTireBumpSound()
    {
        tireBumpSource = new AudioSource[car.wheels.Length];
        lastTireBumpTime = new float[car.wheels.Length];
        int i = 0;
        foreach (IRDSWheel w in car.wheels)
        {
            tireBumpSource[i] = CreateAudioSource(tireBump, false, 0f, false, false, false, "TireBump1", transform.InverseTransformPoint(w.transform.position), Quaternion.identity);
            tireBumpSource[i].dopplerLevel = tireBumpsDopplerLevel;
            i++;
        }
    }

    /// <summary>
    /// Does two jobs per wheel: accumulates tiresForce and fires bump sounds, and flags
    /// Physic_Material clips whose material lies under that wheel.
    /// </summary>
    void UpdateTireBumpSound()
    {
        int i = 0;
        _tiresForce = 0f;
        for (int j = 0; j < car.wheels.Length; j++)
        {
            // Each wheel adds the average of its Fx and Fy divided by its normal force; for
            // example 3000 and 1000 over 4000 adds 0.5. A zero normal force yields an infinite or
            // NaN term, which the checks after the loop turn into 1 or 0.
            _tiresForce += ((car.wheels[j].Fx+car.wheels[j].Fy)/2f) / car.wheels[j].GetNormalForce();
            // A bump needs |compresionRatio| above 2 and timeBetweenBumps since this wheel's last
            // bump. Volume uses the signed ratio over 10, so 5 gives 0.5, and a negative ratio
            // gives 0 after Clamp01.
            if (tireBump && Mathf.Abs(car.wheels[j].compresionRatio) > 2f && Time.time - lastTireBumpTime[j] > timeBetweenBumps)
            {
                lastTireBumpTime[j] = Time.time;
                tireBumpSource[j].volume = masterVolume * Mathf.Clamp01(car.wheels[j].compresionRatio / 10f) * tireBumpVolumeMultiplier;
                tireBumpSource[j].PlayOneShot(tireBump);
            }

            // oldSuspension selects which contact result the wheel exposes, GetHit or GetRayHit;
            // both branches apply the same material test.
            if(car.wheels[j].oldSuspension)
            {
                if(extraAudioClips.Count != 0)
                {
                    if(car.wheels[j].GetHit().collider != null && audioWithMaterialsIndex.Count != 0)
                    {
                        if(car.wheels[j].GetHit().collider.sharedMaterial != null)
                        {
                            for(var c = 0; c < audioWithMaterialsIndex.Count; c++)
                            {
                                // Every listed clip whose material matches is flagged, so several
                                // clips may share a material and any one wheel suffices.
                                if(extraAudioClips[audioWithMaterialsIndex[c]].materialName == car.wheels[j].GetHit().collider.sharedMaterial)
                                {
                                    extraAudioClips[audioWithMaterialsIndex[c]].isTouchingMaterial = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (extraAudioClips.Count != 0)
                {
                    if (car.wheels[j].GetRayHit().collider != null && audioWithMaterialsIndex.Count != 0)
                    {
                        if (car.wheels[j].GetRayHit().collider.sharedMaterial != null)
                        {
                            for (var c = 0; c < audioWithMaterialsIndex.Count; c++)
                            {
                                if (extraAudioClips[audioWithMaterialsIndex[c]].materialName == car.wheels[j].GetRayHit().collider.sharedMaterial)
                                {
                                    extraAudioClips[audioWithMaterialsIndex[c]].isTouchingMaterial = true;
                                }
                            }
                        }
                    }
                }
            }



            

            if(!car.GetOnGround())
            {
                i++;
            }
        }

        // Averages over the wheels; with no wheels this is 0/0, which becomes NaN and then 0
        // below.
        _tiresForce /= car.wheels.Length;

        if(float.IsNaN(_tiresForce))
        {
            _tiresForce = 0f;
        }
        else
        {
            _tiresForce = Mathf.Clamp01(Mathf.Abs(_tiresForce));
        }
    }


    /// <summary>
    /// For example, rpm 3500 of a 7000 maxRPM gives pitch 0.5 + 1.3 * 0.5 = 1.15 with the default
    /// pitch settings.
    /// </summary>
    void engineSoundUpdate()
    {
        engineSource.pitch = engineMinPitch + engineMaxPitch * drivetrain.rpm / drivetrain.maxRPM;
        // Volume runs from 0.4 at zero rpm to 1.0 at max rpm, scaled by the multipliers. With a
        // minRPM of 0 it fades by 0.01 per frame instead, so the fade length depends on frame
        // rate.
        if (drivetrain.minRPM != 0)
        {
            engineSource.volume = masterVolume * (0.4f + 0.6f * drivetrain.rpm / drivetrain.maxRPM) * engineVolumeMultiplier;
        }
        else
        {
            engineSource.volume -= 0.01f;
        }
    }

    void PoliceSirenSoundUpdate()
    {
        if(car.activatePoliceSiren)
        {
            policeSirenSource.volume = masterVolume * policeSirenVolume;
        }
        else
        {
            policeSirenSource.volume = 0;
        }
    }

    void WindSoundUpdate()
    {
        // Pitch rises from 0.5 at rest to 1.8 at top speed with windPitchRatio 1, and volume
        // follows speedRatio directly.
        windSource.pitch = 0.5f + 1.3f * speedRatio * windPitchRatio;
        windSource.volume = speedRatio * windVolume * masterVolume;
    }

    void ScratchUpdate()
    {
        // A new random pitch every frame keeps the looping scratch from sounding static.
        scratchSource.pitch = UnityEngine.Random.Range(scratchMinPitch, scratchMaxPitch);
        scratchVolume = Mathf.Clamp01(scratchVolume);
        // Volume grows with speed from a 0.3 floor: scratchVolume 1 at half top speed gives 0.8
        // times the multipliers.
        scratchSource.volume = masterVolume * scratchVolume * scratchVolumeMultiplier * (0.3f + speedRatio);
        // Raising scratching here is what feeds the Scratch event of the extra clips.
        if(scratchSource.volume > 0)
        {
            scratching = true;
        }
    }

    void BreakSoundUpdate()
    {
        // braking is raised only when this method runs, which Update does only while breakSound is
        // assigned, so Braking extra clips depend on that clip.
        if (car.GetBrakeInput() > 0)
        {
            braking = true;
            if (car.GetCarSpeed() > 0.2f)
            {
                // For example, half of top speed at full brake gives 0.2 + 0.8 * 0.5 = 0.6 before
                // master and clip volume; near standstill the sound fades by 0.01 per frame.
                breakSoundSource.volume = masterVolume * (0.2f + 0.8f * speedRatio) * breakSoundVolume * car.GetBrakeInput();
            }
            else
            {
                breakSoundSource.volume -= 0.01f;
            }
        }
        else
        {
            breakSoundSource.volume -= 0.01f;
        }
    }

    void GrassSoundUpdate()
    {
        if(car.GetOnGround())
        {
            if(car.grassSound)
            {
                // Pitch is speed / 20 kept inside the grass pitch range. Volume is ten times
                // speedRatio, given a floor of grassMinVol while moving and 0 when stopped, so a
                // speedRatio of 0.03 yields 0.3, lifted to the 0.5 floor.
                grassSource.pitch = Mathf.Clamp(Mathf.Abs( car.GetCarSpeed() / 20f),grassMinPitch,grassMaxPitch);
                grassSource.volume = masterVolume * Mathf.Clamp(Mathf.Abs(speedRatio) * 10f * grassVolume, car.GetCarSpeed() > 0.1f ? grassMinVol : 0f , grassMaxVol);
                
            }
            else
            {
                grassSource.volume = 0f;
            }
        }
        else
        {
            grassSource.volume = 0f;
        }
    }

    void graveSoundUpdate()
    {
        // Same rules as the grass sound, using gravelVolumeMultiplier in place of a fixed volume;
        // leaving the ground or the gravel surface silences it at once.
        if (car.GetOnGround())
        {
            if (car.gravelSound)
            {
                gravelSource.pitch = Mathf.Clamp(Mathf.Abs(car.GetCarSpeed() / 20f), gravelMinPitch, gravelMaxPitch);
                gravelSource.volume = masterVolume * Mathf.Clamp(Mathf.Abs(speedRatio) * 10f * gravelVolumeMultiplier, car.GetCarSpeed() > 0.1f ? gravelMinVol : 0f, gravelMaxVol);
            }
            else
            {
                gravelSource.volume = 0f;
            }
        }
        else
        {
            gravelSource.volume = 0f;
        }
    }

    void skidSoundUpdate()
    {
        if (isSkid)
        {
            // Pitch follows slip velocity / 20 within the skid range; the volume formula is worked
            // through above skidEffectsThreshold.
            skidSource.pitch = Mathf.Clamp(Mathf.Abs(car.GetSlipVelo() / 20f), skidMinPitch, skidMaxPitch);
            skidSource.volume = masterVolume*Mathf.Clamp01(Mathf.Abs(car.GetSlipVelo()) * skidEffectsSensitivity  -skidEffectsThreshold) * skidVolumeMultiplier;
        }
        else
        {
            skidSource.volume = 0;
        }
    }

    void turboSounsUpdate()
    {
        // Turbo pitch uses the engine pitch's offset-plus-scale rule applied to the turbo
        // settings.
        turboSource.pitch = turboMinPitch + turboMaxPitch * drivetrain.rpm / drivetrain.maxRPM;
        if (drivetrain.throttle > 0 && drivetrain.minRPM != 0)
        {
            // For example, turboMinVol 0.3 and turboMaxVol 0.6 at full throttle give 0.9 before
            // multipliers; the step below then takes 0.1 off before clamping.
            turboSource.volume = masterVolume * (turboMinVol + turboMaxVol * drivetrain.throttle) * turboVolumeMultiplier;
        }
        else
        {
            turboSource.volume -= 0.01f;
        }
        // This 0.1 is subtracted every frame, so with throttle closed the volume drops by 0.11 per
        // frame until it reaches 0.
        turboSource.volume = Mathf.Clamp01(turboSource.volume  -0.1f);
    }

    void blowOffValveSoundUpdate()
    {
        // A blow-off needs falling boost, the throttle plate under half open, and the latch clear;
        // the drop must exceed 2 in a single frame.
        if (drivetrain.lastTurboAirPresure > drivetrain.turboAirPresure && drivetrain.throttlePlatePosition < 0.5f && !blowedOff)
        {
            if (drivetrain.lastTurboAirPresure - drivetrain.turboAirPresure > 2f)
            {
                // Louder the nearer the previous pressure was to PSI: at 0.9 of PSI, Clamp01(0.9 -
                // 0.7) gives 0.2 before master and multiplier.
                blowOffValveSource.volume = masterVolume * Mathf.Clamp01(drivetrain.lastTurboAirPresure / drivetrain.PSI - 0.7f) * blowOffValveVolumeMultiplier;
                blowOffValveSource.PlayOneShot(blowOffValve, masterVolume);
                blowedOff = true;
                turboBlowingOff = true;
                // Zeroing the drivetrain's last pressure and rpm prevents the same drop from being
                // seen again next frame; the latch stays set until the throttle plate reaches 0.5.
                drivetrain.lastTurboAirPresure = 0f;
                drivetrain.lastRpm = 0;
            }
        }
        else if (blowedOff && drivetrain.throttlePlatePosition >= 0.5f)
        {
            blowedOff = false;
        }
    }

    /// <summary>
    /// The drivetrain's shift signal is read here and cleared at the end of Update. shifting is
    /// raised even without a gears clip, so Shifting extra clips still trigger.
    /// </summary>
    void GearShiftUpdate()
    {
        if (car.GetDrivetrain() != null && car.GetDrivetrain().shiftingSoundSignal)
        {
            if (gears)
            {
                gearsSource.volume = masterVolume * gearsVolumeMultiplier;
                gearsSource.PlayOneShot(gears);
            }



            shifting = true;
        }
    }


    /// <summary>
    /// Called from outside with an impact strength. Hits within crashTime of the previous accepted
    /// one are ignored, and each accepted hit also raises collision for Crash extra clips.
    /// </summary>
    public void Crash(float volumeFactor) {
        if (Time.time - crashTime > lastCrashTime)
        {
            collision = true;
            // Above 0.9 the high-speed clip plays at (0.5 + f * 0.5) * crashHighVolume, so f = 1
            // gives 1.0; otherwise the low clip plays at f * crashLowVolume, so 0.4 gives 0.4,
            // both clamped to 1 and scaled by masterVolume.
            if (volumeFactor > 0.9f)
            {
                crashSource.volume = masterVolume*Mathf.Clamp01((0.5f + volumeFactor * 0.5f) * crashHighVolume);
                crashSource.PlayOneShot(crashHighSpeedSound);
            }
            else
            {
                crashSource.volume = masterVolume * Mathf.Clamp01(volumeFactor * crashLowVolume);
                crashSource.PlayOneShot(crashLowSpeedSound);
            }
            lastCrashTime = Time.time;
        }
    }


    /// <summary>
    /// Called from outside; needs a drivetrain, and is spaced by the backfire clip's length. It
    /// also raises backfire for extra clips.
    /// </summary>
    public void BackFire() {
        if (drivetrain && Time.time - backFireTime > lastBackFireTime)
        {
            backfire = true;
            // For example, rpm at 0.8 of max and maxPower equal to originalPower give 0.4 + 0.1 =
            // 0.5 before master and multiplier.
            backFireSource.volume = masterVolume * (0.5f * drivetrain.rpm / drivetrain.maxRPM + 0.1f * drivetrain.maxPower / drivetrain.originalPower) * backFireVolumeMultiplier;
            backFireSource.PlayOneShot(backFire);
            lastBackFireTime = Time.time;
        }
    }

    /// <summary>
    /// Has no cooldown of its own; Update calls it once per start transition, and other callers may
    /// call it directly.
    /// </summary>
    public void StartEngineSound() {
        startEngineSource.volume = masterVolume * startEngineVolume;
        startEngineSource.PlayOneShot(startEngine);
    }


    /// <summary>
    /// For each extra clip it sets pitch, then volume, then handles its events, then applies the
    /// engine curves; afterwards it clears the one-frame flags so the next frame starts fresh.
    /// </summary>
    void ProcessExtraAudioClips()
    {

        for (int i = 0; i < extraAudioClips.Count; i++)
        {
            switch(extraAudioClips[i].pitchOpt)
            {
                case IRDSAudioPitchOptions.None:
                    extraAudioClips[i].source.pitch = extraAudioClips[i].pitch;
                    break;
                case IRDSAudioPitchOptions.RpmDependent:
                    // Without a drivetrain this mode leaves the previous pitch in place.
                    if(drivetrain)
                    {
                        extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * drivetrain.rpm / drivetrain.maxRPM;
                    }
                    break;
                case IRDSAudioPitchOptions.SpeedDependent:
                    // Uses the car's top speed, not the clip's pitch speed limits; for example,
                    // minPitch 0.8 and maxPitch 0.5 at half of top speed give 1.05.
                    extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * car.GetCarSpeed() / car.GetTopSpeed();
                    break;
                case IRDSAudioPitchOptions.ThrottleDependent:
                    // Reads drivetrain without checking it, so this mode requires the
                    // IRDSDrivetrain component.
                    extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * drivetrain.EngineLoad;
                    break;
                case IRDSAudioPitchOptions.Randomized:
                    extraAudioClips[i].source.pitch = UnityEngine.Random.Range(extraAudioClips[i].minPitch, extraAudioClips[i].maxPitch);
                    break;
                case IRDSAudioPitchOptions.Tire_Grip_n_Force:
                    // Pitch is the average of the grip curve at slip / 20 and the force curve at
                    // tiresForce.
                    extraAudioClips[i].source.pitch = extraAudioClips[i].gripSpeedPitch.Evaluate(Mathf.Abs(car.GetSlipVelo()) / 20f);
                    extraAudioClips[i].source.pitch += extraAudioClips[i].tireForcePitch.Evaluate(_tiresForce);
                    extraAudioClips[i].source.pitch /= 2f;
                    break;
            }

            switch(extraAudioClips[i].volOpt)
            {
                case IRDSAudioVolumeOptions.None:
                    extraAudioClips[i].source.volume = masterVolume * extraAudioClips[i].volume;
                    break;
                case IRDSAudioVolumeOptions.RpmDependent:
                    if(drivetrain)
                    extraAudioClips[i].source.volume = masterVolume*(extraAudioClips[i].minVol + (extraAudioClips[i].maxVol) * drivetrain.rpm / drivetrain.maxRPM);
                    break;
                case IRDSAudioVolumeOptions.SpeedDependent:
                    if (car.GetCarSpeed() > extraAudioClips[i].volMinSpeed)
                    {
                        // For example, minVol 0.2 and maxVol 0.8 at speed 50 with volMaxSpeed 100
                        // give 0.2 + 0.4 = 0.6 times masterVolume.
                        extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + (extraAudioClips[i].maxVol) * car.GetCarSpeed() / extraAudioClips[i].volMaxSpeed);
                    }
                    else
                    {
                        extraAudioClips[i].source.volume = 0;
                    }
                    break;
                case IRDSAudioVolumeOptions.ThrottleDependent:
                    extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + extraAudioClips[i].maxVol * drivetrain.EngineLoad);
                    break;
                case IRDSAudioVolumeOptions.Tire_Grip_n_Force:
                    // Volume is the product of the grip curve, the force curve and
                    // volumeMultiplier, with no masterVolume factor.
                    extraAudioClips[i].source.volume = extraAudioClips[i].gripSpeedVol.Evaluate(Mathf.Abs(car.GetSlipVelo()) / 20f);
                    extraAudioClips[i].source.volume *= extraAudioClips[i].tireForceVol.Evaluate(_tiresForce)* extraAudioClips[i].volumeMultiplier;
                    break;
            }



            // Every listed event is checked, so a clip can be played several times in one frame,
            // and an inactive event resets the play counter that another active event in the same
            // list is using.
            for (int e = 0; e < extraAudioClips[i].events.Count; e++)
            {
                // Clips marked playIfImCurrentCar react only on frames where currentCar was set;
                // other clips always react.
                if ((extraAudioClips[i].playIfImCurrentCar && currentCar) || !extraAudioClips[i].playIfImCurrentCar)
                {

                    switch (extraAudioClips[i].events[e])
                    {
                        #region Events
                        // Each flag event follows one pattern: while the flag is set,
                        // PlaySoundByEvent applies the clip's play limits; otherwise the play
                        // counter resets so the next occurrence can play again.
                        case IRDSAudioEvents.Avoiding:
                            if (avoiding)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.AvoidingLeft:
                            if (avoidingLeft)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.AvoidingRight:
                            if (avoidingRight)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Backfire:
                            if (backfire)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Braking:
                            if (braking)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Crash:
                            if (collision)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        // Acts on mute rather than playing, so it suits a looping source that is
                        // already running; the touch flag is consumed here and must be set again
                        // next frame.
                        case IRDSAudioEvents.Physic_Material:
                            bool playPhysicMaterialSound = false;
                            if (extraAudioClips[i].isTouchingMaterial)
                            {
                                playPhysicMaterialSound = true;
                                extraAudioClips[i].isTouchingMaterial = false;
                            }

                            if (playPhysicMaterialSound)
                            {
                                extraAudioClips[i].source.mute = false;
                            }
                            else
                            {
                                extraAudioClips[i].source.mute = true;
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Overtake:
                            if (overtaking)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.OvertakeLeft:
                            if (overtakingLeft)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.OvertakeRight:
                            if (overtakingRight)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.PlaceOnRace:
                            // Plays only after the race ends and only when the car's final
                            // position equals this clip's configured place.
                            if (raceEnded && racePosition == extraAudioClips[i].endRacePlaceNumber)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Scratch:
                            if (scratching)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Shifting:
                            if (shifting)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.shiftingUp:
                            // Reads the drivetrain's own up/down shift signals, which are cleared
                            // at the end of this method; it assumes a drivetrain exists.
                            if (car.GetDrivetrain().shiftingUpSoundSignal)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.shiftingDown:
                            if (car.GetDrivetrain().shiftingDownSoundSignal)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.StartEngine:
                            if (startingEngine)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.TurboBlowoff:
                            if (turboBlowingOff)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.WinningRace:
                            // Winning means raceEnded with position 1; LossingRace covers every
                            // other position.
                            if (raceEnded && racePosition == 1)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.LossingRace:
                            if (raceEnded && racePosition != 1)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Nitro:
                            if(car.activateNitro)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        // No automatic trigger; the clip is driven by onOffInput only when
                        // onOffManualCtrl is set.
                        case IRDSAudioEvents.None:

                            if (extraAudioClips[i].onOffManualCtrl)
                            {
                                bool button = false;
                                switch (extraAudioClips[i].buttonEvents)
                                {
                                    case IRDSButtonEvents.GetButton:
                                        button = Input.GetButton(extraAudioClips[i].onOffInput);
                                        break;
                                    case IRDSButtonEvents.GetButtonDown:
                                        button = Input.GetButtonDown(extraAudioClips[i].onOffInput);
                                        break;
                                    case IRDSButtonEvents.GetButtonUp:
                                        button = Input.GetButtonUp(extraAudioClips[i].onOffInput);
                                        break;
                                }


                                // Switch mode toggles play and stop on each accepted press,
                                // ignoring presses within 0.2 seconds of the last one.
                                if (extraAudioClips[i].isSwitch && button && (Time.time - extraAudioClips[i].lastimeButtonPress) > .2f)
                                {
                                    extraAudioClips[i].lastimeButtonPress = Time.time;
                                    if (extraAudioClips[i].source.isPlaying)
                                        extraAudioClips[i].source.Stop();
                                    else
                                    {
                                        extraAudioClips[i].source.Play();
                                    }
                                }
                                else if (!extraAudioClips[i].isSwitch && button)
                                {
                                    if (!extraAudioClips[i].source.isPlaying && !extraAudioClips[i].playOneShot)
                                    {
                                        extraAudioClips[i].source.Play();
                                    }
                                    if(extraAudioClips[i].playOneShot && (Time.time - extraAudioClips[i].lastimeButtonPress) > extraAudioClips[i].rate)
                                    {
                                        extraAudioClips[i].source.PlayOneShot(extraAudioClips[i].audio);
                                        extraAudioClips[i].lastimeButtonPress = Time.time;
                                    }
                                }
                                else if (!extraAudioClips[i].isSwitch && !extraAudioClips[i].playOneShot)
                                {
                                    extraAudioClips[i].source.Stop();
                                }
                            }
                            break;
                            #endregion
                    }
                }   
            }

            // After the mode switches, this multiplies volume by the rpm and throttle curves and
            // replaces pitch by the rpm curve. Zero rpm stops the source, and it restarts once rpm
            // is non-zero and the volume is audible.
            if(extraAudioClips[i].useCurves && extraAudioClips[i].engineDependent)
            {
                extraAudioClips[i].source.volume *= extraAudioClips[i].rpmVol.Evaluate(drivetrain.rpm) * extraAudioClips[i].throttleVol.Evaluate(drivetrain.EngineLoad);
                extraAudioClips[i].source.pitch = extraAudioClips[i].rpmPitch.Evaluate(drivetrain.rpm);
                if (drivetrain.rpm == 0f)
                    extraAudioClips[i].source.Stop();
                else if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0f)
                    extraAudioClips[i].source.Play();
            }
        }
        // Clearing here makes these flags last one frame, so an event raised between frames is
        // seen by exactly one pass. With an empty extraAudioClips this method is not called and
        // the flags stay raised.
        backfire = false;
        braking = false;
        collision = false;
        scratching = false;
        startingEngine = false;
        turboBlowingOff = false;
        currentCar = false;
        if(car.GetDrivetrain() != null)
        car.GetDrivetrain().shiftingDownSoundSignal = car.GetDrivetrain().shiftingUpSoundSignal = false;
    }


    /// <summary>
    /// Handles only non-looping clips; looping ones are left to their source's own playback.
    /// isPerNumberOfPlays allows numberOfPlaysPerEvent plays, then blocks until the counter is
    /// reset.
    /// </summary>
    void PlaySoundByEvent(IRDSAudioClips audioClip)
    {
        bool pass = false;

        if (audioClip.loop == false)
        {
            if (audioClip.isPerNumberOfPlays)
            {
                if (audioClip.numberOfTimesPlayed < audioClip.numberOfPlaysPerEvent)
                {
                    audioClip.numberOfTimesPlayed++;
                }
                else
                {
                    pass = true;
                }
            }

            // The interval gate applies after the count gate; for example, timeInterval 1 with the
            // last play at 3.0 allows the next after 4.0. The count still increments when the
            // interval blocks a play.
            if (audioClip.isTimeInterval && (Time.time - audioClip.timeInterval > audioClip.lastTimePlayed) && !pass)
            {
                audioClip.lastTimePlayed = Time.time;
                audioClip.source.volume = audioClip.source.volume;
                audioClip.source.pitch = audioClip.source.pitch;
                // Doppler is switched off before every event one-shot; with neither gate set, the
                // clip fires once per frame while its event holds.
                audioClip.source.dopplerLevel = 0f;
                audioClip.source.PlayOneShot(audioClip.audio);
            }
            else if (!pass && !audioClip.isTimeInterval)
            {
                audioClip.source.volume = audioClip.source.volume;
                audioClip.source.pitch = audioClip.source.pitch;
                audioClip.source.dopplerLevel = 0f;
                audioClip.source.PlayOneShot(audioClip.audio);
            }
        }
    }
}
