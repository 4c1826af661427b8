/*
 * Fits the HUD to the current screen once at startup by writing screen-derived positions into the
 * assigned HUD settings object, which must be set before Start runs. Each position is the screen
 * size minus the element's scaled size.
 */
using UnityEngine;

public class IRDSPerCarGUI : MonoBehaviour {
    public IRDSCarHUDSettings carHud;
    public bool useGlobalCarHUD = true;

    public void Start()
    {

        // Scale relative to a 1500-pixel-wide reference; the float literal avoids integer
        // division, which would give 0 below 1500 pixels. Example: width 1920 gives 1.28.
        carHud.proportionalSize = Screen.width/1500.0f;

        // Example: width 1920 with a dial width of 300 gives 1920 - 300 * 1.28 = 1536.
        carHud.rpmBarDialscreenWidth = Screen.width - (carHud.dialRpmWidth * carHud.proportionalSize);
        carHud.rpmBarDialscreenHeight = Screen.height - (carHud.dialRpmHeight * carHud.proportionalSize);

        carHud.rpmGaugeDialscreenWidth = Screen.width - (carHud.dialAcceloWidth * carHud.proportionalSize);
        carHud.rpmGaugeDialscreenHeight = Screen.height - (carHud.dialAcceloHeight * carHud.proportionalSize);

        carHud.turboGaugeDialscreenWidth = Screen.width - (carHud.dialTurboWidth * carHud.proportionalSize);
        carHud.turboGaugeDialscreenHeight = Screen.height - (carHud.dialTurboHeight * carHud.proportionalSize);

        carHud.speedGaugeDialscreenWidth = Screen.width - (carHud.dialSpeedoWidth * carHud.proportionalSize);
        carHud.speedGaugeDialscreenHeight = Screen.height - (carHud.dialSpeedoHeight * carHud.proportionalSize);

        carHud.fuelBarDialscreenWidth = Screen.width - (carHud.dialFuelWidth * carHud.proportionalSize);
        carHud.fuelBarDialscreenHeight = Screen.height - (carHud.dialFuelHeight * carHud.proportionalSize);

        carHud.fuelGaugeDialscreenWidth = Screen.width - (carHud.dialFuelGaugeWidth * carHud.proportionalSize);
        carHud.fuelGaugeDialscreenHeight = Screen.height - (carHud.dialFuelGaugeHeight * carHud.proportionalSize);

        // Skipped without a tire texture, leaving the tire fields unchanged; the extra tireSize
        // factor scales the texture's own pixel size.
        if (carHud.tireTexture) {
            carHud.tireScreenWidth = Screen.width - (carHud.tireTexture.width * carHud.tireSize * carHud.proportionalSize);
            carHud.tireScreenHeight = Screen.height - (carHud.tireTexture.height * carHud.tireSize * carHud.proportionalSize);
        }
        // Gear and digital speed take the full screen size with no element offset.
        carHud.gearScreenWidth = Screen.width;
        carHud.gearScreenHeight = Screen.height;
        carHud.digitalSpeedScreenWidth = Screen.width;
        carHud.digitalSpeedScreenHeight = Screen.height;
    }

}
