/*
 * Turns steering, throttle, brake, handbrake and clutch inputs into drivetrain and per-wheel
 * commands on each physics step, applying traction control, ABS, ESC, steering help, automatic
 * shifting and a speed limit along the way. The setters store raw throttle and brake in private
 * fields. carController, run from FixedUpdate, derives the filtered values that the inputTorque
 * and brake getters return. Awake caches the drivetrain and Rigidbody and measures the colliders;
 * Start gathers sibling components, labels the wheels by corner, splits mass between the axles,
 * sets the inertia and estimates top speed. Without a drivetrain the car counts as third-party
 * physics: shifting only moves a target gear, and throttle passes through unfiltered.
 */
using UnityEngine;

[AddComponentMenu("IRDrift Simulator/IRDSCarControllInput")]
public class IRDSCarControllInput : MonoBehaviour
{
    /// <summary>
    /// Callback signature, invoked at the end of each carController step with the steering, the
    /// filtered throttle, the brake and the handbrake.
    /// </summary>
    public delegate void OnInputsUpdate(float steering, float throttle, float brake, float handBrake);

    public IRDSWheel[] wheels;

    /// <summary>
    /// Slip thresholds: an aid triggers when normalized slip times (1 - value) exceeds 1, so 0.45
    /// triggers above about 1.82 times maxSlip and 0.8 above 5 times; a value of 0 disables the
    /// aid.
    /// </summary>
    public float ABSSlip = 0.45f;
    public float TCLSlip = 0.8f;
    /// <summary>
    /// Traction control is skipped while carSpeed is below this.
    /// </summary>
    public float TCLminSPD = 0.001f;
    public float escFactor = 0.5f;
    public float steerHelp = 0.5f;
    /// <summary>
    /// Seconds over which throttle ramps back from zero after a shift made through shiftUp or
    /// shiftDown, in automatic gears above 2.
    /// </summary>
    public float shiftSpeed = 0.8f;

    float dummy2;

    public float handbrake;

    public Transform centerOfMass;

    public float inputSteer;

    float dummy1;

    /// <summary>
    /// Average of the wheels' slipVelo under full physics, or (longSlip + lateralSlip) * 10 under
    /// simple physics.
    /// </summary>
    float slipVelo;

    public bool carPilot;

    /// <summary>
    /// Recomputed every step: onGround drops when any wheel has zero compression, and onTrack rises
    /// when any wheel's materialFriction is exactly 1.
    /// </summary>
    bool onGround = true;
    bool onTrack = true;
    bool goPits;
    float slip;
    public float topSpeed;
    /// <summary>
    /// Degrees from atan2(local x, local z) of the velocity; positive when the car moves toward its
    /// right side.
    /// </summary>
    float driftAngle;

    Transform myTransform;

    public bool absEnable = true;
    public bool escEnable = true;
    public bool tclEnable = true;
    public bool steerHelpEnable = true;

    float carSpeed;

    float lastShiftTime;
    float resetTime = 0;
    float resetTimer;

    IRDSDrivetrain drivetrain;

    /// <summary>
    /// Holds the last non-zero maxSteeringAngle found among the wheels in Start; steering help
    /// divides the drift angle by twice this value.
    /// </summary>
    public float maxSteerLock;

    public bool controllerInputDigital;
    
    
    int wheelFL;
    int wheelFR;
    /// <summary>
    /// Indices of the rear wheels set by findIRDSWheelsPosition and used by escFilter to brake one
    /// rear wheel; they stay 0 if no wheel is found in that corner.
    /// </summary>
    int wheelRL;
    int wheelRR;

    public float inputSteerP;

    public bool absTriggered;
    public bool escTriggered;
    public bool tclTriggered;
    public bool steerHelpTriggered;

    /// <summary>
    /// Steering offset accumulated by SteerHelp, kept within -1..1.
    /// </summary>
    public float clampFactor = 0;

    public float inputClutch;

    public bool startEngine;

    [HideInInspector]
    public float lastEngineStart = -100;

    public bool grassSound;
    public bool gravelSound;

    public IRDSSoundController soundController;

    public IRDSWing[] wings;

    public IRDSCarVisuals carVisuals;

    public IRDSAerodynamicResistance airResistance;

    public IRDSAntiRollBar[] antirollbars;

    public IRDSCarDamage carDamage;

    public IRDSPlayerControls playerControls;

    public Rigidbody body;

    [HideInInspector]
    public Vector3 bodyVelocity;

