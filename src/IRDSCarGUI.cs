/*
 * Draws a driving HUD for the current car: a gear readout, a digital speed readout, a tacho bar
 * and a fuel bar, four tire squares, and needle gauges for speed, rpm, turbo boost and fuel. Start
 * builds or re-lays every on-screen element from the inspector values and snapshots them into
 * originalHUDSettings. Each Update reads the car from IRDSStatistics, or else from the target
 * input, and then updates the text, bar and tire elements. When that car changes, Update first
 * copies that car's HUD settings (or the snapshot) into the fields and rebuilds the layout. OnGUI
 * draws the needles in immediate mode over the textured dials.
 */
using System;
using UnityEngine;

public class IRDSCarGUI : MonoBehaviour
{
	/// <summary>
	/// Chooses the unit for the digital speed readout: getSpeed converts to miles per hour only for
	/// MPH.
	/// </summary>
	public enum DigitalOdometerType
	{
		KPH,
		MPH,
	}

	/// <summary>
	/// Gear and speed offsets are multiplied by the screen size in the create methods, so they act
	/// as fractions of the screen rather than pixels.
	/// </summary>
	public float gearOffSetX = 762f;

	public float gearOffSetY = 510f;

	public int GearfontSize;

	public Color gearColor;

	public GUIText Gear;

	private float gearScreenWidth;

	private float gearScreenHeight;

	public bool gearGui;

	public float speedOffSetX = 762f;

	public float speedOffSetY = 510f;

	public int speedfontSize;

	public Color speedColor;

	public GUIText speedOBJ;

	public bool analogSpeed;

	public bool digitalSpeed;

	private float digitalSpeedScreenWidth;

	private float digitalSpeedScreenHeight;

	private float turboGaugeDialscreenWidth;

	private float turboGaugeDialscreenHeight;

	public Texture2D needleTurboTex;

	public Vector2 dialTurboPos;

	public float stopTurboAngle;

	public float topTurboAngle;

	public float dialTurboWidth;

	public float dialTurboHeight;

	public float needleTurboWidth;

	public float needleTurboHeight;

	public Vector2 needleCenterTurbo;

	public GUITexture turboGauge;

	public bool turboGui;

	private float speedGaugeDialscreenWidth;

	private float speedGaugeDialscreenHeight;

	public Texture2D needleSpeedoTex;

	public Vector2 dialSpeedoPos;

	public float stopSpeedoAngle;

	public float topSpeedoAngle;

	public float dialSpeedoWidth;

	public float dialSpeedoHeight;

	public float needleSpeedoWidth;

	public float needleSpeedoHeight;

	public Vector2 needleCenterSpeedo;

	/// <summary>
	/// A zero here makes Update fill it from the car's top speed when a new car is picked up, since
	/// SetCarHUDSettings copies it from the HUD settings just before.
	/// </summary>
	public float topSpeed;

	public GUITexture speedGauge;

	private float rpmGaugeDialscreenWidth;

	private float rpmGaugeDialscreenHeight;

	public Texture2D needleAcceloTex;

	public Vector2 dialAcceloPos;

	public float stopAcceloAngle;

	public float topAcceloAngle;

	public float dialAcceloWidth;

	public float dialAcceloHeight;

	public float needleAcceloWidth;

	public float needleAcceloHeight;

	public Vector2 needleCenterAccelo;

	public bool analogTachoGauge;

	public GUITexture tachoGauge;

	/// <summary>
	/// Screen size minus the scaled bar size, so a position fraction from 0 to 1 keeps the whole
	/// bar on screen; every *DialscreenWidth/Height field follows this rule.
	/// </summary>
	private float rpmBarDialscreenWidth;

	private float rpmBarDialscreenHeight;

	public Vector2 dialPos;

	/// <summary>
	/// Car speed in km/h, refreshed each Update and read by getSpeed and the speedometer needle.
	/// </summary>
	private float speed;

	public float dialRpmWidth;

	public float dialRpmHeight;

	public GUITexture tachoBar;

	/// <summary>
	/// Like topSpeed, a zero here is replaced by the car's max rpm when a new car is picked up.
	/// </summary>
	public float topRpm;

	public float rpms;

	public GUITexture tachoBarBK;

	/// <summary>
	/// Extra width of the tacho background as a fraction of the bar width; 0.1 on a 300 px bar
	/// gives a 330 px background.
	/// </summary>
	public float tachobarBKOverSize = 0.1f;

	public bool analogTachoBar;

	private float fuelBarDialscreenWidth;

	private float fuelBarDialscreenHeight;

	public Vector2 dialFuelPos;

	public float topFuel;

	/// <summary>
	/// Holds the mass of the drivetrain's fuel tank body, which the fuel bar and fuel needle treat
	/// as the fuel level.
	/// </summary>
	public float fuel;

	public float dialFuelWidth;

	public float dialFuelHeight;

	public GUITexture fuelBar;

	public GUITexture fuelBarBK;

	public bool analogBarFuel;

	private float fuelGaugeDialscreenWidth;

	private float fuelGaugeDialscreenHeight;

	public Texture2D needleFuelGaugeTex;

	public Vector2 dialFuelGaugePos;

	public float stopFuelGaugeAngle;

	public float topFuelGaugeAngle;

	public float dialFuelGaugeWidth;

	public float dialFuelGaugeHeight;

	public float needleFuelGaugeWidth;

	public float needleFuelGaugeHeight;

	public Vector2 needleCenterFuelGauge;

	public bool analogFuelGauge;

	public GUITexture fuelGauge;

	private IRDSCarControllerAI CurrentCar;

	private IRDSDrivetrain CurrentCarDrivetrain;

	public Texture2D tireTexture;

	public Vector2 tirePos;

	/// <summary>
	/// Slots 0 to 3 hold the front-left, front-right, rear-left and rear-right squares, in the
	/// order getTire matches wheel positions; CreateTiresGui indexes all four, so the array needs
	/// at least four entries.
	/// </summary>
	public GUITexture[] Tire;

	/// <summary>
	/// Working colours for the four tire squares, rebuilt by CreateTiresGui and rewritten each
	/// frame by getTire before being assigned to Tire.
	/// </summary>
	private Color[] tireColor;

	public float tireSize;

	/// <summary>
	/// Screen width divided by 1500, the factor every pixel size is scaled by; at 1920 px wide it
	/// is 1.28, so a 200 px dial is drawn 256 px wide.
	/// </summary>
	private float proportionalSize;

	private float tireScreenWidth;

	private float tireScreenHeight;

	public int tireDepth;

	public bool tireGui;

	/// <summary>
	/// One flag per element, indexed as gear 0, digital speed 1, speedometer 2, tacho bar 3, tacho
	/// gauge 4, turbo 5, fuel bar 6, fuel gauge 7 and tires 8. When set, the element's vertical
	/// position scales with screen width instead of screen height.
	/// </summary>
	public bool[] stickTogether = new bool[9];

	/// <summary>
	/// Set once the first car or target is found, so the GUI is switched on a single time from
	/// Update rather than every frame.
	/// </summary>
	private bool GUIactivated;

	/// <summary>
	/// The car whose HUD settings were last applied. Update compares its instance ID with the
	/// current car to detect a switch, and a destroyed object also counts as a switch.
	/// </summary>
	public IRDSCarControllerAI carInstance;

	/// <summary>
	/// Snapshot of the inspector layout taken in Start, restored for any car without its own HUD
	/// settings or with useGlobalCarHUD set.
	/// </summary>
	public IRDSCarHUDSettings originalHUDSettings;

