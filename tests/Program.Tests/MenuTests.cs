// The menus, store, settings, language, cross-promotion, social links and ads (J3, J4, J6 to J15),
// run from the start with typed commands on the buttons GameScene makes (the unlock button's test in
// the test process, which takes the video away).
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Program.Tests {

	public class MenuTests {
		/// <summary>
		/// This is four seconds of game time, the same wait InGame.StartGame uses, before the title
		/// screen's buttons are clicked.
		/// </summary>
		const string Title = "wait 4";

		/// <summary>
		/// The count is returned as text so it compares with the literal strings the asserts use,
		/// and Regex.Escape makes the dots and other marks in a path match literally.
		/// </summary>
		static string Count (string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count.ToString(); }

		[Fact]
		public void WithoutTheServiceAStartUsesTheCachedSettingsAndTexts () {
			// One GameProcess keeps one data folder, so the second run starts from what the first
			// run left there.
			GameProcess game = new GameProcess();
			game.Run(Title, "quit");
			// Port 9 on the loopback address is expected not to answer, so the menu texts and the
			// store's 500x currency can only come from the first run's stored copy.
			game.Settings["SPREADSHEET_SERVICE_URL"] = "http://127.0.0.1:9/exec";
			string output = game.Run(Title, "show", "click Canvas/Menu/MenuPanel/Store", "wait 1", "show");
			Assert.Contains("Canvas/Menu/MenuPanel/Play/Text:  Play ", output);
			Assert.Contains("Canvas/Menu/Store/Diamonds/element01/Currency: 500x", output);
		}

		[Fact]
		public void ALaterSessionShowsTheHouseAdWhoseBannerOpensItsLink () {
			GameProcess game = new GameProcess();
			// The first session, with its six-second wait, must not show the house ad; the second
			// run, in the same folder, must show it.
			Assert.DoesNotContain("ZenmerexGames_ownha", game.Run("wait 6", "tree", "quit"));
			string output = game.Run("wait 6", "tree", "click ZenmerexGames_ownha(Clone)/Banner", "wait 1", "show", "tree");
			Assert.Contains("ZenmerexGames_ownha(Clone) [Canvas", output);
			Assert.Contains("OpenURL: https://android-store.example/app/com.example.puddlejump", output);
			// The search starts at the link's output, so a tree printed before the banner click
			// cannot satisfy or break the check.
			Assert.DoesNotContain("ZenmerexGames_ownha(Clone)/Close/Text", output.Substring(output.IndexOf("OpenURL")));
			// Closing the ad keeps its manager.
			Assert.Contains("  ZenmerexGamesManager [ZenmerexGamesManager]", output.Substring(output.IndexOf("OpenURL")));
		}

		[Fact]
		public void AHouseAdsServerAnsweringNotFoundStillLetsTheGameLoad () {
			GameProcess game = new GameProcess();
			// Appending a path that the test expects to be answered with not found breaks only the
			// house ads, while the spreadsheet service stays reachable.
			game.Settings["HOUSE_ADS_URL"] += "/moved";
			Assert.Contains("Canvas/Menu/MenuPanel/Play/Text:  Play ", game.Run(Title, "show"));
		}

		[Fact]
		public void TheExitPanelAsksAndQuits () {
			string output = new GameProcess().Run(Title, "click Canvas/Menu/MenuPanel/Exit", "wait 1", "show",
				"click Canvas/Menu/ExitPanel/No", "wait 1", "click Canvas/Menu/MenuPanel/Exit", "wait 1",
				"click Canvas/Menu/ExitPanel/Yes", "wait 1", "tree");
			// The single show, after the first Exit click, must print the question exactly once.
			Assert.Equal("1", Count(output, "Canvas/Menu/ExitPanel/Title:  Quit the game? "));
			// The program has quit: the tree asked for after Yes is never printed.
			Assert.DoesNotContain("Canvas [Canvas", output);
		}

		[Fact]
		public void PanelsGoForwardBackAndHomeAndEscapeLeavesLevelSelect () {
			string output = new GameProcess().Run(Title, "click Canvas/Menu/MenuPanel/Settings", "wait 1",
				"click Canvas/Menu/Settings/Language", "wait 1", "click Canvas/Menu/Localization/Back", "wait 1", "show",
				"click Canvas/Menu/Settings/Language", "wait 1", "click Canvas/Menu/Localization/Home", "wait 1", "show",
				"click Canvas/Menu/MenuPanel/Play", "wait 1", "key Escape", "wait 1", "show");
			// Only the first show, after Back, is taken while Settings is open, so the split
			// yields two pieces, and the second covers the Home and Escape steps.
			string[] shows = output.Split(new[] { "Canvas/Menu/Settings/Title:  Settings " }, System.StringSplitOptions.None);
			Assert.Equal(2, shows.Length);
			Assert.DoesNotContain("Localization/Title", shows[1]);
			// Both later shows, after Home and after Escape from level select, must be on the main
			// menu.
			Assert.Equal("2", Count(shows[1], "Canvas/Menu/MenuPanel/Title: PEBBLE ROAD RACERS"));
			Assert.DoesNotContain("LevelSelect", shows[1]);
		}

		[Fact]
		public void ALockedLevelUnlocksWithAVideoAndAPlayableOneOpensTheGarage () {
			string output = new GameProcess().Run(Title, "click Canvas/Menu/MenuPanel/Play", "wait 1",
				"click Canvas/Menu/LevelSelect/Packs/Table/element00", "wait 1", "show",
				"click Canvas/Menu/LevelSelect/Levels/Table/element01/Unlock", "show", "wait 1",
				"click Canvas/Menu/LevelSelect/Packs/Table/element00", "wait 1",
				"click Canvas/Menu/LevelSelect/Levels/Table/element01", "wait 2", "show");
			// The video's finish message divides the output: the pack's first table comes before
			// it, and the second visit and the garage come after it.
			string[] parts = output.Split(new[] { "Unity Ads : Finished" }, System.StringSplitOptions.None);
			// The first level is playable and shows its laps and difficulty, while the second
			// still carries its lock.
			Assert.Contains("element00/Laps: 2", parts[0]);
			Assert.Contains("element00/Difficulty: Easy", parts[0]);
			Assert.Contains("element01/Locked/Text:  Locked ", parts[0]);
			Assert.Contains("element01/Title: 02", parts[1]);
			Assert.DoesNotContain("element01/Locked", parts[1]);
			Assert.DoesNotContain("element01/Unlock", parts[1]);
			// Unlocking the second level moves the video offer on to the third.
			Assert.Contains("element02/Unlock/Text:  Unlock with a video ", parts[1]);
			Assert.Contains("Canvas/Garage/Start/Text:  Start ", parts[1]);
		}

		[Fact]
		public void TheUnlockButtonGoesWhenNoVideoIsReady () {
			// This test runs in the test process rather than through typed commands, because it
			// calls the ad service directly.
			InGame.StartGame();
			UIHost.Click(EngineHost.FindPath("Canvas/Menu/MenuPanel/Play"));
			EngineHost.Wait(1f);
			UIHost.Click(EngineHost.FindPath("Canvas/Menu/LevelSelect/Packs/Table/element00"));
			EngineHost.Wait(1f);
			GameObject unlock = EngineHost.FindPath("Canvas/Menu/LevelSelect/Levels/Table/element01/Unlock");
			// The button must be showing first, so that its disappearance comes from the ad change
			// alone.
			Assert.True(unlock.activeSelf);
			// The ad service loses its ad code, so no video is ready.
			UnityEngine.Advertisements.Advertisement.Initialize("", false);
			// The button gets a single frame to react.
			EngineHost.Frame();
			Assert.False(unlock.activeSelf);
		}

		[Fact]
		public void TheGarageStartButtonStartsTheChosenLevel () {
			string output = new GameProcess().Run(Title, "click Canvas/Menu/MenuPanel/Play", "wait 1",
				"click Canvas/Menu/LevelSelect/Packs/Table/element00", "wait 1",
				"click Canvas/Menu/LevelSelect/Levels/Table/element00", "wait 2", "click Canvas/Garage/Start", "wait 2", "tree");
			// Once Start is pressed, the level root appears in the tree and the garage is gone.
			Assert.Contains("Level0 [LevelClass, IRDSManager", output);
			Assert.DoesNotContain("  Garage [", output);
		}

		[Fact]
		public void TheStoreFailsUnpaidPurchasesAndGivesThreeVideosThenAWait () {
			GameProcess game = new GameProcess();
			// Element01 is a paid item and fails when no payment is made. Element00 is the video
			// reward, clicked four times so that three videos pay out and the fourth meets the
			// wait.
			string output = game.Run(Title, "click Canvas/Menu/MenuPanel/Store", "wait 1", "show",
				"click Canvas/Menu/Store/Diamonds/element01", "wait 0.1", "show", "click PurchaseFailed(Clone)/Panel/Cancel",
				"click Canvas/Menu/Store/Diamonds/element00", "click Canvas/Menu/Store/Diamonds/element00",
				"click Canvas/Menu/Store/Diamonds/element00", "click Canvas/Menu/Store/Diamonds/element00", "wait 0.1", "show", "quit");
			Assert.Contains("Canvas/Menu/Store/Diamonds/element01/Price: 0.99 $", output);
			Assert.Contains("PurchaseFailed(Clone)/Panel/Message", output);
			Assert.Equal("3", Count(output, "Receive reward!"));
			Assert.Contains("Canvas/Menu/Store/Diamonds/element00/Price: WAIT FOR: ", output);
			// The count is read from the save file after the process has ended: a start of 150
			// plus three videos at 25 each gives 225.
			Assert.Equal(150 + 3 * 25, game.Saved("diamonds"));
		}

		[Fact]
		public void SettingsAreSavedForTheNextSession () {
			GameProcess game = new GameProcess();
			// Music is turned off while sound is left alone. The drag of 1000 pixels runs past the
			// slider's end, so sensitivity is expected at its maximum of 1.
			game.Run(Title, "click Canvas/Menu/MenuPanel/Settings", "wait 1", "click Canvas/Menu/Settings/Music",
				"click Canvas/Menu/Settings/Steering/Tilt", "click Canvas/Menu/Settings/Position/Right",
				"drag Canvas/Menu/Settings/Sensitivity 1000 0", "quit");
			Assert.Equal(0, game.Saved("musicVolume"));
			Assert.Equal(1, game.Saved("soundVolume"));
			Assert.Equal(1, game.Saved("steerType"));
			Assert.Equal(1, game.Saved("steerPosition"));
			Assert.Contains("<steerSensitivity>1</steerSensitivity>", game.SaveFile);
		}

		[Fact]
		public void ChoosingALanguageRelabelsTheMenus () {
			GameProcess game = new GameProcess();
			// The second entry in the language list is Spanish, shown by the relabelled Play
			// button and the saved language.
			string output = game.Run(Title, "click Canvas/Menu/MenuPanel/Settings", "wait 1", "click Canvas/Menu/Settings/Language",
				"wait 1", "click Canvas/Menu/Localization/Scroll/Table/element01", "click Canvas/Menu/Localization/Home", "wait 1", "show", "quit");
			Assert.Contains("Canvas/Menu/MenuPanel/Play/Text:  Jugar ", output);
			Assert.Contains("<currentLanguage>Spanish</currentLanguage>", game.SaveFile);
		}

		[Fact]
		public void CrossPromotionShowsOtherGamesAndOpensTheirLinks () {
			GameProcess game = new GameProcess();
			// With this setting the program prints its analytics hits, which the asserts below
			// read.
			game.Settings["ANALYTICS_LOG_HITS"] = "1";
			string output = game.Run(Title, "click Canvas/Menu/MenuPanel/MoreGames", "wait 1", "show",
				"click Canvas/Menu/MoreGames/Scroll/Table/element02", "wait 0.1");
			Assert.Contains("Canvas/Menu/MoreGames/Scroll/Table/element01/Name: Lantern Keeper", output);
			Assert.Contains("ec=MoreGamesCrosspromotionButtonClick&ea=Link&el=https://android-store.example/app/com.example.cloudorchard", output);
			// Carriage returns are stripped so the check holds for either line ending, and
			// EndsWith requires the link to be the last thing printed.
			Assert.EndsWith("OpenURL: https://android-store.example/app/com.example.cloudorchard\n", output.Replace("\r", ""));
		}

		[Fact]
		public void SocialAndWebButtonsShareAndOpenLinks () {
			GameProcess game = new GameProcess();
			game.Settings["ANALYTICS_LOG_HITS"] = "1";
			// Facebook is clicked twice; the asserts only need the login hit and a page link
			// somewhere in the output.
			string output = game.Run(Title, "click Canvas/Menu/MenuPanel/Facebook", "click Canvas/Menu/MenuPanel/Facebook", "click Canvas/Menu/MenuPanel/Twitter",
				"click Canvas/Menu/MenuPanel/RateUs", "click Canvas/Menu/MenuPanel/Help", "wait 0.5", "show");
			Assert.Contains("ec=SocialAction&ea=Action&el=facebook_login", output);
			Assert.Contains("OpenURL: fb://page/", output);
			// The share text is the game's title followed by its tag, and it ends the line.
			Assert.Contains("Twitter: Play this awesome game: PEBBLE ROAD RACERS   #pebbleroadracers\n", output.Replace("\r", ""));
			Assert.Contains("OpenURL: https://android-store.example/app/com.example.pebbleroadracers", output);
			Assert.Contains("Canvas/Menu/Tutorial/Title:  Help ", output);
		}

		[Fact]
		public void TheAdTestScreenListsTheProvidersAndPlaysAVideo () {
			string output = new GameProcess().Run(Title, "click Canvas/Menu/MenuPanel/AdTest", "wait 1", "show",
				"click Canvas/Menu/AdTest/Table/element00/Video", "wait 0.1");
			// The first provider reports a video ready, and the fourth row is InMobi.
			Assert.Contains("Canvas/Menu/AdTest/Table/element00/Video/Text: TRUE", output);
			Assert.Contains("Canvas/Menu/AdTest/Table/element03/Title: InMobi", output);
			// The run ends right after the click, so the finish message must be the last output.
			Assert.EndsWith("Unity Ads : Finished\n", output.Replace("\r", ""));
		}
	}
}