    public bool auto1;

    public bool auto2;

    public bool auto3;

    public bool activateNitro;

    public bool activatePoliceSiren;

    public float topSpeedLimit = 100;

    public bool isTopSpeedLimited;

    public IRDSCarControllInput trailer;

    public Bounds carSize;

    /// <summary>
    /// shiftUp and shiftDown step targetGearExtarnelPhysics instead of the drivetrain gear when no
    /// drivetrain was found.
    /// </summary>
    public int targetGearExtarnelPhysics;
    public float rpmExternalPhysics;
    public float maxRpmExternalPhysics;
    public int gearRatiosLengthExternalPhysics;
    public float[] gearSpeedsExternalCarPhysics;

    public bool allTiresOffGround;

    public bool overrideBrake;

    bool isThirdPartyPhysics;

    /// <summary>
    /// Filtered values returned by the getters; the underscored pair holds the raw values written
    /// through the property setters, and carController rebuilds the filtered pair from the raw pair
    /// on each step.
    /// </summary>
    float actualInputTorque;
    float actualBrake;

    float _inputTorque;
    float _brake;

    public bool useSimplePhysics;

    public OnInputsUpdate onInputsUpdate;

    IRDSSimplePhysics simplePhysics;

    public float frontAxleDist;
    public float rearAxleDist;

    public bool GetOnGround()
    {
        return onGround;
    }

    public bool GetOnTrack()
    {
        return onTrack;
    }

    public float GetTopSpeed()
    {
        return topSpeed;
    }

    public float GetCarSpeed()
    {
        return carSpeed;
    }

    public void SetCarSpeed(float speed)
    {
        carSpeed = speed;
    }

    public float GetTCLSlip()
    {
        return TCLSlip;
    }

    public void SetTCLSlip(float tclSlip)
    {
        TCLSlip = tclSlip;
    }

    public float GetABSSlip()
    {
        return ABSSlip;
    }

    public void SetABSSlip(float absSlip)
    {
        ABSSlip = absSlip;
    }

    public float GetTCLMinSPD()
    {
        return TCLminSPD;
    }

    public void SetTCLMinSPD(float tclMinSPD)
    {
        TCLminSPD = tclMinSPD;
    }

    public float GetescFactor()
    {
        return escFactor;
    }

    public void SetescFactor(float escfactor)
    {
        escFactor = escfactor;
    }

    public float GetSteerHelpFactor()
    {
        return steerHelp;
    }

    public void SetSteerHelpFactor(float SteerHelpfactor)
    {
        steerHelp = SteerHelpfactor;
    }

    public void SetDigitalControl(bool digital)
    {
        controllerInputDigital = digital;
    }

    public bool GetDigitalControl()
    {
        return controllerInputDigital;
    }

    public float GetSlipVelo()
    {
        return slipVelo;
    }

    public float GetBrakeInput()
    {
        return actualBrake;
    }

    /// <summary>
    /// The setter stores raw input, but the getter returns the filtered value, so a value read back
    /// can differ from the one written.
    /// </summary>
    public float brake
    {
        get
        {
            return actualBrake;
        }
        set
        {
            _brake = value;
        }

    }

    public float inputTorque
    {
        get
        {
            return actualInputTorque;
        }
        set
        {
            _inputTorque = value;
        }
    }

    public float GetMaxRpms()
    {
        return drivetrain.maxRPM;
    }

    public float GetRpms()
    {
        return drivetrain.rpm;
    }

    public float GetLastShiftTime()
    {
        return lastShiftTime;
    }

    public bool GetCarPilot()
    {
        return carPilot;
    }

    public void SetCarPilot(bool flag)
    {
        carPilot = flag;
    }

    /// <summary>
    /// Input setters clamp to 0..1, or -1..1 for steering; throttle and brake are filtered only on
    /// the next FixedUpdate.
    /// </summary>
    public void setBrakeInput(float brake1)
    {
        brake = Mathf.Clamp01(brake1);
    }

    public void setThrottleInput(float throttle)
    {
        inputTorque = Mathf.Clamp01(throttle);
    }

    public void setSteerInput(float SteerInput)
    {
        inputSteer = Mathf.Clamp(SteerInput, -1f, 1f);
    }

    public void setHandBrakeInput(float Hbrake)
    {
        handbrake = Mathf.Clamp01(Hbrake);
    }

    public void setClutchInput(float clutch)
    {
        inputClutch = Mathf.Clamp01(clutch);
    }