	/// <summary>
	/// Used only when IRDSStatistics has no current car or that car uses external physics;
	/// targetInstance plays the same change-detection role for it as carInstance does for the car.
	/// </summary>
	public IRDSCarControllInput target;

	public IRDSCarControllInput targetInstance;

	public DigitalOdometerType digitalOdometerType;

	/// <summary>
	/// The element code indexes stickTogether from 0 to 8, so an empty or missing array is replaced
	/// with nine false flags before any layout is computed.
	/// </summary>
	public void Start()
	{
		if (stickTogether == null || stickTogether.Length == 0)
		{
			stickTogether = new bool[9];
		}
		// resetHUD must run first: it creates any missing elements whose fonts, textures and
		// depths SaveOriginalSettings reads, and it computes the screen sizes the snapshot stores.
		resetHUD();
		SaveOriginalSettings();
	}

	private void resetHUD()
	{
		// Every *DialscreenWidth/Height is the screen size minus that dial's scaled size. With a
		// 1920 px screen and a 200 px dial this is 1920 - 256 = 1664, so a position of 1 puts the
		// dial's left edge at 1664 and its right edge at the screen edge.
		proportionalSize = Screen.width / 1500f;
		rpmBarDialscreenWidth = Screen.width - dialRpmWidth * proportionalSize;
		rpmBarDialscreenHeight = Screen.height - dialRpmHeight * proportionalSize;
		rpmGaugeDialscreenWidth = Screen.width - dialAcceloWidth * proportionalSize;
		rpmGaugeDialscreenHeight = Screen.height - dialAcceloHeight * proportionalSize;
		turboGaugeDialscreenWidth = Screen.width - dialTurboWidth * proportionalSize;
		turboGaugeDialscreenHeight = Screen.height - dialTurboHeight * proportionalSize;
		speedGaugeDialscreenWidth = Screen.width - dialSpeedoWidth * proportionalSize;
		speedGaugeDialscreenHeight = Screen.height - dialSpeedoHeight * proportionalSize;
		fuelBarDialscreenWidth = Screen.width - dialFuelWidth * proportionalSize;
		fuelBarDialscreenHeight = Screen.height - dialFuelHeight * proportionalSize;
		fuelGaugeDialscreenWidth = Screen.width - dialFuelGaugeWidth * proportionalSize;
		fuelGaugeDialscreenHeight = Screen.height - dialFuelGaugeHeight * proportionalSize;
		gearScreenWidth = Screen.width;
		gearScreenHeight = Screen.height;
		digitalSpeedScreenWidth = Screen.width;
		digitalSpeedScreenHeight = Screen.height;
		// Each create method positions its element from the sizes above, so they must be computed
		// before these calls.
		createGearGUI();
		createSpeedGUI();
		createAccelGui();
		createAccelGaugeGui();
		CreateTiresGui();
		createFuelGui();
		createTurboGaugeGui();
		createFuelGaugeGui();
		createSpeedGaugeGui();
		// Everything is hidden until Update finds a car, which then calls activateGUI to show only
		// the enabled elements.
		deactivateGUI();
	}

	private void Update()
	{
		// Nothing updates while the game is paused with a zero time scale.
		if (Time.timeScale != 0f)
		{
			proportionalSize = Screen.width / 1500f;
			// Cars driven by external physics are skipped here and fall through to the target
			// branch.
			if (IRDSStatistics.instance.CurrentCar != null && !IRDSStatistics.instance.CurrentCar.isExternalCarPhysics)
			{
				if (!GUIactivated)
				{
					GUIactivated = true;
					activateGUI();
				}
				CurrentCar = IRDSStatistics.instance.CurrentCar;
				// Runs only when the observed car changes, so settings and layout are rebuilt once
				// per switch and not every frame.
				if (!carInstance || carInstance.GetInstanceID() != CurrentCar.GetInstanceID())
				{
					IRDSPerCarGUI perCarGUI = CurrentCar.GetComponent<IRDSPerCarGUI>();
					if (perCarGUI)
					{
						if (!perCarGUI.useGlobalCarHUD)
						{
							SetCarHUDSettings(perCarGUI.carHud);
						}
						else
						{
							SetCarHUDSettings(originalHUDSettings);
						}
					}
					else
					{
						SetCarHUDSettings(originalHUDSettings);
					}
					// resetHUD recomputes every layout size from the current screen, overwriting
					// the screen sizes and proportionalSize just copied from the settings, and
					// then hides all elements. activateGUI has to follow it to show them again.
					resetHUD();
					activateGUI();
					carInstance = CurrentCar;
					CurrentCarDrivetrain = IRDSStatistics.instance.CurrentCar.GetCarInputs().GetDrivetrain();
					if (topSpeed == 0f)
					{
						topSpeed = CurrentCar.GetTopSpeed();
					}
					if (topRpm == 0f)
					{
						topRpm = CurrentCar.GetMaxRpms();
					}
					// Fuel on this path is scaled against the tank capacity, so the fuel bar and
					// needle show the share of a full tank.
					topFuel = CurrentCar.fuelTankCapacity;
					// activateGUI turns the turbo dial on whenever turboGui is set. This step
					// hides it again for a car without boost (PSI of zero) and shows it for a
					// boosted car when turboGui allows.
					if (CurrentCarDrivetrain.PSI == 0f && turboGauge.enabled)
					{
						turboGauge.enabled = false;
					}
					else if (CurrentCarDrivetrain.PSI > 0f && !turboGauge.enabled && turboGui)
					{
						turboGauge.enabled = true;
					}
					else if (!turboGui)
					{
						turboGauge.enabled = false;
					}
				}
				// getSpeed runs before speed is refreshed below, so the digital readout shows the
				// value stored by the previous Update.
				getGears();
				if (digitalSpeed)
				{
					getSpeed();
				}
				// Scaled by 3.6, the factor from metres per second to km/h, because getSpeed
				// treats this value as KPH.
				speed = CurrentCar.GetCarSpeed() * 3.6f;
				rpms = CurrentCarDrivetrain.rpm;
				fuel = CurrentCarDrivetrain.fuelTankBody.mass;
				if (analogTachoBar)
				{
					getAccel();
				}
				if (tireGui)
				{
					getTire(CurrentCar.GetIRDSWheels());
				}
				if (analogBarFuel)
				{
					getFuel();
				}
			}
			else if (target != null)
			{
				if (!GUIactivated)
				{
					GUIactivated = true;
					activateGUI();
				}
				if (!targetInstance || targetInstance.GetInstanceID() != target.GetInstanceID())
				{
					IRDSPerCarGUI perCarGUI = target.GetComponent<IRDSPerCarGUI>();
					if (perCarGUI)
					{
						if (!perCarGUI.useGlobalCarHUD)
						{
							SetCarHUDSettings(perCarGUI.carHud);
						}
						else
						{
							SetCarHUDSettings(originalHUDSettings);
						}
					}
					else
					{
						SetCarHUDSettings(originalHUDSettings);
					}
					resetHUD();
					activateGUI();
					targetInstance = target;
					CurrentCarDrivetrain = target.GetDrivetrain();
					if (topSpeed == 0f)
					{
						topSpeed = target.GetTopSpeed();
					}
					if (topRpm == 0f)
					{
						topRpm = target.GetMaxRpms();
					}
					// Unlike the car branch, the full-scale fuel value is the tank mass at the
					// moment of the switch, so the gauges start full.
					topFuel = CurrentCarDrivetrain.fuelTankBody.mass;
					if (CurrentCarDrivetrain.PSI == 0f && turboGauge.enabled)
					{
						turboGauge.enabled = false;
					}
					else if (CurrentCarDrivetrain.PSI > 0f && !turboGauge.enabled && turboGui)
					{
						turboGauge.enabled = true;
					}
					else if (!turboGui)
					{
						turboGauge.enabled = false;
					}
				}
				getGears();
				if (digitalSpeed)
				{
					getSpeed();
				}
				speed = target.GetCarSpeed() * 3.6f;
				rpms = CurrentCarDrivetrain.rpm;
				fuel = CurrentCarDrivetrain.fuelTankBody.mass;
				if (analogTachoBar)
				{
					getAccel();
				}
				if (tireGui)
				{
					getTire(target.GetIRDSWheels());
				}
				if (analogBarFuel)
				{
					getFuel();
				}
			}
		}
	}

