/*
 * Builds one race of GameScene: a small closed circuit (a stadium of two straights joined by two
 * left-hand half circles) as the root object of its level, with the level's LevelClass and
 * IRDSManager on it. Under it: the grass and the track surface (box colliders with their physic
 * materials), a barrier beyond the top bend, walls round the grass, the "RacingLine" waypoints
 * (tagged by curve, with their speed limits), "trackLimitLeft" and "trackLimitRight", four
 * checkpoint gates, the IRDSWPManager with IRDSPlaceCars and the grid, the race line renderer,
 * IRDSStatistics and its texts, the camera with IRDSCarCamera and the countdown
 * (IRDSInitialCounter), IRDSCarGUI with its texts and gauges, IRDSSkidmarks with the surfaces'
 * particles, EndRaceForceStop and RestartRace; when asked, a pit lane along the start straight and
 * a sub-track round the bottom bend. The track data is left to be processed when the race starts
 * (IRDSWPManager.dataNotProcessed).
 */
using System.Collections.Generic;
using UnityEngine;

public static class RaceTrack {

	public const float HalfStraight = 60f;
	public const float Radius = 40f;
	public const float Width = 12f;
	public const float Spacing = 4f;
	public const int GridSpots = 8;

	/// <summary>The length of the centre line.</summary>
	public static float Length { get { return 4f * HalfStraight + 2f * Mathf.PI * Radius; } }

	/// <summary>A point of the centre line at distance s from the start line (on the right straight,
	/// heading +z), its heading, and whether it lies in a bend.</summary>
	public static Vector3 Point (float s, out Vector3 heading, out bool bend) {
		float l = HalfStraight, r = Radius, arc = Mathf.PI * r;
		s = Mathf.Repeat(s, Length);
		bend = false;
		if (s < l) {
			heading = Vector3.forward;
			return new Vector3(r, 0f, s);
		}
		if (s < l + arc) {
			return Bend((s - l) / r, l, out heading, out bend);
		}
		if (s < 3f * l + arc) {
			heading = Vector3.back;
			return new Vector3(-r, 0f, l - (s - l - arc));
		}
		if (s < 3f * l + 2f * arc) {
			return Bend(Mathf.PI + (s - 3f * l - arc) / r, -l, out heading, out bend);
		}
		heading = Vector3.forward;
		return new Vector3(r, 0f, -l + (s - 3f * l - 2f * arc));
	}

	static Vector3 Bend (float angle, float centreZ, out Vector3 heading, out bool bend) {
		heading = new Vector3(-Mathf.Sin(angle), 0f, Mathf.Cos(angle));
		bend = true;
		return new Vector3(Radius * Mathf.Cos(angle), 0f, centreZ + Radius * Mathf.Sin(angle));
	}

	public class Surfaces {
		public PhysicMaterial asphalt;
		public PhysicMaterial grass;
		public Material line;
	}

	public static Surfaces MakeSurfaces () {
		Surfaces surfaces = new Surfaces();
		surfaces.asphalt = new PhysicMaterial("Asphalt");
		surfaces.asphalt.dynamicFriction = 1f;
		surfaces.asphalt.staticFriction = 1f;
		surfaces.grass = new PhysicMaterial("Grass");
		surfaces.grass.dynamicFriction = 0.6f;
		surfaces.grass.staticFriction = 0.6f;
		surfaces.line = new Material(Resources.Load<Material>("RaceLine"));
		surfaces.line.mainTexture = Resources.Load<Texture2D>("RaceLine");
		return surfaces;
	}