    public void StartEngine()
    {
        drivetrain.StartEngine();
    }

    public IRDSDrivetrain GetDrivetrain()
    {
        return drivetrain;
    }

    public IRDSWheel[] GetIRDSWheels()
    {
        return wheels;
    }

    public bool GetGoPits()
    {
        return goPits;
    }

    public void SetGoPits(bool _goPits)
    {
        goPits = _goPits;
    }

    public float GetSteerInput()
    {
        return inputSteer;
    }

    public float GetThrottleInput()
    {
        return actualInputTorque;
    }

    public float GetHandBrakeInput()
    {
        return handbrake;
    }

    public float GetClutchInput()
    {
        return inputClutch;
    }

    public int GetGearInput()
    {
        return drivetrain.gear;
    }
    
    public void SetTopSpeedExternalPhysics(float value)
    {
        topSpeed = value;
    }

    public IRDSSoundController GetSoundController()
    {
        return soundController;
    }

    public IRDSWing[] GetWings()
    {
        return wings;
    }

    public IRDSCarVisuals GetCarVisuals()
    {
        return carVisuals;
    }

    public IRDSAerodynamicResistance GetAerodynamicResistance()
    {
        return airResistance;
    }

    public IRDSAntiRollBar[] GetAntiRollBars()
    {
        return antirollbars;
    }

    public IRDSCarDamage GetCarDamage()
    {
        return carDamage;
    }

    public IRDSPlayerControls GetPlayerControls()
    {
        return playerControls;
    }

    /// <summary>
    /// Measures carSize here, before Start, because SetCenterOfMass reads it there; unparenting the
    /// trailer stops it from following this car's transform.
    /// </summary>
    void Awake()
    {
        if (drivetrain == null)
        {
            drivetrain = GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;
        }

        if (body == null)
        {
            body = GetComponent<Rigidbody>();
        }

        myTransform = transform;

        carSize = CarSize();

        if (trailer != null)
            trailer.transform.parent = null;
    }

    /// <summary>
    /// Splits the static load by the lever rule: each front wheel gets the rear axle's share of the
    /// wheelbase divided by the number of front wheels, and the reverse for the rear. E.g. axles
    /// 1.0 m and 1.5 m from centerOfMass give shares of 0.4 and 0.6, so each of two front wheels
    /// gets 0.3 and each rear wheel 0.2. Needs wheelPosition labels and centerOfMass set.
    /// </summary>
    void CalcMassFraction()
    {
        if (drivetrain)
        {
            frontAxleDist = 0;
            rearAxleDist = 0;

            int fW = 0;
            int rW = 0;

            foreach (IRDSWheel wheel in wheels)
            {
                if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL")
                {
                    // Overwritten for each front wheel, so the distance of the last front wheel is
                    // the one kept; the rear wheels are handled the same way.
                    frontAxleDist = Mathf.Abs(centerOfMass.InverseTransformPoint(wheel.transform.position).z);
                    fW += 1;
                }

                if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL")
                {
                    rearAxleDist = Mathf.Abs(centerOfMass.InverseTransformPoint(wheel.transform.position).z);
                    rW += 1;
                }
            }

            float wheelCenterDistance = frontAxleDist + rearAxleDist;

            frontAxleDist = (frontAxleDist / wheelCenterDistance);

            rearAxleDist = (rearAxleDist / wheelCenterDistance);

            foreach (IRDSWheel wheel in wheels)
            {
                if (wheel.wheelPosition == "FR" || wheel.wheelPosition == "FL")
                {
                    wheel.massFraction = (rearAxleDist / fW);
                }

                if (wheel.wheelPosition == "RR" || wheel.wheelPosition == "RL")
                {
                    wheel.massFraction = (frontAxleDist / rW);
                }
                wheel.SetSuspension();
            }
        }
    }