	/// <summary>
	/// Drivetrain gear 0 is shown as R, gear 1 as N, and higher gears as gear minus one, so
	/// drivetrain gear 3 displays "2". The text is only rewritten when it differs. Reading
	/// Gear.text[0] needs non-empty text, which createGearGUI provides by starting at "N".
	/// Convert.ToInt32 is reached only when the text is not R or N, so it always parses digits.
	/// </summary>
	private void getGears()
	{
		int shownGear = CurrentCarDrivetrain.gear - 1;
		if (CurrentCarDrivetrain.gear == 0)
		{
			if (Gear.text[0] != 'R')
			{
				Gear.text = "R";
			}
		}
		else if (CurrentCarDrivetrain.gear == 1)
		{
			if (Gear.text[0] != 'N')
			{
				Gear.text = "N";
			}
		}
		else if (shownGear > 0 && (Gear.text[0] == 'N' || Gear.text[0] == 'R' || Convert.ToInt32(Gear.text) != shownGear))
		{
			Gear.text = shownGear.ToString();
		}
	}

	/// <summary>
	/// Reuses an assigned GUIText or creates one under this object's parent, then lays it out.
	/// </summary>
	public void createGearGUI()
	{
		if (Gear == null)
		{
			Gear = new GameObject("GearGui").AddComponent<GUIText>();
			Gear.transform.parent = base.transform.parent;
		}
		Gear.text = "N";
		// Zero x and y anchor the text at the bottom-left of the screen while the z depth is kept;
		// the placement comes only from pixelOffset.
		Gear.transform.position = new Vector3(0f, 0f, Gear.transform.position.z);
		Gear.transform.localScale = Vector3.zero;
		Gear.fontSize = Mathf.FloorToInt(GearfontSize * proportionalSize);
		if (Application.isPlaying)
		{
			Gear.material.color = gearColor;
		}
		// With stickTogether[0] set, the height terms cancel: offsetY * (proportionalSize * 1000 /
		// H) * H equals offsetY * proportionalSize * 1000. So on a 1500 px wide screen an offset
		// of 0.1 sits 100 px up whatever the height.
		Gear.pixelOffset = new Vector2(gearOffSetX * gearScreenWidth, gearOffSetY * ((!stickTogether[0]) ? 1f : (proportionalSize * 1000f / gearScreenHeight)) * gearScreenHeight);
	}

	/// <summary>
	/// Rounds to whole km/h first and then converts for MPH, so 120 km/h becomes 75.
	/// Mathf.RoundToInt sends .5 to the even integer.
	/// </summary>
	private void getSpeed()
	{
		int shownSpeed = Mathf.RoundToInt(speed);
		if (digitalOdometerType == DigitalOdometerType.MPH)
		{
			shownSpeed = Mathf.RoundToInt(shownSpeed / 1.6f);
		}
		speedOBJ.text = shownSpeed.ToString();
	}

	public void createSpeedGUI()
	{
		if (speedOBJ == null)
		{
			speedOBJ = new GameObject("SpeedGui").AddComponent<GUIText>();
			speedOBJ.transform.parent = base.transform.parent;
		}
		speedOBJ.transform.position = new Vector3(0f, 0f, speedOBJ.transform.position.z);
		speedOBJ.transform.localScale = Vector3.zero;
		speedOBJ.fontSize = Mathf.FloorToInt(speedfontSize * proportionalSize);
		// Right anchoring makes the digits grow leftward from the offset point, so the last digit
		// stays put as the number gets longer.
		speedOBJ.anchor = TextAnchor.MiddleRight;
		if (Application.isPlaying)
		{
			speedOBJ.material.color = speedColor;
		}
		speedOBJ.pixelOffset = new Vector2(digitalSpeedScreenWidth * speedOffSetX, digitalSpeedScreenHeight * speedOffSetY * ((!stickTogether[1]) ? 1f : (proportionalSize * 1000f / digitalSpeedScreenHeight)));
	}

	/// <summary>
	/// Needles are redrawn in every GUI event on top of the dial textures the create methods place.
	/// </summary>
	private void OnGUI()
	{
		if (Time.timeScale == 0f)
		{
			return;
		}
		if (CurrentCar || target != null)
		{
			// The turbo needle shows turboAirPresure against PSI as full scale, and only for
			// boosted cars.
			if (CurrentCarDrivetrain != null && CurrentCarDrivetrain.PSI != 0f && CurrentCarDrivetrain.PSI > 0f && turboGui)
			{
				// Same stick-together scaling as the create methods, applied to the position
				// fraction before gaugeDisplay flips it into GUI coordinates.
				Vector2 turboDialPos = new Vector2(dialTurboPos.x, dialTurboPos.y * ((!stickTogether[5]) ? 1f : (proportionalSize * 1000f / turboGaugeDialscreenHeight)));
				gaugeDisplay(needleTurboTex, turboDialPos, turboGaugeDialscreenWidth, turboGaugeDialscreenHeight, dialTurboWidth, dialTurboHeight, CurrentCarDrivetrain.turboAirPresure, CurrentCarDrivetrain.PSI, topTurboAngle, stopTurboAngle, needleTurboWidth, needleTurboHeight, needleCenterTurbo);
			}
			if (analogSpeed)
			{
				Vector2 speedoDialPos = new Vector2(dialSpeedoPos.x, dialSpeedoPos.y * ((!stickTogether[2]) ? 1f : (proportionalSize * 1000f / speedGaugeDialscreenHeight)));
				gaugeDisplay(needleSpeedoTex, speedoDialPos, speedGaugeDialscreenWidth, speedGaugeDialscreenHeight, dialSpeedoWidth, dialSpeedoHeight, speed, topSpeed, topSpeedoAngle, stopSpeedoAngle, needleSpeedoWidth, needleSpeedoHeight, needleCenterSpeedo);
			}
			if (analogTachoGauge)
			{
				Vector2 tachoDialPos = new Vector2(dialAcceloPos.x, dialAcceloPos.y * ((!stickTogether[4]) ? 1f : (proportionalSize * 1000f / rpmGaugeDialscreenHeight)));
				gaugeDisplay(needleAcceloTex, tachoDialPos, rpmGaugeDialscreenWidth, rpmGaugeDialscreenHeight, dialAcceloWidth, dialAcceloHeight, rpms, topRpm, topAcceloAngle, stopAcceloAngle, needleAcceloWidth, needleAcceloHeight, needleCenterAccelo);
			}
			// A zero topFuel is skipped because gaugeDisplay divides the current value by it.
			if (analogFuelGauge && topFuel != 0f)
			{
				Vector2 fuelGaugeDialPos = new Vector2(dialFuelGaugePos.x, dialFuelGaugePos.y * ((!stickTogether[7]) ? 1f : (proportionalSize * 1000f / fuelGaugeDialscreenHeight)));
				gaugeDisplay(needleFuelGaugeTex, fuelGaugeDialPos, fuelGaugeDialscreenWidth, fuelGaugeDialscreenHeight, dialFuelGaugeWidth, dialFuelGaugeHeight, fuel, topFuel, topFuelGaugeAngle, stopFuelGaugeAngle, needleFuelGaugeWidth, needleFuelGaugeHeight, needleCenterFuelGauge);
			}
		}
	}