	/// <summary>Builds the level's root object, inactive, with a pit lane and a sub-track when asked.</summary>
	public static LevelClass Build (string name, Surfaces surfaces, bool pits, bool subTrack, out IRDSStatistics statistics) {
		GameObject root = new GameObject(name);
		root.SetActive(false);
		Transform level = root.transform;
		LevelClass levelClass = root.AddComponent<LevelClass>();
		IRDSManager manager = root.AddComponent<IRDSManager>();

		Ground(level, surfaces);
		List<Transform> waypoints = Line(level, "RacingLine", 0f, true);
		Line(level, "trackLimitLeft", -Width * 0.5f, false);
		Line(level, "trackLimitRight", Width * 0.5f, false);

		GameObject waypointManager = SceneKit.Node("WaypointManager", level);
		IRDSWPManager wpManager = waypointManager.AddComponent<IRDSWPManager>();
		wpManager.manager = manager;
		wpManager.pitsActive = false;
		wpManager.numSegments = waypoints.Count;
		wpManager.checkPoints = CheckPoints(level, waypoints);
		if (pits) {
			Pits(level, wpManager, waypoints, surfaces);
		}
		if (subTrack) {
			manager.mainManager.Add(SubTrack(level, waypoints, surfaces));
		}
		IRDSPlaceCars placeCars = waypointManager.AddComponent<IRDSPlaceCars>();
		placeCars.gridPositionsCars = Grid(level);
		manager.waypointsManager = wpManager;

		GameObject raceLine = SceneKit.Node("RaceLine", level, typeof(MeshFilter), typeof(MeshRenderer));
		raceLine.GetComponent<MeshRenderer>().sharedMaterial = surfaces.line;
		raceLine.AddComponent<IRDSraceLineRenderer>().shade = surfaces.line.shader;

		statistics = Statistics(level);
		manager.stadistics = statistics;
		IRDSCarCamera camera = SceneKit.Add<IRDSCarCamera>("Camera", level);
		camera.gameObject.AddComponent<Camera>();
		camera.gameObject.AddComponent<AudioListener>();
		camera.transform.position = new Vector3(Radius + 20f, 15f, -40f);
		camera.delayStartTime = 0f;
		GUIText counter = SceneKit.Add<GUIText>("InitialCounter", level);
		IRDSInitialCounter counterVars = counter.gameObject.AddComponent<IRDSInitialCounter>();
		counterVars.initialCounter = true;
		counterVars.initialCounterFontSize = 80;
		counterVars.initialCounterColor = Color.white;
		camera.initalCounter = counter;
		manager.initialCounter = counter;
		manager.initialCounterVars = counterVars;
		statistics.carCameraScript = camera;

		IRDSCarGUI carGui = SceneKit.Add<IRDSCarGUI>("CarGUI", level);
		carGui.Gear = SceneKit.Add<GUIText>("Gear", level);
		carGui.speedOBJ = SceneKit.Add<GUIText>("Speed", level);
		carGui.gearGui = true;
		carGui.digitalSpeed = true;
		carGui.GearfontSize = 40;
		carGui.speedfontSize = 40;
		// In screen fractions from the bottom left: speed and gear at the bottom right, the rpm bar
		// under them, the fuel bar at the right edge, the tyres at the bottom left.
		carGui.speedOffSetX = 0.9f;
		carGui.speedOffSetY = 0.2f;
		carGui.gearOffSetX = 0.92f;
		carGui.gearOffSetY = 0.22f;
		carGui.analogTachoBar = true;
		carGui.dialPos = new Vector2(0.9f, 0.05f);
		carGui.dialRpmWidth = 300f;
		carGui.dialRpmHeight = 20f;
		carGui.analogBarFuel = true;
		carGui.dialFuelPos = new Vector2(0.98f, 0.3f);
		carGui.dialFuelWidth = 20f;
		carGui.dialFuelHeight = 100f;
		carGui.tireGui = true;
		carGui.tireTexture = new Texture2D(64, 64);
		carGui.Tire = new GUITexture[4];
		carGui.tireSize = 0.5f;
		carGui.tirePos = new Vector2(0.02f, 0.1f);
		manager.carGui = carGui;

		Skidmarks(level, surfaces);
		SceneKit.Add<EndRaceForceStop>("EndRaceForceStop", level);
		SceneKit.Add<RestartRace>("RestartRace", level);
		return levelClass;
	}