    /// <summary>
    /// Order matters: wheels are labeled before CalcMassFraction reads wheelPosition, and
    /// SetCenterOfMass uses the carDamage found above.
    /// </summary>
    void Start()
    {
        if (wheels == null)
        {
            wheels = myTransform.GetComponentsInChildren<IRDSWheel>();
        }

        if (soundController == null)
        {
            soundController = GetComponent<IRDSSoundController>();
        }

        if (drivetrain)
        {
            simplePhysics = GetComponent<IRDSSimplePhysics>();

            if (wings == null)
            {
                wings = GetComponents<IRDSWing>();
            }

            if (carVisuals == null)
            {
                carVisuals = GetComponent<IRDSCarVisuals>();
            }

            if (airResistance == null)
            {
                airResistance = GetComponent<IRDSAerodynamicResistance>();
            }

            if (antirollbars == null)
            {
                antirollbars = GetComponents<IRDSAntiRollBar>();
            }

            if (carDamage == null)
            {
                carDamage = GetComponent<IRDSCarDamage>();
            }

            if (playerControls == null)
            {
                playerControls = GetComponent<IRDSPlayerControls>();
            }

            findIRDSWheelsPosition();

            CalcMassFraction();

            // An automatic gearbox is forced onto the automatic clutch.
            if (drivetrain.automatic && !drivetrain.automaticClucth)
            {
                drivetrain.automaticClucth = true;
            }

            SetCenterOfMass();

            foreach (IRDSWheel wheel in wheels)
            {
                maxSteerLock = (wheel.maxSteeringAngle != 0) ? wheel.maxSteeringAngle : maxSteerLock;
            }

            // maxRPM / (finalDrive * last ratio) gives wheel rpm, and multiplying by the
            // circumference, 60 and dividing by 1000 gives km per hour. E.g. 7000 rpm, final 4,
            // last ratio 1 and radius 0.3 give 1750 * 1.885 * 60 / 1000 ≈ 198.
            topSpeed = (drivetrain.maxRPM / (drivetrain.finalDriveRatio * drivetrain.gearRatios[drivetrain.gearRatios.Length - 1]) * wheels[0].radius * 2 * Mathf.PI * 60) / 1000;

            if (useSimplePhysics)
            {
                carVisuals.useSimplePhysics = true;
                drivetrain.useSimplePhysics = true;
            }
            else
            {
                carVisuals.useSimplePhysics = false;
                drivetrain.useSimplePhysics = false;
            }

        }
        else
        {
            // Without a drivetrain, topSpeed falls back to 10 unless it is already set, and
            // shifting switches to the external target gear.
            if (topSpeed == 0)
            {
                topSpeed = 10;
            }
            isThirdPartyPhysics = true;
        }

    }
    
    /// <summary>
    /// Scales the centerOfMass marker's local position by the car's scale. Inertia uses the solid
    /// box formula m(a²+b²)/12 on carSize; the x axis takes height and depth, y width and depth, z
    /// height and width. E.g. mass 1200 and size 2, 1.5, 4 give 1825, 2000 and 625 before
    /// inertiaFactor.
    /// </summary>
    public void SetCenterOfMass()
    {
        if (centerOfMass)
        {
            GetComponent<Rigidbody>().centerOfMass = new Vector3(centerOfMass.localPosition.x * transform.localScale.x, centerOfMass.localPosition.y * transform.localScale.y, centerOfMass.localPosition.z * transform.localScale.z);
        }

        // Caps the body's spin rate at 10 rad/s.
        GetComponent<Rigidbody>().maxAngularVelocity = 10f;

        if (carDamage != null)
        {
            carDamage.carDepth = carSize.size.z;
            carDamage.carWidth = carSize.size.x;
            carDamage.carHeight = carSize.size.y;
        }
        
        float mass = GetComponent<Rigidbody>().mass;
        float XX = (1f / 12f) * mass * (carSize.size.x * carSize.size.x + carSize.size.z * carSize.size.z);
        float YY = (1f / 12f) * mass * (carSize.size.y * carSize.size.y + carSize.size.z * carSize.size.z);
        float ZZ = (1f / 12f) * mass * (carSize.size.y * carSize.size.y + carSize.size.x * carSize.size.x);

        GetComponent<Rigidbody>().inertiaTensor = new Vector3(YY, XX, ZZ);
        GetComponent<Rigidbody>().inertiaTensor *= inertiaFactor;
    }

    /// <summary>
    /// carSpeed is the absolute forward component of local velocity, so sideways sliding does not
    /// add to it and reversing counts as positive; it is 0 without a Rigidbody.
    /// </summary>
    void FixedUpdate()
    {
        if (body)
        {
            bodyVelocity = myTransform.InverseTransformDirection(body.velocity);
            carSpeed = Mathf.Abs(bodyVelocity.z);
        }
        else
        {
            carSpeed = 0;
        }
        carController();
    }

