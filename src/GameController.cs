/// <summary>
/// Turns touch buttons, device tilt and keyboard axes into the vehicle's steer, throttle, brake,
/// boost and handbrake values. Update turns tilt into a dead-zoned steering value when the saved
/// steerType is 1. mUpdate shows the on-screen control set that matches the saved steerType and
/// steerPosition. The input properties return neutral values while the HUD is in its Start or End
/// state.
/// </summary>
public class GameController : CustomUnitySingleton<GameController> {
    /// <summary>
    /// The saved steerSensitivity, from 0 to 1, scales the final steer between 0.2 and 1.
    /// </summary>
    private const float STEER_MIN = 0.2f;
    private const float STEER_MAX = 1f;
    public UnityEngine.GameObject[] leftControls;
    public UnityEngine.GameObject[] rightControls;
    public IsPressedButton[] leftSteerButtons;
    public IsPressedButton[] rightSteerButtons;
    public IsPressedButton[] throttleButtons;
    public IsPressedButton[] brakeButtons;
    public IsPressedButton[] nosButtons;
    private float tiltAxisH;
    private float steerInputAccelerometer;
    private UnityEngine.Vector3 zeroAc = UnityEngine.Vector3.zero;
    private UnityEngine.Vector3 curAc = UnityEngine.Vector3.zero;
    private float sensH = 2f;
    private float smooth = 0.05f;
    private float deadZone = 0.12f;
    public GameController() {
    }
    private void Start() {
        mUpdate();
    }
    private void Update() {
        if (DataManager.Instance.persistentObject.steerType == 1) {
            curAc = UnityEngine.Vector3.Lerp(curAc, UnityEngine.Input.acceleration - zeroAc, UnityEngine.Time.deltaTime / smooth);
            curAc = UnityEngine.Input.acceleration - zeroAc;
            // Doubles the sideways tilt and clamps it to -1 to 1.
            tiltAxisH = UnityEngine.Mathf.Clamp(curAc.x * sensH, -1f, 1f);
            // Tilt below 0.12 counts as zero. Above it the value is rescaled, so 0.56 becomes
            // (0.56 - 0.12) / 0.88 = 0.5, and -0.56 becomes -0.5.
            if (UnityEngine.Mathf.Abs(tiltAxisH) < deadZone) {
                steerInputAccelerometer = 0f;
            } else if (tiltAxisH >= 0f) {
                steerInputAccelerometer = (tiltAxisH - deadZone) / (1f - deadZone);
            } else {
                steerInputAccelerometer = (tiltAxisH + deadZone) / (1f - deadZone);
            }
        } else {
            steerInputAccelerometer = 0f;
        }
    }
    /// <summary>
    /// Runs from Start using the saved settings. Calling it again refreshes which control set is
    /// visible.
    /// </summary>
    public void mUpdate() {
        leftControls[0].SetActive(DataManager.Instance.persistentObject.steerPosition == 0);
        rightControls[0].SetActive(DataManager.Instance.persistentObject.steerPosition == 1);
        leftControls[0].SetActive(DataManager.Instance.persistentObject.steerType == 0 && DataManager.Instance.persistentObject.steerPosition == 0);
        leftControls[1].SetActive(DataManager.Instance.persistentObject.steerType == 1 && DataManager.Instance.persistentObject.steerPosition == 0);
        rightControls[0].SetActive(DataManager.Instance.persistentObject.steerType == 0 && DataManager.Instance.persistentObject.steerPosition == 1);
        rightControls[1].SetActive(DataManager.Instance.persistentObject.steerType == 1 && DataManager.Instance.persistentObject.steerPosition == 1);
    }
    public float steer {
        get {
            // Steering is forced to 0 during the HUD Start and End states.
            if (CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.End && CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.Start) {
                float steerSum = 0f;
                foreach (IsPressedButton button in leftSteerButtons) {
                    steerSum -= button.isPressed ? 1 : 0;
                }
                foreach (IsPressedButton button in rightSteerButtons) {
                    steerSum += button.isPressed ? 1 : 0;
                }
                // Adds tilt, held buttons and the Horizontal axis, clamps the sum, then scales it.
                // Holding one right button at sensitivity 0.5 gives 1 × (0.2 + 0.8 × 0.5) = 0.6.
                return UnityEngine.Mathf.Clamp(steerInputAccelerometer + steerSum + UnityEngine.Input.GetAxis("Horizontal"), -1f, 1f) * (STEER_MIN + (STEER_MAX - STEER_MIN) * DataManager.Instance.persistentObject.steerSensitivity);
            } else {
                return 0f;
            }
        }
    }
    public float throttle {
        get {
            if (CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.End && CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.Start) {
                float accelSum = 0f;
                foreach (IsPressedButton button in throttleButtons) {
                    accelSum += button.isPressed ? 1 : 0;
                }
                // Throttle is all or nothing: any held button or a positive Vertical axis gives 1.
                return UnityEngine.Mathf.Clamp01(accelSum + (UnityEngine.Input.GetAxis("Vertical") > 0f ? 1 : 0));
            } else {
                return 0f;
            }
        }
    }
    public float brake {
        get {
            if (CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.End && CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.Start) {
                float brakeSum = 0f;
                foreach (IsPressedButton button in brakeButtons) {
                    brakeSum += button.isPressed ? 1 : 0;
                }
                return UnityEngine.Mathf.Clamp01(brakeSum + (UnityEngine.Input.GetAxis("Vertical") < 0f ? 1 : 0));
            } else {
                // Outside play the brake is held fully on rather than released.
                return 1f;
            }
        }
    }
    public bool nos {
        get {
            if (CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.End && CustomUnitySingleton<GameHud>.Instance.currentState != GameHud.ParkingState.Start) {
                bool nosBtn = false;
                foreach (IsPressedButton button in nosButtons) {
                    // Boost is on while any of its buttons is held.
                    nosBtn = nosBtn || button.isPressed;
                }
                return nosBtn;
            } else {
                return false;
            }
        }
    }
    public float handBrake {
        get {
            // Reads only the Space key and ignores the HUD state.
            return UnityEngine.Input.GetKey(UnityEngine.KeyCode.Space) ? 1 : 0;
        }
    }
}