	/// <summary>The grass under everything, the track's boxes (one a straight, short ones round the
	/// bends), a barrier beyond the top bend, in line with the right straight, and the walls round
	/// the grass.</summary>
	static void Ground (Transform level, Surfaces surfaces) {
		BoxCollider grass = SceneKit.Add<BoxCollider>("Grass", level);
		grass.transform.localPosition = new Vector3(0f, -0.55f, 0f);
		grass.size = new Vector3(2f * Radius + 120f, 1f, 2f * (HalfStraight + Radius) + 120f);
		grass.sharedMaterial = surfaces.grass;

		Transform track = SceneKit.Node("Track", level).transform;
		Surface(track, "StraightRight", new Vector3(Radius, 0f, -HalfStraight), new Vector3(Radius, 0f, HalfStraight), Width + 2f, surfaces.asphalt);
		Surface(track, "StraightLeft", new Vector3(-Radius, 0f, HalfStraight), new Vector3(-Radius, 0f, -HalfStraight), Width + 2f, surfaces.asphalt);
		int pieces = Mathf.RoundToInt(Mathf.PI * Radius / Spacing);
		float arc = Mathf.PI * Radius;
		Vector3 heading;
		bool bend;
		for (int i = 0; i < pieces; i++) {
			for (int side = 0; side < 2; side++) {
				float s = HalfStraight + side * (2f * HalfStraight + arc);
				Vector3 a = Point(s + arc * i / pieces, out heading, out bend);
				Vector3 b = Point(s + arc * (i + 1) / pieces, out heading, out bend);
				Surface(track, "Bend" + side + "_" + i, a, b, Width + 2f, surfaces.asphalt);
			}
		}

		BoxCollider barrier = SceneKit.Add<BoxCollider>("Barrier", level);
		barrier.transform.localPosition = new Vector3(Radius, 1f, HalfStraight + Radius + 12f);
		barrier.size = new Vector3(40f, 2f, 2f);
		// Walls round the grass, so that no car drives off the ground.
		for (int k = 0; k < 4; k++) {
			float side = k % 2 == 0 ? 0.5f : -0.5f;
			BoxCollider wall = SceneKit.Add<BoxCollider>("Wall" + k, level);
			wall.transform.localPosition = k < 2 ? new Vector3(side * (grass.size.x + 2f), 1f, 0f) : new Vector3(0f, 1f, side * (grass.size.z + 2f));
			wall.size = k < 2 ? new Vector3(2f, 2f, grass.size.z + 4f) : new Vector3(grass.size.x + 4f, 2f, 2f);
		}
	}

	/// <summary>A line of points every Spacing metres along the track, offset sideways, each facing
	/// along the track. The racing line's points are tagged by curve and carry speed limits.</summary>
	static List<Transform> Line (Transform level, string name, float offset, bool racingLine) {
		int count = Mathf.RoundToInt(Length / Spacing);
		Vector3[] centre = new Vector3[count], headings = new Vector3[count];
		bool[] bends = new bool[count];
		for (int i = 0; i < count; i++) {
			centre[i] = Point(Length * i / count, out headings[i], out bends[i]);
		}
		return Line(level, name, centre, headings, bends, offset, racingLine);
	}

	static List<Transform> Line (Transform parent, string name, Vector3[] centre, Vector3[] headings, bool[] bends, float offset, bool racingLine) {
		Transform line = SceneKit.Node(name, parent).transform;
		List<Transform> points = new List<Transform>();
		for (int i = 0; i < centre.Length; i++) {
			Transform point = SceneKit.Node(name + i, line).transform;
			point.localRotation = Quaternion.LookRotation(headings[i]);
			point.localPosition = centre[i] + Vector3.Cross(Vector3.up, headings[i]) * offset;
			if (racingLine) {
				point.gameObject.tag = bends[i] ? "LFT" : "STR";
				point.gameObject.AddComponent<IRDSSpeedLimits>();
			}
			points.Add(point);
		}
		return points;
	}

	/// <summary>The index of the main line's waypoint nearest a point.</summary>
	static int Nearest (List<Transform> waypoints, Vector3 p) {
		int best = 0;
		for (int i = 1; i < waypoints.Count; i++) {
			if ((waypoints[i].localPosition - p).sqrMagnitude < (waypoints[best].localPosition - p).sqrMagnitude) best = i;
		}
		return best;
	}

	static BoxCollider Surface (Transform parent, string name, Vector3 a, Vector3 b, float width, PhysicMaterial material) {
		BoxCollider piece = SceneKit.Add<BoxCollider>(name, parent);
		piece.transform.localPosition = (a + b) * 0.5f + Vector3.down * 0.5f;
		piece.transform.localRotation = Quaternion.LookRotation(b - a);
		piece.size = new Vector3(width, 1f, (b - a).magnitude + 0.6f);
		piece.sharedMaterial = material;
		return piece;
	}