    /// <summary>
    /// With heel-toe assist, writing inputTorque clears the raw throttle, which stays 0 until the
    /// next setThrottleInput call.
    /// </summary>
    public void shiftUp()
    {
        if (isThirdPartyPhysics)
        {
            targetGearExtarnelPhysics += 1;
        }
        else
        {
            lastShiftTime = Time.time;

            if (drivetrain.autoHeel_ToeBrakeTech)
            {
                inputTorque = 0;
            }

            drivetrain.ShiftUp();
        }
    }

    public void shiftDown()
    {
        if (isThirdPartyPhysics)
        {
            targetGearExtarnelPhysics -= 1;
        }
        else
        {
            lastShiftTime = Time.time;

            drivetrain.ShiftDown();
        }
    }

    /// <summary>
    /// Rebuilds the filtered throttle and brake from the raw inputs, runs automatic shifting, then
    /// passes the results to the drivetrain and wheels and updates the ground, skid and slip state.
    /// </summary>
    void carController()
    {
        // Each step starts from the raw brake; the pedal swap in gear 0 or ABS may change the
        // brake later.
        actualBrake = _brake;

        if (drivetrain)
        {
            // A start request made before crank plus starting time has passed since the last start
            // stays pending and fires once that time has elapsed.
            if (startEngine == true && Time.time - lastEngineStart > drivetrain.engineCrankTime + drivetrain.engineStartingTime)
            {
                drivetrain.StartEngine();
                startEngine = false;
                lastEngineStart = Time.time;
            }

            if (trailer != null)
            {
                // The trailer receives this step's brake, but the previous step's filtered
                // throttle, because actualInputTorque is recomputed below.
                trailer.brake = brake;
                trailer.handbrake = handbrake;
                trailer.inputTorque = inputTorque;
                trailer.inputSteer = inputSteer;
            }

            float accel = tractionFilter(_inputTorque);

            // Keeps 85% of the traction control cut; e.g. raw 1.0 with a filter output of 0.5
            // gives 1 - 0.5 * 0.85 = 0.575.
            accel = _inputTorque - ((_inputTorque - accel) * 0.85f);
            accel = Mathf.Clamp01(accel);

            actualInputTorque = accel;

            // In gear 0, which the code below selects when braking near standstill, the throttle
            // and brake pedals swap roles.
            if (drivetrain.automatic == true && drivetrain.gear == 0)
            {
                actualInputTorque = _brake;
                actualBrake = _inputTorque;
            }

            if (drivetrain.automatic == true)
            {
                // Shifting is skipped only while the AI system is active and the race cannot start
                // yet; playerControls must be set.
                if (!playerControls.isAISystemActive || (playerControls.isAISystemActive && IRDSStatistics.GetCanRace()))
                {
                    // Shifts up on throttle once speed reaches 99% of shiftUpRpmPercent of the
                    // current gear's speed, or at maxRPMPercentageToShiftUp of it without
                    // throttle. It never shifts from gear 0 or the top gear, nor within ShiftSpeed
                    // seconds of the last shift. E.g. a gear speed of 30 and a percent of 0.9 give
                    // 26.73.
                    if (((_inputTorque > drivetrain.minThrottleToShiftup && (carSpeed >= drivetrain.gearSpeed[drivetrain.gear] * 0.99f * drivetrain.shiftUpRpmPercent)) || carSpeed >= (drivetrain.gearSpeed[drivetrain.gear] * drivetrain.maxRPMPercentageToShiftUp))
                        && (drivetrain.gear != 0 && drivetrain.gear < (drivetrain.gearRatios.Length - 1) && Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed))
                    {
                        shiftUp();
                    }
                    else
                    {
                        if (drivetrain.gear == 1)
                        {
                            // Throttle is cut to 60% in gear 1 while the last shift is more recent
                            // than ShiftSpeed.
                            if (drivetrain.automatic && Time.time - drivetrain.lastTimeShifted < drivetrain.ShiftSpeed)
                            {
                                actualInputTorque *= 0.6f;
                            }
                        }

                        int targetGear = drivetrain.gear;

                        if ((_inputTorque < drivetrain.maxThrottleToShiftDown && (carSpeed <= drivetrain.gearSpeed[targetGear] * drivetrain.shiftDownRpmPercent)) || carSpeed <= (drivetrain.gearSpeed[targetGear] * drivetrain.minRPMPercentageToShiftDown))
                        {
                            if (drivetrain.gear > 2)
                            {
                                // Steps the target gear down while speed is at or below that
                                // gear's threshold, stopping at 2, so several gears can be skipped
                                // at once. E.g. gear speeds of 10, 20 and 30 for gears 2 to 4,
                                // with percent 0.5 and speed 8 in gear 4, give gear 2.
                                while (carSpeed <= (drivetrain.gearSpeed[targetGear] * drivetrain.shiftDownRpmPercent) && (targetGear > 2))
                                {
                                    targetGear--;
                                }
                                if (Time.time - drivetrain.lastTimeShifted > drivetrain.ShiftSpeed)
                                {
                                    drivetrain.changeGearToTarget(targetGear, drivetrain.ShiftSpeed);
                                }
                            }
                        }

                        // Linear ramp after a shift; e.g. 0.4 s after it, with shiftSpeed 0.8,
                        // gives half throttle.
                        float lastShiftTimedelta = Mathf.Clamp01((Time.time - lastShiftTime) / shiftSpeed);

                        if (drivetrain.gear > 2 && drivetrain.automatic)
                        {
                            actualInputTorque = actualInputTorque * lastShiftTimedelta;
                        }
                    }

                    // Below a speed of 1, braking selects gear 0 and throttle from gear 0 or 1
                    // selects gear 2; the throttle check runs second, so with both pedals pressed
                    // gear 2 wins.
                    if (drivetrain.automatic == true && drivetrain.gear >= 1 && _brake > 0.1f && carSpeed < 1)
                    {
                        drivetrain.gear = 0;
                        drivetrain.gearWanted = 0;
                    }
                    if ((drivetrain.automatic == true && drivetrain.gear <= 1 && _inputTorque > 0.1f) && carSpeed < 1)
                    {
                        drivetrain.gear = 2;
                        drivetrain.gearWanted = 2;
                    }
                }
            }

            if (isTopSpeedLimited)
            {
                if (carSpeed > topSpeedLimit)
                    actualInputTorque = 0;
            }

            // The drivetrain gets the filtered throttle through the getter.
            drivetrain.throttle = inputTorque;
            drivetrain.useNitro = activateNitro;

            // A manual clutch passes through; the automatic clutch is set to 0.3 while any brake
            // is applied and is not written here otherwise.
            if (!drivetrain.automaticClucth)
            {
                drivetrain.clutchInput = inputClutch;
            }
            else if (brake != 0 || handbrake != 0)
            {
                drivetrain.clutchInput = 0.3f;
            }

            // A new array each step, indexed in step with i, so no flag carries over from the
            // previous step.
            bool[] groundedWheels = new bool[wheels.Length];

            int groundedNumber = 0;

            // Called before the wheel loop, so the ABS check inside it uses the wheels' slip from
            // the previous step.
            float SteerHelpSetting = SteerHelp(inputSteer);

            bool isDrifting = false;

            onGround = true;

            allTiresOffGround = true;

            onTrack = false;

            if (!useSimplePhysics)
            {
                slipVelo = 0;
                for (int i = 0; i < wheels.Length; i++)
                {
                    wheels[i].brake = brake;
                    wheels[i].handbrake = handbrake;
                    wheels[i].steering = Mathf.Clamp(SteerHelpSetting, -1f, 1f);

                    slipVelo += wheels[i].slipVelo;

                    // A surface with materialFriction exactly 1 marks the car as on track and
                    // turns the skid sound on.
                    if (wheels[i].materialFriction == 1.0f)
                    {
                        groundedWheels[groundedNumber] = true;
                    }

                    if (groundedWheels[groundedNumber])
                    {
                        isDrifting = onTrack = true;
                    }

                    // A wheel with zero compression clears onGround, and a compressed wheel clears
                    // allTiresOffGround.
                    if (wheels[i].compression == 0)
                    {
                        onGround = false;
                    }
                    else
                    {
                        allTiresOffGround = false;
                    }
                    groundedNumber += 1;
                }

                // Runs after the loop, so its rear brake value overrides the brake the loop just
                // set on that wheel.
                escFilter();

                slipVelo /= wheels.Length;

            }
            else
            {
                // With no contact material, isDrifting stays false from its initial value.
                if(simplePhysics.contactMaterial != null)
                {
                    if (simplePhysics.contactMaterial.dynamicFriction == 1.0f)
                    {
                        isDrifting = true;
                    }
                    else
                    {
                        isDrifting = false;
                    }
                }
                // E.g. a longSlip of 0.1 and a lateralSlip of 0.2 give 3.
                slipVelo = (simplePhysics.longSlip + simplePhysics.lateralSlip) * 10;
                allTiresOffGround = false;
            }

            if (isDrifting)
            {
                soundController.isSkid = true;
            }
            else
            {
                soundController.isSkid = false;
            }

            if (onInputsUpdate != null)
            {
                onInputsUpdate(inputSteer, inputTorque, brake, handbrake);
            }
        }
        else
        {
            // Without a drivetrain, the throttle passes through unfiltered and the brake keeps the
            // raw value copied above.
            actualInputTorque = _inputTorque;
        }
    }

