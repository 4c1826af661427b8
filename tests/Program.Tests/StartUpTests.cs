// The start and the persistent services, run from the start as the player does (J1, J2, J5).
using Xunit;

namespace Program.Tests {

	public class StartUpTests {

		[Fact]
		public void ThePreloaderGoesToGameSceneBehindTheLoadingScreen () {
			string output = new GameProcess().Run("wait 0.5", "show", "wait 0.2", "show", "wait 5", "tree", "show");
			// The tree dump contains the Managers entry, so parts[0] holds the two early shows and
			// parts[1] the tree and the last show.
			string[] parts = output.Split(new[] { "Managers [" }, System.StringSplitOptions.None);
			// Shows taken 0.2 seconds apart catch the loading dots at two different counts.
			Assert.Contains("TransitionCanvas/Transition/Load: Loading   .", parts[0]);
			Assert.Contains("TransitionCanvas/Transition/Load: Loading  ..", parts[0]);
			Assert.Contains("Canvas [Canvas, CanvasScaler, UserInterface", parts[1]);
			Assert.Contains("  DataManager [DataManager]", parts[1]);
			Assert.DoesNotContain("Logo", parts[1]);
			Assert.DoesNotContain("TransitionCanvas/Transition", parts[1]);
		}

		[Fact]
		public void AFreshPlayerGetsTheStoreSettingsAndEachStartCountsASession () {
			GameProcess game = new GameProcess();
			game.Run("wait 5", "quit");
			Assert.Equal(1, game.Saved("sessionNumber"));
			Assert.Equal(2500, game.Saved("coins"));
			Assert.Equal(150, game.Saved("diamonds"));
			// The second start of the same game counts another session but grants no more coins,
			// so the start amounts are given once.
			game.Run("wait 5", "quit");
			Assert.Equal(2, game.Saved("sessionNumber"));
			Assert.Equal(2500, game.Saved("coins"));
		}

		[Fact]
		public void TheDeviceIsReportedToAnalyticsOnlyOnTheFirstStart () {
			GameProcess game = new GameProcess();
			// With hit logging on, the analytics hits appear in the output; the second start of
			// the same game must send no System Info event.
			game.Settings["ANALYTICS_LOG_HITS"] = "1";
			Assert.Contains("&t=event&an=com.example.pebbleroadracers&av=1.0&ec=com.example.pebbleroadracers System Info&ea=DeviceModel", game.Run("wait 5", "quit"));
			Assert.DoesNotContain("System Info", game.Run("wait 5", "quit"));
		}
	}
}
