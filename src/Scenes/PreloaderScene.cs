/*
 * Builds the scene "Preloader" (build index 0): the logo that Preloader1 tweens in before it moves
 * on to "GameScene", the transition screen (TransitionManager with its Transition's back, title
 * and load objects) and the persistent managers, each on its own object under one kept root.
 * LocalDataManager comes first, since DataManager's fresh record asks it for the store settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class PreloaderScene {
	public static void Build() {
		Transform managers = SceneKit.Node("Managers", null).transform;
		LocalDataManager localData = SceneKit.Add<LocalDataManager>("LocalDataManager", managers);
		localData.customSpreadsheetId = "local-settings";
		localData.customSpreadsheetPass = "local-pass";
		localData.companyName = "Example Pebble Studio";
		localData.appName = "Pebble Road Racers";
		localData.appNameTitle = "PEBBLE ROAD RACERS";
		localData.bundleId = "com.example.pebbleroadracers";
		localData.shortBundleIdentifier = "pebbleroadracers";
		localData.bundleVersion = "1.0";
		localData.bundleVersionCode = 1;
		SceneKit.Add<DataManager>("DataManager", managers);
		SceneKit.Add<ZenmerexGamesManager>("ZenmerexGamesManager", managers);
		SceneKit.Add<UnScaledTime>("UnScaledTime", managers);
		SceneKit.Node("SoundManager", managers, typeof(AudioController), typeof(SoundManager));
		WebManager web = SceneKit.Add<WebManager>("WebManager", managers);
		web.moreGamesUrl = "https://games.example.com/more";
		SceneKit.Add<AnalyticsManager>("AnalyticsManager", managers);
		SceneKit.Add<SeltetorGoogleAnalytics>("SeltetorGoogleAnalytics", managers);

		Transform transitionCanvas = SceneKit.Canvas("TransitionCanvas").transform;
		TransitionManager transitionManager = transitionCanvas.gameObject.AddComponent<TransitionManager>();
		Transition transition = SceneKit.UI("Transition", transitionCanvas, typeof(Transition)).GetComponent<Transition>();
		transition.backGameObject = SceneKit.UI("Back", transition.transform, typeof(Image));
		transition.titleGameObject = SceneKit.Label("Title", transition.transform, "PEBBLE ROAD RACERS").gameObject;
		transition.loadLabel = SceneKit.Label("Load", transition.transform, "Loading");
		transition.loadGameObject = transition.loadLabel.gameObject;
		transitionManager.transition = transition;

		Transform canvas = SceneKit.Canvas("Canvas").transform;
		GameObject logo = SceneKit.UI("Logo", canvas, typeof(Image));
		SceneKit.Label("Studio", logo.transform, "Example Pebble Studio");
		logo.SetActive(false);
		SceneKit.Add<Preloader1>("Preloader", null).logo = logo;
	}
}