    /// <summary>
    /// Labels each wheel by the sign of its local x (negative is left) and z (positive is front) in
    /// the car frame; a wheel with x or z exactly 0 keeps its previous label.
    /// </summary>
    void findIRDSWheelsPosition()
    {
        int i = 0;
        
        foreach (IRDSWheel wheel in wheels)
        {
            float wheelPosX = myTransform.InverseTransformPoint(wheel.transform.position).x;
            float wheelPosZ = myTransform.InverseTransformPoint(wheel.transform.position).z;

            if ((wheelPosX < 0) && (wheelPosZ > 0))
            {
                wheels[i].wheelPosition = "FL";
            }
            else if ((wheelPosX > 0) && (wheelPosZ > 0))
            {
                wheels[i].wheelPosition = "FR";
            }
            else if ((wheelPosX < 0) && (wheelPosZ < 0))
            {
                wheels[i].wheelPosition = "RL";

                wheelRL = i;
            }
            else if ((wheelPosX > 0) && (wheelPosZ < 0))
            {
                wheels[i].wheelPosition = "RR";

                wheelRR = i;
            }

            i += 1;
        }
    }

    /// <summary>
    /// Computes driftAngle before the enable check, so it stays current even with ESC off. Above a
    /// speed of 8, an angle over 3° brakes the right rear wheel and one under -3° the left rear
    /// wheel. The amount is escFactor, capped at 2000 / brakeFrictionTorque; e.g. a torque of 4000
    /// caps it at 0.5.
    /// </summary>
    void escFilter()
    {
        escTriggered = false;

        Vector3 localVelocity = bodyVelocity;
        driftAngle = Mathf.Atan2(localVelocity.x, localVelocity.z) * Mathf.Rad2Deg;

        if (escFactor == 0 || !escEnable)
        {
            return;
        }

        if (carSpeed > 8)
        {
            if (driftAngle > 3f)
            {

                wheels[wheelRR].brake = Mathf.Clamp(1f * escFactor, 0, 2000 / wheels[wheelRR].brakeFrictionTorque);

                escTriggered = true;

            }
            if (driftAngle < -3f)
            {
                wheels[wheelRL].brake = Mathf.Clamp(1f * escFactor, 0, 2000 / wheels[wheelRL].brakeFrictionTorque);

                escTriggered = true;

            }
        }
    }

