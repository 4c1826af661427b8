/*
 * Pushes this level's inspector race settings into the shared IRDSLevelLoadVariables singleton,
 * scaling laps and the AI skill range by DataManager's current pack. It also writes the start
 * countdown into the current level's GameHud statistics. mUpdate is polled and, once the player's
 * car has ended the race, takes the win or abandon path and plays the matching panel tween.
 * OpponentsImprov retunes every opponent's EVP.VehicleController by pack.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelClass : MonoBehaviour {
    public int startCounter;
    public IRDSManager.RaceModes raceModes;

    [Range(1,4)]
    public int numberOfLaps = 2;
    [Range(0,7)]
    public int numberOfOpponents = 7;
    [Range(1,3)]
    public int minAiDifficulty = 1;
    [Range(1,3)]
    public int maxAiDifficulty = 1;
    [Range(0, 7)]
    public int playerPosition = 7;
	public bool dac = true;

    public void initialize()
    {
        // With the defaults (2 laps, AI 1..1), pack 0 keeps 2 laps and AI 1..1, pack 1 gives 3
        // laps and AI 2..3, and pack 2 gives 3 laps and AI 3..3. Any other pack leaves laps and AI
        // levels unchanged.
        switch (DataManager.Instance.currentPack)
        {
            case 0:
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.laps = numberOfLaps;
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin = minAiDifficulty;
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax = maxAiDifficulty;
                break;
            case 1:
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.laps = numberOfLaps + 1;
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin = minAiDifficulty + 1;
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax = maxAiDifficulty + 2;
                break;
            case 2:
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.laps = numberOfLaps + 1;
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMin = minAiDifficulty+2;
                CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.levelOfAICarsMax = maxAiDifficulty+2;
                break;
        }
        CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.numberOfAiCars = numberOfOpponents;
        CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.gridPosNumber = playerPosition;
        game.statistics[DataManager.Instance.currentLevel].startCounterTime = startCounter;
		// The inspector's dac flag applies only in pack 0; every other pack forces the driving aid
		// off.
		if (DataManager.Instance.currentPack == 0) {
						CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.enableDAC = dac;
		} else {
						CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.enableDAC = false;
				}
        CustomUnitySingleton<IRDSLevelLoadVariables>.Instance.raceModes = raceModes;
    }

    public void mUpdate () {

		if (game.statistics [DataManager.Instance.currentLevel].GetCurrentCarEndRace () == true) {
				// A position below 4 means first to third place, which counts as a win; any other
				// place takes the abandon path and shows the fail panel.
				if (game.statistics [DataManager.Instance.currentLevel].GetCurrentCarPosition () < 4) {
						game.winGame ();
						game.completePanel.playTween (true, null, true, -1);
				} else {
						game.clickAbandonLevel ();
						game.failPanel.playTween (true, null, true, -1);
				}
		}
    }

    public void goNextSpot()
    {
        
    }

    public GameHud game
    {
        get { return CustomUnitySingleton<GameHud>.Instance;}
    }

    public void OpponentsImprov()
    {
        // Changes are added to the current values, so each call stacks: in pack 2, one call adds
        // 40 to max forward speed and 2 to ground grip.
        if (DataManager.Instance.currentPack >0)
        {
            for (int i = 0; i < game.opponents.Length; i++)
            {
                game.opponents [i].GetComponent<EVP.VehicleController>().maxSpeedForward += 20 * DataManager.Instance.currentPack;
                game.opponents [i].GetComponent<EVP.VehicleController>().defaultGroundGrip +=DataManager.Instance.currentPack;
            }
        }
        else
        {
            for (int i = 0; i < game.opponents.Length; i++)
            {
                // Pack 0 lowers speed by 20 per call but sets grip to a fixed 0.5.
                game.opponents [i].GetComponent<EVP.VehicleController>().maxSpeedForward -= 20;
                game.opponents [i].GetComponent<EVP.VehicleController>().defaultGroundGrip = 0.5f;
            }
        }
    }

}