	/// <summary>
	/// Rotates one needle texture about the dial's centre by an angle taken from stopangle to
	/// topAngle according to mainCurrent / mainTotal. Mathf.Lerp clamps that fraction, so values
	/// past full scale pin the needle at topAngle. With stop -120, top 120 and 150 of 300 km/h, the
	/// fraction is 0.5 and the angle is 0.
	/// </summary>
	private void gaugeDisplay(Texture2D needleTex, Vector2 dialpos, float dialscreenwidth, float dialscreenheight, float dialWidth, float dialheight, float mainCurrent, float mainTotal, float topAngle, float stopangle, float needleWidth, float needleHeight, Vector2 needleCenter)
	{
		// GUI space has its origin at the top left, unlike the bottom-left pixelInset used for the
		// dial texture, hence the 1 - y. The result works out to Screen.height minus the dial's
		// bottom offset minus half its scaled height, which is the dial's centre.
		Vector2 pivot = new Vector2(dialpos.x * dialscreenwidth + dialWidth * proportionalSize / 2f, (1f - dialpos.y) * dialscreenheight + dialheight * proportionalSize / 2f);
		Matrix4x4 savedMatrix = GUI.matrix;
		float fraction = mainCurrent / mainTotal;
		float angle = Mathf.Lerp(stopangle, topAngle, fraction);
		// RotateAroundPivot changes GUI.matrix, so the matrix is saved before and restored after
		// the draw to keep later GUI calls unrotated.
		GUIUtility.RotateAroundPivot(angle, pivot);
		// needleCenter divides the needle size to place the pivot inside it. A 20x100 needle with
		// needleCenter (2, 1.25) at scale 1 starts 10 px left of and 80 px above the pivot, so the
		// pivot sits at its horizontal middle, 80 px down.
		GUI.DrawTexture(new Rect(pivot.x - needleWidth * proportionalSize / needleCenter.x, pivot.y - needleHeight * proportionalSize / needleCenter.y, needleWidth * proportionalSize, needleHeight * proportionalSize), needleTex);
		GUI.matrix = savedMatrix;
	}

	/// <summary>
	/// Builds the background and the rpm bar at the same origin. The background is wider by
	/// tachobarBKOverSize, so the extra extends to the right. The bar starts at full width until
	/// getAccel sizes it.
	/// </summary>
	public void createAccelGui()
	{
		if (tachoBarBK == null)
		{
			tachoBarBK = new GameObject("TachoBarBKGUI").AddComponent<GUITexture>();
			tachoBarBK.transform.parent = base.transform.parent;
		}
		tachoBarBK.transform.position = new Vector3(0f, 0f, tachoBarBK.transform.position.z);
		tachoBarBK.transform.localScale = Vector3.zero;
		// Position uses rpmBarDialscreenWidth/Height, which leave room for the unscaled bar width,
		// so the oversized background can run past the right edge at a position of 1.
		tachoBarBK.pixelInset = new Rect(dialPos.x * rpmBarDialscreenWidth, dialPos.y * ((!stickTogether[3]) ? 1f : (proportionalSize * 1000f / rpmBarDialscreenHeight)) * rpmBarDialscreenHeight, dialRpmWidth * proportionalSize + dialRpmWidth * proportionalSize * tachobarBKOverSize, dialRpmHeight * proportionalSize);
		if (tachoBar == null)
		{
			tachoBar = new GameObject("TachoBarGUI").AddComponent<GUITexture>();
			tachoBar.transform.parent = base.transform.parent;
		}
		tachoBar.transform.position = new Vector3(0f, 0f, tachoBar.transform.position.z);
		tachoBar.transform.localScale = Vector3.zero;
		tachoBar.pixelInset = new Rect(dialPos.x * rpmBarDialscreenWidth, dialPos.y * ((!stickTogether[3]) ? 1f : (proportionalSize * 1000f / rpmBarDialscreenHeight)) * rpmBarDialscreenHeight, dialRpmWidth * proportionalSize, dialRpmHeight * proportionalSize);
	}

	/// <summary>
	/// Places the tacho dial texture; its needle is drawn in OnGUI from the same position and
	/// stick-together flag 4.
	/// </summary>
	public void createAccelGaugeGui()
	{
		if (tachoGauge == null)
		{
			tachoGauge = new GameObject("TachoGaugeGUI").AddComponent<GUITexture>();
			tachoGauge.transform.parent = base.transform.parent;
		}
		tachoGauge.transform.position = new Vector3(0f, 0f, tachoGauge.transform.position.z);
		tachoGauge.transform.localScale = Vector3.zero;
		tachoGauge.pixelInset = new Rect(dialAcceloPos.x * rpmGaugeDialscreenWidth, dialAcceloPos.y * ((!stickTogether[4]) ? 1f : (proportionalSize * 1000f / rpmGaugeDialscreenHeight)) * rpmGaugeDialscreenHeight, dialAcceloWidth * proportionalSize, dialAcceloHeight * proportionalSize);
	}

	/// <summary>
	/// Places the turbo dial; Update and activateGUI decide whether it is shown.
	/// </summary>
	public void createTurboGaugeGui()
	{
		if (turboGauge == null)
		{
			turboGauge = new GameObject("turboGaugeGUI").AddComponent<GUITexture>();
			turboGauge.transform.parent = base.transform.parent;
		}
		turboGauge.transform.position = new Vector3(0f, 0f, turboGauge.transform.position.z);
		turboGauge.transform.localScale = Vector3.zero;
		turboGauge.pixelInset = new Rect(dialTurboPos.x * turboGaugeDialscreenWidth, dialTurboPos.y * ((!stickTogether[5]) ? 1f : (proportionalSize * 1000f / turboGaugeDialscreenHeight)) * turboGaugeDialscreenHeight, dialTurboWidth * proportionalSize, dialTurboHeight * proportionalSize);
	}

	public void createSpeedGaugeGui()
	{
		if (speedGauge == null)
		{
			speedGauge = new GameObject("SpeedGaugeGUI").AddComponent<GUITexture>();
			speedGauge.transform.parent = base.transform.parent;
		}
		speedGauge.transform.position = new Vector3(0f, 0f, speedGauge.transform.position.z);
		speedGauge.transform.localScale = Vector3.zero;
		speedGauge.pixelInset = new Rect(dialSpeedoPos.x * speedGaugeDialscreenWidth, dialSpeedoPos.y * ((!stickTogether[2]) ? 1f : (proportionalSize * 1000f / speedGaugeDialscreenHeight)) * speedGaugeDialscreenHeight, dialSpeedoWidth * proportionalSize, dialSpeedoHeight * proportionalSize);
	}

	public void createFuelGaugeGui()
	{
		if (fuelGauge == null)
		{
			fuelGauge = new GameObject("FuelGaugeGUI").AddComponent<GUITexture>();
			fuelGauge.transform.parent = base.transform.parent;
		}
		fuelGauge.transform.position = new Vector3(0f, 0f, fuelGauge.transform.position.z);
		fuelGauge.transform.localScale = Vector3.zero;
		fuelGauge.pixelInset = new Rect(dialFuelGaugePos.x * fuelGaugeDialscreenWidth, dialFuelGaugePos.y * ((!stickTogether[7]) ? 1f : (proportionalSize * 1000f / fuelGaugeDialscreenHeight)) * fuelGaugeDialscreenHeight, dialFuelGaugeWidth * proportionalSize, dialFuelGaugeHeight * proportionalSize);
	}