    /// <summary>
    /// Takes the worst normalized slip over the powered wheels, the larger of slipRatio/maxSlip and
    /// slipAngle/maxAngle. When that value times (1 - TCLSlip) exceeds 1, the returned throttle
    /// becomes clamp01(1.5 - delta). E.g. TCLSlip 0.8 and a worst slip of 6 give a delta of 1.2 and
    /// a throttle of 0.3. Speeds under TCLminSPD, gear 1 and a disabled aid return the throttle
    /// unchanged.
    /// </summary>
    float tractionFilter(float accel)
    {
        tclTriggered = false;

        if (carSpeed < TCLminSPD)
        {
            return accel;
        }
        if (TCLSlip == 0 || !tclEnable || drivetrain.gear == 1)
        {
            return accel;
        }

        slip = 0;

        // With no powered wheels this stays at MinValue, so slipDelta stays negative and nothing
        // triggers.
        float maxSlip = float.MinValue;

        for (int i = 0; i < drivetrain.poweredIRDSWheels.Length; i++)
        {
            slip = Mathf.Max(Mathf.Abs(drivetrain.poweredIRDSWheels[i].slipRatio / drivetrain.poweredIRDSWheels[i].maxSlip), Mathf.Abs(drivetrain.poweredIRDSWheels[i].slipAngle / drivetrain.poweredIRDSWheels[i].maxAngle));

            if (slip > maxSlip)
            {
                maxSlip = slip;
            }
        }

        float slipDelta = maxSlip * (1f - TCLSlip);

        if (slipDelta > 1)
        {
            tclTriggered = true;

            accel = Mathf.Clamp01(1.5f - slipDelta);
        }

        return accel;
    }

