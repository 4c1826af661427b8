// The start and the persistent services, run from the start as the player does (J1, J2, J5).
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests {

	public class StartUpTests {

		[Fact]
		public void ThePreloaderGoesToGameSceneBehindTheLoadingScreen () {
			string output = new GameProcess().Run("wait 0.5", "show", "wait 0.2", "show", "wait 5", "tree", "show");
			string[] parts = output.Split(new[] { "Managers [" }, System.StringSplitOptions.None);
			Assert.Contains("TransitionCanvas/Transition/Load: Loading   .", parts[0]);
			Assert.Contains("TransitionCanvas/Transition/Load: Loading  ..", parts[0]);
			Assert.Contains("Canvas [Canvas, CanvasScaler, UserInterface", parts[1]);
			Assert.Contains("  DataManager [DataManager]", parts[1]);
			Assert.DoesNotContain("Logo", parts[1]);
			Assert.DoesNotContain("TransitionCanvas/Transition", parts[1]);
		}

		static int Saved (GameProcess game, string field) {
			return int.Parse(Regex.Match(game.SaveFile, "<" + field + ">(-?\\d+)</" + field + ">").Groups[1].Value);
		}

		[Fact]
		public void AFreshPlayerGetsTheStoreSettingsAndEachStartCountsASession () {
			GameProcess game = new GameProcess();
			game.Run("wait 5", "quit");
			Assert.Equal(1, Saved(game, "sessionNumber"));
			Assert.Equal(2500, Saved(game, "coins"));
			Assert.Equal(150, Saved(game, "diamonds"));
			game.Run("wait 5", "quit");
			Assert.Equal(2, Saved(game, "sessionNumber"));
			Assert.Equal(2500, Saved(game, "coins"));
		}

		[Fact]
		public void TheDeviceIsReportedToAnalyticsOnlyOnTheFirstStart () {
			GameProcess game = new GameProcess();
			game.Settings["ANALYTICS_LOG_HITS"] = "1";
			Assert.Contains("&t=event&an=com.example.pebbleroadracers&av=1.0&ec=com.example.pebbleroadracers System Info&ea=DeviceModel", game.Run("wait 5", "quit"));
			Assert.DoesNotContain("System Info", game.Run("wait 5", "quit"));
		}
	}
}