	static BoxCollider Trigger (Transform parent, string name, string tag, Vector3 position, Vector3 size) {
		BoxCollider trigger = SceneKit.Add<BoxCollider>(name, parent);
		trigger.gameObject.tag = tag;
		trigger.transform.localPosition = position;
		trigger.size = size;
		trigger.isTrigger = true;
		return trigger;
	}

	/// <summary>The pit lane inside the start straight, across the start line: its boxes
	/// ("WaypointsPit", one a car from initalPitNumber_), the lane the cars follow ("PitLine_Track",
	/// the spline through the entrance, the boxes and the exit that IRDSCarControllerAI measures its
	/// own box on), its surface, and the entrance and exit triggers a player's car turns in and out
	/// through.</summary>
	static void Pits (Transform level, IRDSWPManager wpManager, List<Transform> waypoints, Surfaces surfaces) {
		const float lane = Radius - 9f;
		const int boxes = 9, segments = 30;
		Vector3 entry = waypoints[Nearest(waypoints, new Vector3(Radius, 0f, -52f))].localPosition;
		Vector3 exit = waypoints[Nearest(waypoints, new Vector3(Radius, 0f, 36f))].localPosition;
		Transform boxContainer = SceneKit.Node("WaypointsPit", level).transform;
		List<Vector3> pts = new List<Vector3> { entry, entry };
		for (int k = 1; k <= boxes; k++) {
			Transform box = SceneKit.Node("PitBox" + k, boxContainer).transform;
			box.localPosition = new Vector3(lane, 0f, -36f + 8f * (k - 1));
			if (k < boxes) pts.Add(box.localPosition);
		}
		pts.Add(exit);
		pts.Add(exit);
		Vector3[] centre = new Vector3[segments], headings = new Vector3[segments];
		for (int i = 0; i < segments; i++) {
			centre[i] = Spline((float)i / segments, pts);
		}
		for (int i = 0; i < segments; i++) {
			headings[i] = (i + 1 < segments ? centre[i + 1] - centre[i] : exit - centre[i]).normalized;
		}
		Line(level, "PitLine_Track", centre, headings, new bool[segments], 0f, false);
		Surface(level, "PitLane", new Vector3(lane, 0f, -56f), new Vector3(lane, 0f, 40f), 8f, surfaces.asphalt);
		Trigger(level, "PitEntrance", "PitEntrance", new Vector3(Radius - 5.5f, 1f, -50f), new Vector3(3f, 3f, 3f));
		Trigger(level, "PitExit", "PitExit", new Vector3(lane, 1f, 30f), new Vector3(8f, 3f, 2f));
		wpManager.pitsActive = true;
		wpManager.pitEntrance1 = Nearest(waypoints, entry);
		wpManager.pitExit1 = Nearest(waypoints, exit);
		wpManager.numsegmentsPit1 = segments;
		wpManager.pitoffset1 = -1.5f;
		wpManager.pitMaxSpeed1 = 12f;
		wpManager.pitStopSector1 = 4;
		wpManager.initalPitNumber_ = 1;
		wpManager.finalPitNumber_ = boxes - 1;
	}

