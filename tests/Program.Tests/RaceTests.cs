// A race run from the start with typed commands (J16 to J18, J20, J23): level 01 of the first pack
// from the level select and the garage, the camera's fly-over ended by a key, the HUD's buttons.
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests {

	public class RaceTests {
		/// <summary>
		/// Path prefix shared by the level-select buttons in FirstRace and in the level 03 test.
		/// </summary>
		const string Levels = "Canvas/Menu/LevelSelect/";
		/// <summary>
		/// Commands from launch into the first level's race: open the menu, pick pack 00 and level
		/// 00 (element indexes count from zero), start from the garage, then Return ends the
		/// camera's fly-over. The waits give each screen time to appear before the next click.
		/// </summary>
		static readonly string[] FirstRace = { "wait 4", "click Canvas/Menu/MenuPanel/Play", "wait 1",
			"click " + Levels + "Packs/Table/element00", "wait 1", "click " + Levels + "Levels/Table/element00", "wait 2",
			"click Canvas/Garage/Start", "wait 2", "key Return" };
		const string Throttle = "Canvas/Game/Controls/LeftButtons/Throttle";

		/// <summary>
		/// Appends the test's own commands after FirstRace and runs them all in a new GameProcess,
		/// so each call starts from a fresh launch and returns the whole printed output.
		/// </summary>
		static string Race (params string[] commands) {
			string[] all = new string[FirstRace.Length + commands.Length];
			FirstRace.CopyTo(all, 0);
			commands.CopyTo(all, FirstRace.Length);
			return new GameProcess().Run(all);
		}

		/// <summary>
		/// Collects every speed reading in output order, one per show command, so speeds[i] belongs
		/// to the i-th show; a run with no show gives an empty array, and indexing it then throws.
		/// </summary>
		static int[] Speeds (string output) {
			MatchCollection matches = Regex.Matches(output, "Level0/Speed: (\\d+)");
			int[] speeds = new int[matches.Count];
			for (int i = 0; i < speeds.Length; i++) speeds[i] = int.Parse(matches[i].Groups[1].Value);
			return speeds;
		}

		[Fact]
		public void EightNamedCarsGridAndTheCountdownHoldsThePlayerUntilRace () {
			// The throttle is held from before the countdown ends; the five shows land about 0.5,
			// 1.5, 2.5, 3.5 and 6.5 seconds after the fly-over ends.
			string output = Race("press " + Throttle, "wait 0.5", "show", "wait 1", "show", "wait 1", "show", "wait 1", "show", "wait 3", "show");
			string[] counts = { "3", "2", "1", "Race!" };
			// Each search starts where the previous count was found, so the counts must appear in
			// the order 3, 2, 1, Race!; IndexOf gives -1 for a missing one, which fails the assert
			// named after that count.
			int at = 0;
			foreach (string count in counts) {
				at = output.IndexOf("Level0/InitialCounter: " + count, at);
				Assert.True(at >= 0, count);
			}
			// Seven named opponents and the player must all be listed on lap 1 of 2, and no
			// Driver#8 entry may appear.
			foreach (string driver in new[] { "Alba", "Bruno", "Carla", "Dario", "Elena", "Fabio", "Gala", "Player" }) Assert.Contains(".  " + driver + "  Lap 1/2", output);
			Assert.DoesNotContain("Driver#8", output);
			int[] speeds = Speeds(output);
			// The first three shows fall inside the countdown, so the held throttle must not move
			// the car; the fourth is not checked, and the fifth, after the start, must exceed 20.
			Assert.Equal(new[] { 0, 0, 0 }, new[] { speeds[0], speeds[1], speeds[2] });
			Assert.True(speeds[4] > 20, "speed " + speeds[4]);
		}

		[Fact]
		public void TheThrottleShiftsUpAndTheBrakeAndHandbrakeStopTheCar () {
			// Shows come after 5 seconds of throttle, after 2 more with nitro, and after 3 seconds
			// of brake with Space held.
			string output = Race("press " + Throttle, "wait 5", "show", "press Canvas/Game/Controls/LeftButtons/Nitro", "wait 2", "show",
				"release Canvas/Game/Controls/LeftButtons/Nitro", "release " + Throttle, "press Canvas/Game/Controls/LeftButtons/Brake", "hold Space", "wait 3", "show");
			int[] speeds = Speeds(output);
			Assert.True(speeds[0] > 10 && speeds[1] > speeds[0], string.Join(",", speeds));
			// Integer division: with a second reading of 61, the third must be 29 or less.
			Assert.True(speeds[2] < speeds[1] / 2, string.Join(",", speeds));
			MatchCollection gears = Regex.Matches(output, "Level0/Gear: (\\w+)");
			// The gear at the second show must be a number above 1; int.Parse throws if that gear
			// is printed as letters, which also fails the test.
			Assert.True(int.Parse(gears[1].Groups[1].Value) > 1, gears[1].Value);
		}

		[Fact]
		public void TheMinimapHasABlipForEveryCarAndTheMarkersTellTheDistances () {
			string output = Race("wait 1", "tree", "show");
			// Seven opponents give seven opponent blips and seven distance markers, the player has
			// one blip of its own, and the position reads 8/8 at the start.
			Assert.Equal(7, Regex.Matches(output, "OpponentBlip\\(Clone\\) \\[Image, Blip\\]").Count);
			Assert.Single(Regex.Matches(output, "PlayerBlip\\(Clone\\) \\[Image, Blip\\]"));
			Assert.Equal(7, Regex.Matches(output, "Canvas/Game/Markers/MarkerTag\\(Clone\\)/Text: \\d+m").Count);
			Assert.Contains("Level0/Statistics/Position: 8/8", output);
		}

		[Fact]
		public void FinishingLastShowsTheFailPanelWhoseFreeCarIsRacedNextAndWhoseNextLevelButtonStartsTheNextLevel () {
			// Level 03 (last man standing) after two levels unlocked by videos; the player stays put,
			// takes the free car and goes on to the next level.
			GameProcess game = new GameProcess();
			// Elements 01 and 02 are unlocked before element02, level 03, is raced, and the pack
			// is clicked again before each level button. The player then touches nothing for 90
			// seconds, so the fail panel is up at the first show.
			string output = game.Run("wait 4", "click Canvas/Menu/MenuPanel/Play", "wait 1",
				"click " + Levels + "Packs/Table/element00", "wait 1", "click " + Levels + "Levels/Table/element01/Unlock", "wait 1",
				"click " + Levels + "Packs/Table/element00", "wait 1", "click " + Levels + "Levels/Table/element02/Unlock", "wait 1",
				"click " + Levels + "Packs/Table/element00", "wait 1", "click " + Levels + "Levels/Table/element02", "wait 2",
				"click Canvas/Garage/Start", "wait 2", "key Return", "wait 90", "show",
				"click Canvas/Game/Fail/Interstitial", "click Canvas/Game/Fail/NextLevel", "wait 3", "key Return", "wait 2", "show", "quit");
			Assert.Contains("Canvas/Game/Fail/Place: You finished 8 th", output);
			// Everything from the last Fps line on is the final show, taken in the next level's
			// race; Substring throws if no show printed that line.
			string next = output.Substring(output.LastIndexOf("Canvas/Game/Fps"));
			Assert.Contains("Level3/Statistics/Laps: 1/2", next);
			Assert.DoesNotContain("Canvas/Game/Fail/", next);

			// The next session's garage shows the free car, GreenGecko, in one model, and races it.
			output = game.Run("wait 6", "click ZenmerexGames_ownha(Clone)/Close", "click Canvas/Menu/MenuPanel/Play", "wait 1",
				"click " + Levels + "Packs/Table/element00", "wait 1", "click " + Levels + "Levels/Table/element00", "wait 2", "tree",
				"click Canvas/Garage/Start", "wait 2", "tree");
			// The same GameProcess is reused, so this run reads the record the first run saved;
			// the regex counts car models across both tree dumps and must find exactly one.
			Assert.Contains("  GreenGecko [CarSkinElement", output);
			Assert.Single(Regex.Matches(output, " Level\\d \\[MeshFilter, MeshRenderer\\]"));
			Assert.Contains("Car2Level0(Clone) [Rigidbody", output);
		}

		[Fact]
		public void ACargoHitStopsTheRaceAndAWatchedVideoContinuesIt () {
			// Full throttle straight on: the start straight ends in the barrier beyond the top bend; the
			// brake then backs the car away from it.
			string output = Race("press " + Throttle, "wait 15", "show", "click Canvas/Game/Continue/Ads", "wait 2", "release " + Throttle,
				"press Canvas/Game/Controls/LeftButtons/Brake", "wait 4", "show");
			// Splitting on the Fps line makes shows[1] the first show (after 15 seconds) and
			// shows[2] the second, taken after the video was clicked and the car braked.
			string[] shows = output.Split(new[] { "Canvas/Game/Fps" }, System.StringSplitOptions.None);
			Assert.Contains("Canvas/Game/Continue/Title: Cargo Dropped", shows[1]);
			Assert.Contains("Canvas/Game/Continue/Ads/Text: Continue (watch a video)", shows[1]);
			Assert.DoesNotContain("Canvas/Game/Continue/", shows[2]);
			int[] speeds = Speeds(output);
			// speeds[1] is the reading of the second show.
			Assert.True(speeds[1] > 0, "the car drives again");
		}
	}
}
