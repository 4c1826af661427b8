/*
 * Builds the race screen's HUD on GameHud's screen, which it stretches over the canvas:
 * GameController with the four control sets (buttons or tilt, on the left or on the right side;
 * each set's IsPressedButtons steer, throttle, brake and nitro), the steering wheel, the knob and
 * the camera's view button;
 * NewMinimap with one map a level (each a MapBlip of that level's map area) and its blips;
 * UITrakerManager with the markers, which come with the label IRDSPlaceCars puts on each car (set
 * on the race settings); the
 * frame counter; and the result panels GameHud shows: the complete panel, FailPanel (with its
 * interstitial and tips) and HitContinuePanel (its ads button plays a video that continues the
 * race). Each result panel hides the controls while it shows; its buttons go on to the next
 * level, race again or go back to the menu, hiding the panel. Under each level it adds the scene
 * props: an off-road strip beside the track (tagged "OffroadCollider", for RoadCheck), a tree,
 * billboard, floodlight, banner, windmills, terrain, cones, the lighting, the race music and the
 * map area; the race camera is tagged MainCamera (the markers and flares project through it) and
 * gets a mirror camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static class GameSceneHud {

	public static void Build(GameHud hud) {
		Transform screen = hud.transform;
		Stretch(screen.gameObject);
		GameObject controls = BuildControls(screen);
		LevelContainer container = Object.FindObjectOfType<LevelContainer>();
		BuildMinimap(screen, container);
		Stretch(SceneKit.UI("Markers", screen, typeof(UITrakerManager)));
		IRDSLevelLoadVariables settings = Object.FindObjectOfType<IRDSLevelLoadVariables>();
		settings.addDriverNamesOnTopOfCars = true;
		settings.driverNameslabel = HudPrefabs.CarLabel();
		SceneKit.Label("Fps", screen, "").gameObject.AddComponent<FpsCounter>();

		hud.completePanel = BuildComplete(screen, controls);
		hud.failPanel = BuildFail(screen, controls);
		hud.continuePanel = BuildContinue(screen, controls);

		for (int i = 0; i < container.levels.Length; i++) {
			BuildProps(container.levels[i].transform);
		}
	}

	private static void Stretch(GameObject go) {
		RectTransform rect = go.GetComponent<RectTransform>();
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
	}

	// The control sets: leftControls and rightControls hold the buttons set [0] and the tilt set [1]
	// of that side; GameController shows the one the saved steerType and steerPosition choose.
	private static GameObject BuildControls(Transform screen) {
		GameObject controls = SceneKit.UI("Controls", screen);
		Stretch(controls);
		GameController controller = controls.AddComponent<GameController>();
		IsPressedButton[][] left = { ControlSet("LeftButtons", controls.transform, true), ControlSet("LeftTilt", controls.transform, false) };
		IsPressedButton[][] right = { ControlSet("RightButtons", controls.transform, true), ControlSet("RightTilt", controls.transform, false) };
		controller.leftControls = new GameObject[] { left[0][0].transform.parent.gameObject, left[1][0].transform.parent.gameObject };
		controller.rightControls = new GameObject[] { right[0][0].transform.parent.gameObject, right[1][0].transform.parent.gameObject };
		controller.throttleButtons = new IsPressedButton[] { left[0][0], left[1][0], right[0][0], right[1][0] };
		controller.brakeButtons = new IsPressedButton[] { left[0][1], left[1][1], right[0][1], right[1][1] };
		controller.nosButtons = new IsPressedButton[] { left[0][2], left[1][2], right[0][2], right[1][2] };
		controller.leftSteerButtons = new IsPressedButton[] { left[0][3], right[0][3] };
		controller.rightSteerButtons = new IsPressedButton[] { left[0][4], right[0][4] };

		SceneKit.UI("SteeringWheel", controls.transform, typeof(Image), typeof(SteeringWheelScript));
		UICustomKnob knob = SceneKit.UI("Knob", controls.transform, typeof(Image), typeof(UICustomKnob)).GetComponent<UICustomKnob>();
		knob.circularBar = knob.GetComponent<Image>();
		knob.knobObject = SceneKit.UI("Handle", knob.transform, typeof(Image)).transform;
		// The running level's camera: its next view.
		SceneKit.Button("CameraView", controls.transform, "View", () => IRDSStatistics.instance.GetCarCamera().changeView());
		return controls;
	}

	// Throttle, brake and nitro, and with buttons also steer left and right, in that order.
	private static IsPressedButton[] ControlSet(string name, Transform parent, bool buttons) {
		Transform set = SceneKit.UI(name, parent).transform;
		string[] names = buttons ? new string[] { "Throttle", "Brake", "Nitro", "SteerLeft", "SteerRight" } : new string[] { "Throttle", "Brake", "Nitro" };
		IsPressedButton[] pressed = new IsPressedButton[names.Length];
		for (int i = 0; i < names.Length; i++) {
			pressed[i] = SceneKit.UI(names[i], set, typeof(Image), typeof(IsPressedButton)).GetComponent<IsPressedButton>();
			SceneKit.Label("Text", pressed[i].transform, names[i]);
		}
		return pressed;
	}

	// The minimap: one map a level, each the MapBlip of its level's map area, so it turns and moves
	// around the player's blip; NewMinimap shows the running level's one and adds the cars' blips.
	private static void BuildMinimap(Transform screen, LevelContainer container) {
		NewMinimap map = SceneKit.UI("Minimap", screen, typeof(Image), typeof(NewMinimap)).GetComponent<NewMinimap>();
		map.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
		map.zoomLvl = 1f;
		map.mainBlip = HudPrefabs.Blip("PlayerBlip", Color.red);
		map.opponentBlip = HudPrefabs.Blip("OpponentBlip", Color.blue);
		map.mapBlips = new Transform[container.levels.Length];
		for (int i = 0; i < container.levels.Length; i++) {
			MapBlip track = SceneKit.UI("Track" + i, map.transform, typeof(Image), typeof(MapBlip)).GetComponent<MapBlip>();
			track.GetComponent<Image>().sprite = Resources.Load<Sprite>("Minimaps/Track" + i);
			track.KeepInBounds = false;
			Transform area = SceneKit.Node("MapArea", container.levels[i].transform).transform;
			area.localScale = new Vector3(2f * RaceTrack.Radius + 120f, 1f, 2f * (RaceTrack.HalfStraight + RaceTrack.Radius) + 120f);
			track.target = area;
			track.gameObject.SetActive(false);
			map.mapBlips[i] = track.transform;
		}
	}

	private static GameObject BuildComplete(Transform screen, GameObject controls) {
		GameObject panel = ResultPanel("Complete", screen, controls);
		SceneKit.Label("Title", panel.transform, "Race complete!");
		ResultButtons(panel, true);
		return panel;
	}

	// FailPanel: the place, the next-level button, the hint shown when the next level is locked,
	// retry and menu; the cross-promotion interstitial with its rewards (the two reward cars, then
	// diamonds), and a few tips to page through.
	private static GameObject BuildFail(Transform screen, GameObject controls) {
		GameObject panel = ResultPanel("Fail", screen, controls);
		FailPanel fail = panel.AddComponent<FailPanel>();
		SceneKit.Label("Title", panel.transform, "You Lost!");
		fail.placeLabel = SceneKit.Label("Place", panel.transform, "");
		fail.nextLevel = ResultButtons(panel, true);
		fail.nextLevelLoose = SceneKit.Label("NextLevelLocked", panel.transform, "Finish in the top three to unlock the next level").gameObject;
		fail.nextLevelLoose.SetActive(false);

		FailPanelInterstitial interstitial = SceneKit.UI("Interstitial", panel.transform, typeof(Image), typeof(FailPanelInterstitial), typeof(ButtonSound)).GetComponent<FailPanelInterstitial>();
		interstitial.image = SceneKit.UI("Thumb", interstitial.transform, typeof(Image)).GetComponent<Image>();
		interstitial.title = SceneKit.Label("Name", interstitial.transform, "");
		interstitial.rewardObjects = SceneKit.UI("Rewards", interstitial.transform, typeof(GameObjectGroup)).GetComponent<GameObjectGroup>();
		interstitial.rewardObjects.gameObjects = new GameObject[] {
			SceneKit.Label("Car2", interstitial.rewardObjects.transform, "Free car: GreenGecko").gameObject,
			SceneKit.Label("Car3", interstitial.rewardObjects.transform, "Free car: GoldenFalcon").gameObject,
			SceneKit.Label("Diamonds", interstitial.rewardObjects.transform, "2000 diamonds").gameObject
		};

		BuildTips(panel.transform);
		return panel;
	}

	// HitContinuePanel: the reason, the ads button (with the loading points while the video comes)
	// whose video continues the race, retry and menu.
	private static GameObject BuildContinue(Transform screen, GameObject controls) {
		GameObject panel = ResultPanel("Continue", screen, controls);
		HitContinuePanel hit = panel.AddComponent<HitContinuePanel>();
		hit.titleLabel = SceneKit.Label("Title", panel.transform, "");
		LoadingAnimation loading = null;
		GameObject ads = Action("Ads", panel.transform, "Continue (watch a video)", () => {
			loading.StartAnimation();
			PersistentLocalSingleton<GlobalAdManager>.Instance.showVideoAds(CustomUnitySingleton<GameHud>.Instance.continueRace, "video");
		});
		loading = SceneKit.UI("Loading", ads.transform, typeof(LoadingAnimation)).GetComponent<LoadingAnimation>();
		loading.points = new GameObject[] { Point(loading.transform), Point(loading.transform), Point(loading.transform) };
		loading.gameObject.SetActive(false);
		hit.adsButton = ads;
		ResultButtons(panel, false);
		return panel;
	}

	private static GameObject Point(Transform parent) {
		return SceneKit.Label("Point", parent, ".").gameObject;
	}

	// A result panel hides the driving controls while it shows.
	private static GameObject ResultPanel(string name, Transform screen, GameObject controls) {
		GameObject panel = SceneKit.UI(name, screen, typeof(Image));
		EnableGameObjects hide = panel.AddComponent<EnableGameObjects>();
		hide.gObjects = new GameObject[] { controls };
		hide.enableGameObjects = false;
		panel.SetActive(false);
		return panel;
	}

	// Next level (when asked for), retry and menu, each hiding the panel (menu once it has asked
	// for the menu's screen); returns the next-level button's object.
	private static GameObject ResultButtons(GameObject panel, bool next) {
		GameObject nextButton = null;
		if (next) {
			nextButton = Action("NextLevel", panel.transform, "Next level", () => {
				panel.SetActive(false);
				DataManager.Instance.setNextLevel();
			});
		}
		Action("Retry", panel.transform, "Retry", () => {
			panel.SetActive(false);
			CustomUnitySingleton<GameHud>.Instance.retryLevel();
		});
		ClickToScreen menu = SceneKit.UI("Menu", panel.transform, typeof(Image), typeof(ButtonSound), typeof(ClickToScreen)).GetComponent<ClickToScreen>();
		SceneKit.Label("Text", menu.transform, "Menu");
		menu.screen = ScreenName.Menu;
		menu.onClickAction = button => panel.SetActive(false);
		return nextButton;
	}

	// A button with its click sound, which plays before the handler hides the panel.
	private static GameObject Action(string name, Transform parent, string text, UnityEngine.Events.UnityAction onClick) {
		GameObject button = SceneKit.UI(name, parent, typeof(Image), typeof(ButtonSound), typeof(Button));
		SceneKit.Label("Text", button.transform, text);
		button.GetComponent<Button>().onClick.AddListener(onClick);
		return button;
	}

	// Tips, one page each, paged by a swipe or by the next and previous buttons (ScrollSnap on the
	// view; the pages side by side from the view's left edge, the content the view stretched by all
	// pages but one, as ScrollSnap measures it).
	private static void BuildTips(Transform panel) {
		string[] tips = { "Brake before the bends", "Save the nitro for the straights", "Steer with buttons or by tilting: see Settings" };
		GameObject view = SceneKit.UI("Tips", panel, typeof(Image), typeof(ScrollRect));
		RectTransform viewRect = view.GetComponent<RectTransform>();
		viewRect.sizeDelta = new Vector2(300f, 60f);
		ScrollRect scroll = view.GetComponent<ScrollRect>();
		scroll.vertical = false;
		RectTransform pages = SceneKit.UI("Pages", view.transform).GetComponent<RectTransform>();
		Stretch(pages.gameObject);
		pages.offsetMax = new Vector2(300f * (tips.Length - 1), 0f);
		for (int i = 0; i < tips.Length; i++) {
			RectTransform page = SceneKit.Label("Page" + i, pages, tips[i]).GetComponent<RectTransform>();
			page.anchorMin = page.anchorMax = page.pivot = new Vector2(0f, 0.5f);
			page.sizeDelta = new Vector2(300f, 60f);
			page.anchoredPosition = new Vector2(300f * i, 0f);
		}
		scroll.content = pages;
		ScrollSnap snap = view.AddComponent<ScrollSnap>();
		snap.NextButton = SceneKit.Button("NextTip", panel, ">", null).gameObject;
		snap.PrevButton = SceneKit.Button("PreviousTip", panel, "<", null).gameObject;
	}

	// The props of one level, under "Props"; the race camera becomes the main camera and gets the
	// mirror camera (MirrorFOV keeps its field of view, LayerCulling culls layer 8 beyond 150 m).
	private static void BuildProps(Transform level) {
		Transform props = SceneKit.Node("Props", level).transform;
		float side = RaceTrack.Radius + RaceTrack.Width * 0.5f;

		BoxCollider offroad = SceneKit.Add<BoxCollider>("Offroad", props);
		offroad.gameObject.tag = "OffroadCollider";
		offroad.isTrigger = true;
		offroad.transform.localPosition = new Vector3(side + 5f, 0.5f, 0f);
		offroad.size = new Vector3(10f, 1f, 2f * RaceTrack.HalfStraight);

		RandomProps tree = SceneKit.Add<RandomProps>("Tree", props);
		tree.transform.localPosition = new Vector3(side + 20f, 0f, 20f);
		tree.skins = new GameObject[3];
		for (int i = 0; i < tree.skins.Length; i++) {
			tree.skins[i] = SceneKit.Node("Skin" + i, tree.transform, typeof(MeshFilter), typeof(MeshRenderer));
		}

		GameObject billboard = SceneKit.Node("Billboard", props, typeof(MeshFilter), typeof(MeshRenderer), typeof(RandomTexture));
		billboard.transform.localPosition = new Vector3(side + 20f, 4f, -20f);
		Material[] posters = new Material[3];
		for (int i = 0; i < posters.Length; i++) {
			posters[i] = new Material(Resources.Load<Material>("Props/Poster" + i));
		}
		billboard.GetComponent<RandomTexture>().materials = posters;

		DimFlares floodlight = SceneKit.Add<DimFlares>("Floodlight", props);
		floodlight.transform.localPosition = new Vector3(side + 15f, 12f, -50f);
		SceneKit.Node("Lamp", floodlight.transform, typeof(Light), typeof(LensFlare));

		AlphaCollector banner = SceneKit.Add<AlphaCollector>("Banner", props);
		banner.transform.localPosition = new Vector3(RaceTrack.Radius, 7f, 0f);
		SceneKit.Node("Cloth", banner.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Resources.Load<Material>("Props/Banner"));

		ContRotation windmill = SceneKit.Add<ContRotation>("Windmill", props);
		windmill.transform.localPosition = new Vector3(-side - 30f, 8f, 0f);
		CopyRotation second = SceneKit.Add<CopyRotation>("Windmill2", props);
		second.transform.localPosition = new Vector3(-side - 30f, 8f, 20f);
		second.otherWheel = windmill.transform;

		Terrain terrain = SceneKit.Add<Terrain>("Terrain", props);
		terrain.terrainData = new TerrainData();
		terrain.transform.localPosition = new Vector3(-500f, -20f, -500f);
		terrain.gameObject.AddComponent<BackupTerrain>();

		ColliderActivator cones = SceneKit.Add<ColliderActivator>("Cones", props);
		for (int i = 0; i < 3; i++) {
			BoxCollider cone = SceneKit.Add<BoxCollider>("Cone" + i, cones.transform);
			cone.transform.localPosition = new Vector3(side + 12f, 0.3f, -10f + 10f * i);
			cone.size = new Vector3(0.5f, 0.6f, 0.5f);
			cone.gameObject.AddComponent<Rigidbody>().mass = 5f;
			cone.gameObject.AddComponent<ObjectResetPos>();
		}

		AmbientLight lighting = SceneKit.Add<AmbientLight>("Lighting", props);
		lighting.ambient = new Color(0.6f, 0.6f, 0.7f);
		lighting.skyMat = new Material(Resources.Load<Material>("Props/Sky"));
		SceneKit.Add<PlayMusicOnEnable>("Music", props).audioID = "RaceMusic";

		Camera camera = level.GetComponentInChildren<IRDSCarCamera>(true).GetComponent<Camera>();
		camera.gameObject.tag = "MainCamera";
		GameObject mirror = SceneKit.Node("MirrorCamera", camera.transform, typeof(Camera), typeof(MirrorFOV), typeof(LayerCulling));
		LayerCulling culling = mirror.GetComponent<LayerCulling>();
		culling.layer1Index = 8;
		culling.layer1Distance = 150;
	}
}