	/// <summary>
	/// Resizes only the width, in proportion to rpm over the drivetrain's maxRPM rather than
	/// topRpm. A 300 px bar at 3500 of 7000 rpm is 150 px wide at scale 1.
	/// </summary>
	private void getAccel()
	{
		tachoBar.pixelInset = new Rect(dialPos.x * rpmBarDialscreenWidth, dialPos.y * ((!stickTogether[3]) ? 1f : (proportionalSize * 1000f / rpmBarDialscreenHeight)) * rpmBarDialscreenHeight, dialRpmWidth * (rpms / CurrentCarDrivetrain.maxRPM) * proportionalSize, dialRpmHeight * proportionalSize);
	}

	/// <summary>
	/// The background is 5 units larger in both sizes (scaled) and shifted 2.5 px left (unscaled)
	/// to frame the bar. The bar starts at twice its configured height until getFuel sizes it.
	/// </summary>
	public void createFuelGui()
	{
		if (fuelBarBK == null)
		{
			fuelBarBK = new GameObject("FuelBarBKGUI").AddComponent<GUITexture>();
			fuelBarBK.transform.parent = base.transform.parent;
		}
		fuelBarBK.transform.position = new Vector3(0f, 0f, fuelBarBK.transform.position.z);
		fuelBarBK.transform.localScale = Vector3.zero;
		fuelBarBK.pixelInset = new Rect(dialFuelPos.x * fuelBarDialscreenWidth - 2.5f, dialFuelPos.y * ((!stickTogether[6]) ? 1f : (proportionalSize * 1000f / fuelBarDialscreenHeight)) * fuelBarDialscreenHeight, (dialFuelWidth + 5f) * proportionalSize, (dialFuelHeight + 5f) * proportionalSize);
		if (fuelBar == null)
		{
			fuelBar = new GameObject("FuelBarGUI").AddComponent<GUITexture>();
			fuelBar.transform.parent = base.transform.parent;
		}
		fuelBar.transform.position = new Vector3(0f, 0f, fuelBar.transform.position.z);
		fuelBar.transform.localScale = Vector3.zero;
		fuelBar.pixelInset = new Rect(dialFuelPos.x * fuelBarDialscreenWidth, dialFuelPos.y * ((!stickTogether[6]) ? 1f : (proportionalSize * 1000f / fuelBarDialscreenHeight)) * fuelBarDialscreenHeight, dialFuelWidth * proportionalSize, dialFuelHeight * 2f * proportionalSize);
	}

	/// <summary>
	/// Only the height changes, and since pixelInset grows upward from its bottom edge, the bar
	/// drains downward. 40 of 60 fuel on a 150 px bar gives 100 px at scale 1.
	/// </summary>
	private void getFuel()
	{
		fuelBar.pixelInset = new Rect(dialFuelPos.x * fuelBarDialscreenWidth, dialFuelPos.y * ((!stickTogether[6]) ? 1f : (proportionalSize * 1000f / fuelBarDialscreenHeight)) * fuelBarDialscreenHeight, dialFuelWidth * proportionalSize, dialFuelHeight * (fuel / topFuel) * proportionalSize);
	}