	/// <summary>A Catmull-Rom spline through the points, t from 0 to 1 over all but the two end ones.</summary>
	static Vector3 Spline (float t, List<Vector3> pts) {
		int sections = pts.Count - 3;
		int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		float u = t * sections - current;
		Vector3 a = pts[current], b = pts[current + 1], c = pts[current + 2], d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	/// <summary>"SubTrack_1": a longer way round the bottom bend, going on down the left straight,
	/// round a half circle further south and back up to the start straight, with its own racing
	/// line, limits and surface, and the trigger a player's car takes it through.</summary>
	static IRDSManager.IRDSSubTrackData SubTrack (Transform level, List<Transform> waypoints, Surfaces surfaces) {
		const float extension = 30f;
		float l = HalfStraight, r = Radius;
		float length = 2f * extension + Mathf.PI * r;
		int count = Mathf.RoundToInt(length / Spacing);
		Vector3[] centre = new Vector3[count], headings = new Vector3[count];
		bool[] bends = new bool[count];
		Vector3 start = new Vector3(-r, 0f, -l);
		for (int i = 0; i < count; i++) {
			float s = length * (i + 1) / (count + 1);
			if (s < extension) {
				centre[i] = start + Vector3.back * s;
				headings[i] = Vector3.back;
			} else if (s < extension + Mathf.PI * r) {
				float angle = Mathf.PI + (s - extension) / r;
				centre[i] = new Vector3(r * Mathf.Cos(angle), 0f, -l - extension + r * Mathf.Sin(angle));
				headings[i] = new Vector3(-Mathf.Sin(angle), 0f, Mathf.Cos(angle));
				bends[i] = true;
			} else {
				centre[i] = new Vector3(r, 0f, -l - extension + (s - extension - Mathf.PI * r));
				headings[i] = Vector3.forward;
			}
		}
		Transform container = SceneKit.Node("SubTrack_1", level).transform;
		IRDSManager.IRDSSubTrackData data = new IRDSManager.IRDSSubTrackData();
		data.subTrackContainer = container.gameObject;
		data.racingLine = Line(container, "RacingLine_1", centre, headings, bends, 0f, true)[0].parent.gameObject;
		data.trackLeftContainer = Line(container, "trackLimitLeft_1", centre, headings, bends, -Width * 0.5f, false)[0].parent.gameObject;
		data.trackRightContainer = Line(container, "trackLimitRight_1", centre, headings, bends, Width * 0.5f, false)[0].parent.gameObject;
		for (int i = 0; i + 1 < count; i++) {
			Surface(container, "Piece" + i, centre[i], centre[i + 1], Width + 2f, surfaces.asphalt);
		}
		Surface(container, "JoinIn", start, centre[0], Width + 2f, surfaces.asphalt);
		Surface(container, "JoinOut", centre[count - 1], new Vector3(r, 0f, -l), Width + 2f, surfaces.asphalt);
		Trigger(container, "myEntrance", "Untagged", new Vector3(-r - 0.5f, 1f, -l - 16f), new Vector3(3f, 3f, 2f));
		data.mainTrackInitialWaypoint = Nearest(waypoints, start + Vector3.forward * Spacing);
		data.mainTrackEndWaypoint = Nearest(waypoints, new Vector3(r, 0f, -l + Spacing));
		data.myEntranceWP = Mathf.RoundToInt(16f / (length / (count + 1)));
		return data;
	}

	/// <summary>Four gates across the track, one on each straight and in each bend, each worth
	/// extra time in a checkpoint race and a speed reading in a speed trap.</summary>
	static List<IRDSCheckPoints> CheckPoints (Transform level, List<Transform> waypoints) {
		Transform container = SceneKit.Node("CheckPoints", level).transform;
		List<IRDSCheckPoints> checkPoints = new List<IRDSCheckPoints>();
		for (int k = 0; k < 4; k++) {
			int waypoint = (8 + k * waypoints.Count / 4) % waypoints.Count;
			IRDSCheckPoints gate = SceneKit.Add<IRDSCheckPoints>("CheckPoint" + k, container);
			gate.transform.localPosition = waypoints[waypoint].localPosition + Vector3.up;
			gate.transform.localRotation = waypoints[waypoint].localRotation;
			gate.thisCollider = gate.gameObject.AddComponent<BoxCollider>();
			gate.thisCollider.isTrigger = true;
			gate.thisCollider.size = new Vector3(Width + 4f, 3f, 2f);
			gate.myCheckPointNumber = k;
			gate.myCheckPointWaypoint = waypoint;
			gate.checkPointExtraTime = 15f;
			checkPoints.Add(gate);
		}
		return checkPoints;
	}

	/// <summary>Two staggered columns behind the start line.</summary>
	static Transform Grid (Transform level) {
		Transform grid = SceneKit.Node("GridPositions", level).transform;
		for (int k = 0; k < GridSpots; k++) {
			int row = k / 2, column = k % 2;
			Transform spot = SceneKit.Node("Grid" + k, grid).transform;
			spot.localPosition = new Vector3(Radius + (column == 0 ? -2.5f : 2.5f), 0.1f, -8f - 9f * row - 4.5f * column);
		}
		return grid;
	}

	static IRDSStatistics Statistics (Transform level) {
		IRDSStatistics statistics = SceneKit.Add<IRDSStatistics>("Statistics", level);
		statistics.miniMap = SceneKit.Add<GUITexture>("MiniMap", statistics.transform);
		statistics.positionLabelOBJ = Text(statistics.transform, "PositionLabel", "Position");
		statistics.positionOBJ = Text(statistics.transform, "Position", "");
		statistics.lapsLabelOBJ = Text(statistics.transform, "LapsLabel", "Lap");
		statistics.lapsOBJ = Text(statistics.transform, "Laps", "");
		statistics.lapTime = Text(statistics.transform, "LapTime", "");
		statistics.showDriverLaps = true;
		statistics.showDriverLapTime = true;
		statistics.statsFontSize = 20;
		// In screen fractions from the bottom left: the standings at the top left, position, lap and
		// lap time at the top right, the map under them, the race's messages in the middle.
		statistics.statsOffSetX = 0.02f;
		statistics.statsOffSetY = 1f;
		statistics.positionLabelPos = new Vector2(0.8f, 0.98f);
		statistics.positionPos = new Vector2(0.9f, 0.98f);
		statistics.lapsLabelPos = new Vector2(0.8f, 0.92f);
		statistics.lapsPos = new Vector2(0.9f, 0.92f);
		statistics.lapTimeOffSet = new Vector2(0.8f, 0.86f);
		statistics.mapOffSetX = 1f;
		statistics.mapOffSetY = 0.5f;
		statistics.terrainSize = new Vector2(2f * Radius + 120f, 2f * (HalfStraight + Radius) + 120f);
		statistics.newLabels = new IRDSStatistics.IRDSLabels[] {
			Label(statistics.transform, "WrongWay", "Wrong way!", 0.6f, l => l.displayOnWrangway = true),
			Label(statistics.transform, "CheckPointTimer", "", 0.7f, l => l.displayCheckPointTimer = true),
			Label(statistics.transform, "LastManTimer", "", 0.7f, l => l.displayLastManTimer = true),
			Label(statistics.transform, "SpeedTrap", "", 0.65f, l => l.displaySpeedTrap = true)
		};
		return statistics;
	}

	static GUIText Text (Transform parent, string name, string text) {
		GUIText label = SceneKit.Add<GUIText>(name, parent);
		label.text = text;
		return label;
	}

	static IRDSStatistics.IRDSLabels Label (Transform parent, string name, string text, float y, System.Action<IRDSStatistics.IRDSLabels> kind) {
		IRDSStatistics.IRDSLabels label = new IRDSStatistics.IRDSLabels();
		label.guitext = Text(parent, name, text);
		label.position = new Vector2(0.45f, y);
		kind(label);
		return label;
	}

	/// <summary>The surfaces the wheels sort their ground against, with the particles they throw,
	/// and the sparks IRDSCarDamage takes.</summary>
	static void Skidmarks (Transform level, Surfaces surfaces) {
		IRDSSkidmarks skidmarks = SceneKit.Add<IRDSSkidmarks>("Skidmarks", level);
		skidmarks.trackPhysicMaterial.physicsMaterials = surfaces.asphalt;
		skidmarks.trackPhysicMaterial.newParticlesEmitters.Add(Emitter(skidmarks.transform, "Smoke"));
		skidmarks.grassPhysicMaterial.physicsMaterials = surfaces.grass;
		skidmarks.grassPhysicMaterial.newParticlesEmitters.Add(Emitter(skidmarks.transform, "GrassParticles"));
		SceneKit.Add<ParticleEmitter>("Sparks", skidmarks.transform);
	}

	static IRDSSkidmarks.IRDSParticleEmitter Emitter (Transform parent, string name) {
		IRDSSkidmarks.IRDSParticleEmitter emitter = new IRDSSkidmarks.IRDSParticleEmitter();
		emitter.useLegacy = true;
		emitter.emitter = SceneKit.Add<ParticleEmitter>(name, parent);
		return emitter;
	}
}