    /// <summary>
    /// Also runs ABS. While airborne it returns the steer unclamped and leaves absTriggered as last
    /// set.
    /// </summary>
    float SteerHelp(float steer)
    {
        if (!onGround)
        {
            return steer;
        }
        steerHelpTriggered = false;

        float oppositeCurve = 0;

        int count = 0;

        absTriggered = false;

        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].maxSteeringAngle != 0)
            {
                // Sums normalized slip angles over the steerable wheels only, to be averaged
                // below.
                oppositeCurve += wheels[i].slipAngle / wheels[i].maxAngle;

                count += 1;
            }

            if (ABSSlip != 0 && absEnable)
            {
                if (brake != 0)
                {
                    // E.g. ABSSlip 0.45 with a slipRatio of twice maxSlip gives 2 * 0.55 = 1.1,
                    // which triggers above a speed of 6.
                    float absSlipDelta = Mathf.Abs(wheels[i].slipRatio / wheels[i].maxSlip) * (1f - ABSSlip);

                    if (absSlipDelta > 1 && (carSpeed > 6))
                    {
                        if (brake > 0)
                        {
                            absTriggered = true;

                            // Writing through the setter clears the raw brake, so actualBrake
                            // picks up the release at the start of the next step.
                            brake = 0;
                        }
                    }
                }
            }
        }

        if (steerHelp != 0 && steerHelpEnable)
        {
            // Skips help in gear 0; when there is no drivetrain, help always applies.
            if ((drivetrain != null) ? drivetrain.gear != 0 : true)
            {
                oppositeCurve /= count;

                // E.g. steerHelp 0.5 needs an average normalized slip angle above 2.
                bool shouldClamp = (oppositeCurve * (1f - steerHelp) > 1);

                // Moves clampFactor 0.01 per step against the steer while over the limit;
                // otherwise it decays 0.1 per step toward zero and snaps to 0 once within ±0.1.
                if (shouldClamp && steer > 0)
                {

                    clampFactor -= 0.01f;

                }
                else if (shouldClamp && steer < 0)
                {
                    clampFactor += 0.01f;
                }
                else if (clampFactor > 0.1f)
                {
                    clampFactor -= 0.1f;
                }
                else if (clampFactor < -0.1f)
                {
                    clampFactor += 0.1f;
                }
                else
                {
                    clampFactor = 0;
                }

                clampFactor = Mathf.Clamp(clampFactor, -1f, 1f);

                Vector3 localVelocity = bodyVelocity;

                driftAngle = Mathf.Atan2(localVelocity.x, localVelocity.z) * Mathf.Rad2Deg;

                steer += clampFactor;

                // Adds a counter-steer term when moving forward above 3 with more than 1° of
                // drift. E.g. a drift of 20°, maxSteerLock 40 and steerHelp 0.5 give 20/80 * 0.5 =
                // 0.125.
                if (Mathf.Abs(driftAngle) > 1 && carSpeed > 3 && localVelocity.z > 0)
                {
                    steer += (Mathf.Clamp((driftAngle / (maxSteerLock * 2)), -1, 1)) * (1 - steerHelp);
                }
            }
        }

        return Mathf.Clamp(steer, -1, 1);
    }

    /// <summary>
    /// Multiplies every component of the inertia tensor computed in SetCenterOfMass.
    /// </summary>
    public float inertiaFactor = 1.0f;

    /// <summary>
    /// Zeroes rotation and position for a moment so the union of the child colliders' world bounds
    /// is measured in the car's own axes, then restores both. The box starts as a zero-size box at
    /// the origin, so the car's pivot always lies inside it; scale is left in place, so the size
    /// includes it.
    /// </summary>
    Bounds CarSize()
    {
        Bounds bounds;
        Quaternion currentRotation = myTransform.rotation;
        Vector3 currentPosition = myTransform.position;
        myTransform.rotation = Quaternion.Euler(Vector3.zero);
        myTransform.position = Vector3.zero;

        bounds = new Bounds(myTransform.position, Vector3.zero);
        Collider[] colliders = GetComponentsInChildren<Collider>();

        foreach (Collider collider in colliders)
        {
            bounds.Encapsulate(collider.bounds);
        }

        myTransform.rotation = currentRotation;
        myTransform.position = currentPosition;

        return bounds;
    }
}