	/// <summary>
	/// With a tire texture assigned, creates or reuses four squares, starts each colour at pure
	/// blue while keeping its alpha, and lays them out as a 2x2 block. Without a texture it only
	/// clears the textures of the first four entries.
	/// </summary>
	public void CreateTiresGui()
	{
		if (tireTexture)
		{
			tireColor = new Color[4];
			for (int i = 0; i < 4; i++)
			{
				if (Tire[i] == null)
				{
					Tire[i] = new GameObject("TireGUI_" + i).AddComponent<GUITexture>();
					Tire[i].transform.parent = base.transform.parent;
				}
				// Tires take their depth from tireDepth instead of keeping the existing z as the
				// other elements do.
				Tire[i].transform.position = new Vector3(0f, 0f, tireDepth);
				Tire[i].transform.localScale = Vector3.zero;
				Tire[i].texture = tireTexture;
				tireColor[i] = Tire[i].color;
				tireColor[i].b = 1f;
				tireColor[i].r = 0f;
				tireColor[i].g = 0f;
			}
			if (Tire != null && Tire.Length > 0 && Tire[0].texture != null)
			{
				// Screen space left after one scaled tire square, used the same way as the dial
				// screen sizes.
				tireScreenWidth = Screen.width - Tire[0].texture.width * (tireSize * proportionalSize);
				tireScreenHeight = Screen.height - Tire[0].texture.height * (tireSize * proportionalSize);
			}
			if (Tire.Length >= 4)
			{
				// Slot 0 is at the base position, slot 1 one square to its right, and slots 2 and
				// 3 one square lower, since pixelInset y counts up from the bottom.
				Tire[0].pixelInset = new Rect(tirePos.x * tireScreenWidth, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
				Tire[1].pixelInset = new Rect(tirePos.x * tireScreenWidth + tireTexture.width * tireSize * proportionalSize, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
				Tire[2].pixelInset = new Rect(tirePos.x * tireScreenWidth, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight - tireTexture.height * tireSize * proportionalSize, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
				Tire[3].pixelInset = new Rect(tirePos.x * tireScreenWidth + tireTexture.width * tireSize * proportionalSize, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight - tireTexture.height * tireSize * proportionalSize, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
			}
		}
		else if (Tire.Length >= 4)
		{
			for (int j = 0; j < 4; j++)
			{
				Tire[j].texture = null;
			}
		}
	}

	/// <summary>
	/// Each wheel is matched to a square by its position string, and wheels with other strings are
	/// ignored. Below a tyreTemp of 1 the colour fades from blue to green: 0.25 gives b 0.75 and g
	/// 0.25. From 1 upward it fades from green to red by b[2] over originalB2: a ratio of 0.8 gives
	/// g 0.8 and r 0.2.
	/// </summary>
	private void getTire(IRDSWheel[] wheels)
	{
		for (int i = 0; i < wheels.Length; i++)
		{
			if (wheels[i].wheelPosition == "FL")
			{
				if (wheels[i].tyreTemp < 1f)
				{
					tireColor[0].b = 1f - wheels[i].tyreTemp;
					tireColor[0].g = wheels[i].tyreTemp;
					tireColor[0].r = 0f;
				}
				else
				{
					tireColor[0].r = 1f - wheels[i].b[2] / wheels[i].originalB2;
					tireColor[0].g = wheels[i].b[2] / wheels[i].originalB2;
					tireColor[0].b = 0f;
				}
				Tire[0].color = tireColor[0];
			}
			if (wheels[i].wheelPosition == "FR")
			{
				if (wheels[i].tyreTemp < 1f)
				{
					tireColor[1].b = 1f - wheels[i].tyreTemp;
					tireColor[1].g = wheels[i].tyreTemp;
					tireColor[1].r = 0f;
				}
				else
				{
					tireColor[1].r = 1f - wheels[i].b[2] / wheels[i].originalB2;
					tireColor[1].g = wheels[i].b[2] / wheels[i].originalB2;
					tireColor[1].b = 0f;
				}
				Tire[1].color = tireColor[1];
			}
			if (wheels[i].wheelPosition == "RL")
			{
				if (wheels[i].tyreTemp < 1f)
				{
					tireColor[2].b = 1f - wheels[i].tyreTemp;
					tireColor[2].g = wheels[i].tyreTemp;
					tireColor[2].r = 0f;
				}
				else
				{
					tireColor[2].r = 1f - wheels[i].b[2] / wheels[i].originalB2;
					tireColor[2].g = wheels[i].b[2] / wheels[i].originalB2;
					tireColor[2].b = 0f;
				}
				Tire[2].color = tireColor[2];
			}
			if (wheels[i].wheelPosition == "RR")
			{
				if (wheels[i].tyreTemp < 1f)
				{
					tireColor[3].b = 1f - wheels[i].tyreTemp;
					tireColor[3].g = wheels[i].tyreTemp;
					tireColor[3].r = 0f;
				}
				else
				{
					tireColor[3].r = 1f - wheels[i].b[2] / wheels[i].originalB2;
					tireColor[3].g = wheels[i].b[2] / wheels[i].originalB2;
					tireColor[3].b = 0f;
				}
				Tire[3].color = tireColor[3];
			}
		}
		// The layout is reapplied every frame with the current proportionalSize, using the same
		// 2x2 arrangement as CreateTiresGui.
		if (Tire.Length >= 4)
		{
			Tire[0].pixelInset = new Rect(tirePos.x * tireScreenWidth, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
			Tire[1].pixelInset = new Rect(tirePos.x * tireScreenWidth + tireTexture.width * tireSize * proportionalSize, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
			Tire[2].pixelInset = new Rect(tirePos.x * tireScreenWidth, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight - tireTexture.height * tireSize * proportionalSize, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
			Tire[3].pixelInset = new Rect(tirePos.x * tireScreenWidth + tireTexture.width * tireSize * proportionalSize, tirePos.y * ((!stickTogether[8]) ? 1f : (proportionalSize * 1000f / tireScreenHeight)) * tireScreenHeight - tireTexture.height * tireSize * proportionalSize, tireTexture.width * tireSize * proportionalSize, tireTexture.height * tireSize * proportionalSize);
		}
	}

	/// <summary>
	/// Repeats resetHUD's size calculations for a given scene view size without creating or
	/// re-laying any element, so editor code can preview positions at that size.
	/// </summary>
	public void EditorUpdate(Vector2 sceneScreen)
	{
		proportionalSize = sceneScreen.x / 1500f;
		rpmBarDialscreenWidth = sceneScreen.x - dialRpmWidth * proportionalSize;
		rpmBarDialscreenHeight = sceneScreen.y - dialRpmHeight * proportionalSize;
		rpmGaugeDialscreenWidth = sceneScreen.x - dialAcceloWidth * proportionalSize;
		rpmGaugeDialscreenHeight = sceneScreen.y - dialAcceloHeight * proportionalSize;
		turboGaugeDialscreenWidth = sceneScreen.x - dialTurboWidth * proportionalSize;
		turboGaugeDialscreenHeight = sceneScreen.y - dialTurboHeight * proportionalSize;
		speedGaugeDialscreenWidth = sceneScreen.x - dialSpeedoWidth * proportionalSize;
		speedGaugeDialscreenHeight = sceneScreen.y - dialSpeedoHeight * proportionalSize;
		fuelBarDialscreenWidth = sceneScreen.x - dialFuelWidth * proportionalSize;
		fuelBarDialscreenHeight = sceneScreen.y - dialFuelHeight * proportionalSize;
		fuelGaugeDialscreenWidth = sceneScreen.x - dialFuelGaugeWidth * proportionalSize;
		fuelGaugeDialscreenHeight = sceneScreen.y - dialFuelGaugeHeight * proportionalSize;
		// Reads Tire[0], so the Tire array needs at least one entry; the tire sizes are left
		// unchanged when that square has no texture.
		if (Tire[0].texture)
		{
			tireScreenWidth = sceneScreen.x - Tire[0].texture.width * tireSize * proportionalSize;
			tireScreenHeight = sceneScreen.y - Tire[0].texture.height * tireSize * proportionalSize;
		}
		gearScreenWidth = sceneScreen.x;
		gearScreenHeight = sceneScreen.y;
		digitalSpeedScreenWidth = sceneScreen.x;
		digitalSpeedScreenHeight = sceneScreen.y;
	}

	/// <summary>
	/// Shows each element according to its flag; paired elements such as a bar and its background
	/// switch together. The turbo dial follows turboGui alone here, and Update then hides it for
	/// cars without boost. Needles are not affected because OnGUI checks the flags itself.
	/// </summary>
	public void activateGUI()
	{
		if (gearGui)
		{
			Gear.enabled = true;
		}
		else
		{
			Gear.enabled = false;
		}
		if (digitalSpeed)
		{
			speedOBJ.enabled = true;
		}
		else
		{
			speedOBJ.enabled = false;
		}
		if (analogTachoBar)
		{
			tachoBar.enabled = true;
			tachoBarBK.enabled = true;
		}
		else
		{
			tachoBar.enabled = false;
			tachoBarBK.enabled = false;
		}
		if (analogTachoGauge)
		{
			tachoGauge.enabled = true;
		}
		else
		{
			tachoGauge.enabled = false;
		}
		if (tireGui)
		{
			foreach (GUITexture tire in Tire)
			{
				tire.enabled = true;
			}
		}
		else
		{
			foreach (GUITexture tire in Tire)
			{
				tire.enabled = false;
			}
		}
		if (analogBarFuel)
		{
			fuelBar.enabled = true;
			fuelBarBK.enabled = true;
		}
		else
		{
			fuelBar.enabled = false;
			fuelBarBK.enabled = false;
		}
		if (analogFuelGauge)
		{
			fuelGauge.enabled = true;
		}
		else
		{
			fuelGauge.enabled = false;
		}
		if (analogSpeed)
		{
			speedGauge.enabled = true;
		}
		else
		{
			speedGauge.enabled = false;
		}
		if (turboGui)
		{
			turboGauge.enabled = true;
		}
		else
		{
			turboGauge.enabled = false;
		}
	}

	/// <summary>
	/// Hides every GUIText and GUITexture element. resetHUD ends with this call, so the HUD stays
	/// hidden until activateGUI runs.
	/// </summary>
	public void deactivateGUI()
	{
		Gear.enabled = false;
		speedOBJ.enabled = false;
		tachoBar.enabled = false;
		tachoBarBK.enabled = false;
		tachoGauge.enabled = false;
		foreach (GUITexture tire in Tire)
		{
			tire.enabled = false;
		}
		fuelBar.enabled = false;
		fuelBarBK.enabled = false;
		fuelGauge.enabled = false;
		speedGauge.enabled = false;
		turboGauge.enabled = false;
	}

	/// <summary>
	/// Copies the inspector values, the fonts, textures and z depths of the created elements, and
	/// the screen sizes computed by resetHUD into originalHUDSettings. This is the global layout
	/// restored by SetCarHUDSettings. proportionalSize and the screen sizes reflect the screen at
	/// Start.
	/// </summary>
	private void SaveOriginalSettings()
	{
		originalHUDSettings.gearOffSetX = gearOffSetX;
		originalHUDSettings.gearOffSetY = gearOffSetY;
		originalHUDSettings.GearfontSize = GearfontSize;
		originalHUDSettings.gearColor = gearColor;
		originalHUDSettings.gearFont = Gear.font;
		originalHUDSettings.gearFontStyle = Gear.fontStyle;
		originalHUDSettings.gearScreenWidth = gearScreenWidth;
		originalHUDSettings.gearScreenHeight = gearScreenHeight;
		originalHUDSettings.gearGui = gearGui;
		originalHUDSettings.gearDepth = Gear.transform.position.z;
		originalHUDSettings.speedOffSetX = speedOffSetX;
		originalHUDSettings.speedOffSetY = speedOffSetY;
		originalHUDSettings.speedfontSize = speedfontSize;
		originalHUDSettings.speedColor = speedColor;
		originalHUDSettings.speedFont = speedOBJ.font;
		originalHUDSettings.speedFontStyle = speedOBJ.fontStyle;
		originalHUDSettings.analogSpeed = analogSpeed;
		originalHUDSettings.digitalSpeed = digitalSpeed;
		originalHUDSettings.digitalSpeedScreenWidth = digitalSpeedScreenWidth;
		originalHUDSettings.digitalSpeedScreenHeight = digitalSpeedScreenHeight;
		originalHUDSettings.speedDepth = speedOBJ.transform.position.z;
		originalHUDSettings.turboGaugeDialscreenWidth = turboGaugeDialscreenWidth;
		originalHUDSettings.turboGaugeDialscreenHeight = turboGaugeDialscreenHeight;
		originalHUDSettings.needleTurboTex = needleTurboTex;
		originalHUDSettings.dialTurboPos = dialTurboPos;
		originalHUDSettings.stopTurboAngle = stopTurboAngle;
		originalHUDSettings.topTurboAngle = topTurboAngle;
		originalHUDSettings.dialTurboWidth = dialTurboWidth;
		originalHUDSettings.dialTurboHeight = dialTurboHeight;
		originalHUDSettings.needleTurboWidth = needleTurboWidth;
		originalHUDSettings.needleTurboHeight = needleTurboHeight;
		originalHUDSettings.needleCenterTurbo = needleCenterTurbo;
		originalHUDSettings.dialTurboTexture = turboGauge.texture;
		originalHUDSettings.turboGui = turboGui;
		originalHUDSettings.turboDepth = turboGauge.transform.position.z;
		originalHUDSettings.speedGaugeDialscreenWidth = speedGaugeDialscreenWidth;
		originalHUDSettings.speedGaugeDialscreenHeight = speedGaugeDialscreenHeight;
		originalHUDSettings.needleSpeedoTex = needleSpeedoTex;
		originalHUDSettings.dialSpeedoPos = dialSpeedoPos;
		originalHUDSettings.stopSpeedoAngle = stopSpeedoAngle;
		originalHUDSettings.topSpeedoAngle = topSpeedoAngle;
		originalHUDSettings.dialSpeedoWidth = dialSpeedoWidth;
		originalHUDSettings.dialSpeedoHeight = dialSpeedoHeight;
		originalHUDSettings.needleSpeedoWidth = needleSpeedoWidth;
		originalHUDSettings.needleSpeedoHeight = needleSpeedoHeight;
		originalHUDSettings.needleCenterSpeedo = needleCenterSpeedo;
		originalHUDSettings.topSpeed = topSpeed;
		originalHUDSettings.dialSpeedoTexture = speedGauge.texture;
		originalHUDSettings.speedGaugeDepth = speedGauge.transform.position.z;
		originalHUDSettings.rpmGaugeDialscreenWidth = rpmGaugeDialscreenWidth;
		originalHUDSettings.rpmGaugeDialscreenHeight = rpmGaugeDialscreenHeight;
		originalHUDSettings.needleAcceloTex = needleAcceloTex;
		originalHUDSettings.dialAcceloPos = dialAcceloPos;
		originalHUDSettings.stopAcceloAngle = stopAcceloAngle;
		originalHUDSettings.topAcceloAngle = topAcceloAngle;
		originalHUDSettings.dialAcceloWidth = dialAcceloWidth;
		originalHUDSettings.dialAcceloHeight = dialAcceloHeight;
		originalHUDSettings.needleAcceloWidth = needleAcceloWidth;
		originalHUDSettings.needleAcceloHeight = needleAcceloHeight;
		originalHUDSettings.needleCenterAccelo = needleCenterAccelo;
		originalHUDSettings.analogTachoGauge = analogTachoGauge;
		originalHUDSettings.dialAcceloTexture = tachoGauge.texture;
		originalHUDSettings.tachoanalogDepth = tachoGauge.transform.position.z;
		originalHUDSettings.rpmBarDialscreenWidth = rpmBarDialscreenWidth;
		originalHUDSettings.rpmBarDialscreenHeight = rpmBarDialscreenHeight;
		originalHUDSettings.dialPos = dialPos;
		originalHUDSettings.dialRpmWidth = dialRpmWidth;
		originalHUDSettings.dialRpmHeight = dialRpmHeight;
		originalHUDSettings.tachoBarTexture = tachoBar.texture;
		originalHUDSettings.topRpm = topRpm;
		originalHUDSettings.tachoBGTexture = tachoBarBK.texture;
		originalHUDSettings.analogTachoBar = analogTachoBar;
		originalHUDSettings.tachoBarDepth1 = tachoBar.transform.position.z;
		originalHUDSettings.tachoBarDepth2 = tachoBarBK.transform.position.z;
		originalHUDSettings.tachobarBKOverSize = tachobarBKOverSize;
		originalHUDSettings.fuelBarDialscreenWidth = fuelBarDialscreenWidth;
		originalHUDSettings.fuelBarDialscreenHeight = fuelBarDialscreenHeight;
		originalHUDSettings.dialFuelPos = dialFuelPos;
		originalHUDSettings.dialFuelWidth = dialFuelWidth;
		originalHUDSettings.dialFuelHeight = dialFuelHeight;
		originalHUDSettings.fuelBarTexture = fuelBar.texture;
		originalHUDSettings.fuelBGTexture = fuelBarBK.texture;
		originalHUDSettings.analogBarFuel = analogBarFuel;
		originalHUDSettings.fuelBarDepth1 = fuelBar.transform.position.z;
		originalHUDSettings.fuelBarDepth2 = fuelBarBK.transform.position.z;
		originalHUDSettings.fuelGaugeDialscreenWidth = fuelGaugeDialscreenWidth;
		originalHUDSettings.fuelGaugeDialscreenHeight = fuelGaugeDialscreenHeight;
		originalHUDSettings.needleFuelGaugeTex = needleFuelGaugeTex;
		originalHUDSettings.dialFuelGaugePos = dialFuelGaugePos;
		originalHUDSettings.stopFuelGaugeAngle = stopFuelGaugeAngle;
		originalHUDSettings.topFuelGaugeAngle = topFuelGaugeAngle;
		originalHUDSettings.dialFuelGaugeWidth = dialFuelGaugeWidth;
		originalHUDSettings.dialFuelGaugeHeight = dialFuelGaugeHeight;
		originalHUDSettings.needleFuelGaugeWidth = needleFuelGaugeWidth;
		originalHUDSettings.needleFuelGaugeHeight = needleFuelGaugeHeight;
		originalHUDSettings.needleCenterFuelGauge = needleCenterFuelGauge;
		originalHUDSettings.analogFuelGauge = analogFuelGauge;
		originalHUDSettings.dialFuelTexture = fuelGauge.texture;
		originalHUDSettings.fuelAnalogDepth = fuelGauge.transform.position.z;
		originalHUDSettings.tireTexture = tireTexture;
		originalHUDSettings.tirePos = tirePos;
		originalHUDSettings.tireSize = tireSize;
		originalHUDSettings.proportionalSize = proportionalSize;
		originalHUDSettings.tireScreenWidth = tireScreenWidth;
		originalHUDSettings.tireScreenHeight = tireScreenHeight;
		originalHUDSettings.tireDepth = tireDepth;
		originalHUDSettings.tireGui = tireGui;
	}

	/// <summary>
	/// Overwrites the layout fields with a car's settings and applies fonts, textures and depths
	/// directly to the elements. Positions and sizes on screen change only when resetHUD runs
	/// afterwards, which is why Update calls it straight after this method.
	/// </summary>
	private void SetCarHUDSettings(IRDSCarHUDSettings carHud)
	{
		gearOffSetX = carHud.gearOffSetX;
		gearOffSetY = carHud.gearOffSetY;
		GearfontSize = carHud.GearfontSize;
		gearColor = carHud.gearColor;
		Gear.font = carHud.gearFont;
		// A font's glyphs are drawn with that font's material, so the material is swapped together
		// with the font; with no font, the current material is kept.
		if (carHud.gearFont)
		{
			Gear.material = carHud.gearFont.material;
		}
		Gear.fontStyle = carHud.gearFontStyle;
		gearScreenWidth = carHud.gearScreenWidth;
		gearScreenHeight = carHud.gearScreenHeight;
		gearGui = carHud.gearGui;
		Gear.transform.position = new Vector3(0f, 0f, carHud.gearDepth);
		speedOffSetX = carHud.speedOffSetX;
		speedOffSetY = carHud.speedOffSetY;
		speedfontSize = carHud.speedfontSize;
		speedColor = carHud.speedColor;
		speedOBJ.font = carHud.speedFont;
		if (carHud.speedFont)
		{
			speedOBJ.material = carHud.speedFont.material;
		}
		speedOBJ.fontStyle = carHud.speedFontStyle;
		analogSpeed = carHud.analogSpeed;
		digitalSpeed = carHud.digitalSpeed;
		digitalSpeedScreenWidth = carHud.digitalSpeedScreenWidth;
		digitalSpeedScreenHeight = carHud.digitalSpeedScreenHeight;
		speedOBJ.transform.position = new Vector3(0f, 0f, carHud.speedDepth);
		turboGaugeDialscreenWidth = carHud.turboGaugeDialscreenWidth;
		turboGaugeDialscreenHeight = carHud.turboGaugeDialscreenHeight;
		needleTurboTex = carHud.needleTurboTex;
		dialTurboPos = carHud.dialTurboPos;
		stopTurboAngle = carHud.stopTurboAngle;
		topTurboAngle = carHud.topTurboAngle;
		dialTurboWidth = carHud.dialTurboWidth;
		dialTurboHeight = carHud.dialTurboHeight;
		needleTurboWidth = carHud.needleTurboWidth;
		needleTurboHeight = carHud.needleTurboHeight;
		needleCenterTurbo = carHud.needleCenterTurbo;
		turboGauge.texture = carHud.dialTurboTexture;
		turboGui = carHud.turboGui;
		turboGauge.transform.position = new Vector3(0f, 0f, carHud.turboDepth);
		speedGaugeDialscreenWidth = carHud.speedGaugeDialscreenWidth;
		speedGaugeDialscreenHeight = carHud.speedGaugeDialscreenHeight;
		needleSpeedoTex = carHud.needleSpeedoTex;
		dialSpeedoPos = carHud.dialSpeedoPos;
		stopSpeedoAngle = carHud.stopSpeedoAngle;
		topSpeedoAngle = carHud.topSpeedoAngle;
		dialSpeedoWidth = carHud.dialSpeedoWidth;
		dialSpeedoHeight = carHud.dialSpeedoHeight;
		needleSpeedoWidth = carHud.needleSpeedoWidth;
		needleSpeedoHeight = carHud.needleSpeedoHeight;
		needleCenterSpeedo = carHud.needleCenterSpeedo;
		// A zero stored here makes Update take the top speed from the car instead; topRpm below
		// works the same way.
		topSpeed = carHud.topSpeed;
		speedGauge.texture = carHud.dialSpeedoTexture;
		speedGauge.transform.position = new Vector3(0f, 0f, carHud.speedGaugeDepth);
		rpmGaugeDialscreenWidth = carHud.rpmGaugeDialscreenWidth;
		rpmGaugeDialscreenHeight = carHud.rpmGaugeDialscreenHeight;
		needleAcceloTex = carHud.needleAcceloTex;
		dialAcceloPos = carHud.dialAcceloPos;
		stopAcceloAngle = carHud.stopAcceloAngle;
		topAcceloAngle = carHud.topAcceloAngle;
		dialAcceloWidth = carHud.dialAcceloWidth;
		dialAcceloHeight = carHud.dialAcceloHeight;
		needleAcceloWidth = carHud.needleAcceloWidth;
		needleAcceloHeight = carHud.needleAcceloHeight;
		needleCenterAccelo = carHud.needleCenterAccelo;
		analogTachoGauge = carHud.analogTachoGauge;
		tachoGauge.texture = carHud.dialAcceloTexture;
		tachoGauge.transform.position = new Vector3(0f, 0f, carHud.tachoanalogDepth);
		rpmBarDialscreenWidth = carHud.rpmBarDialscreenWidth;
		rpmBarDialscreenHeight = carHud.rpmBarDialscreenHeight;
		dialPos = carHud.dialPos;
		dialRpmWidth = carHud.dialRpmWidth;
		dialRpmHeight = carHud.dialRpmHeight;
		tachoBar.texture = carHud.tachoBarTexture;
		topRpm = carHud.topRpm;
		tachoBarBK.texture = carHud.tachoBGTexture;
		analogTachoBar = carHud.analogTachoBar;
		tachoBar.transform.position = new Vector3(0f, 0f, carHud.tachoBarDepth1);
		tachoBarBK.transform.position = new Vector3(0f, 0f, carHud.tachoBarDepth2);
		tachobarBKOverSize = carHud.tachobarBKOverSize;
		fuelBarDialscreenWidth = carHud.fuelBarDialscreenWidth;
		fuelBarDialscreenHeight = carHud.fuelBarDialscreenHeight;
		dialFuelPos = carHud.dialFuelPos;
		dialFuelWidth = carHud.dialFuelWidth;
		dialFuelHeight = carHud.dialFuelHeight;
		fuelBar.texture = carHud.fuelBarTexture;
		fuelBarBK.texture = carHud.fuelBGTexture;
		analogBarFuel = carHud.analogBarFuel;
		fuelBar.transform.position = new Vector3(0f, 0f, carHud.fuelBarDepth1);
		fuelBarBK.transform.position = new Vector3(0f, 0f, carHud.fuelBarDepth2);
		fuelGaugeDialscreenWidth = carHud.fuelGaugeDialscreenWidth;
		fuelGaugeDialscreenHeight = carHud.fuelGaugeDialscreenHeight;
		needleFuelGaugeTex = carHud.needleFuelGaugeTex;
		dialFuelGaugePos = carHud.dialFuelGaugePos;
		stopFuelGaugeAngle = carHud.stopFuelGaugeAngle;
		topFuelGaugeAngle = carHud.topFuelGaugeAngle;
		dialFuelGaugeWidth = carHud.dialFuelGaugeWidth;
		dialFuelGaugeHeight = carHud.dialFuelGaugeHeight;
		needleFuelGaugeWidth = carHud.needleFuelGaugeWidth;
		needleFuelGaugeHeight = carHud.needleFuelGaugeHeight;
		needleCenterFuelGauge = carHud.needleCenterFuelGauge;
		analogFuelGauge = carHud.analogFuelGauge;
		fuelGauge.texture = carHud.dialFuelTexture;
		fuelGauge.transform.position = new Vector3(0f, 0f, carHud.fuelAnalogDepth);
		// The tire texture reaches the four squares only when resetHUD calls CreateTiresGui, which
		// also rebuilds their colours.
		tireTexture = carHud.tireTexture;
		tirePos = carHud.tirePos;
		tireSize = carHud.tireSize;
		proportionalSize = carHud.proportionalSize;
		tireScreenWidth = carHud.tireScreenWidth;
		tireScreenHeight = carHud.tireScreenHeight;
		tireDepth = carHud.tireDepth;
		tireGui = carHud.tireGui;
	}
}
