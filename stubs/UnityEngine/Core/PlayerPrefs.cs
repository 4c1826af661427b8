// Stand-in for the engine's PlayerPrefs: keys and values kept in one file, PlayerPrefs.json, in the
// data folder EngineHost.DataPath names; every change is written at once, so a second run of the
// program reads what the first one left.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class PlayerPrefs {
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null || loadedFrom != FilePath) {
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Set (string key, object value) {
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static void SetInt (string key, int value) { Set(key, value); }
		public static void SetString (string key, string value) { Set(key, value); }

		public static int GetInt (string key, int defaultValue) {
			JsonElement e;
			int v;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
		}

		public static string GetString (string key) { return GetString(key, ""); }
		public static string GetString (string key, string defaultValue) {
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey (string key) { return Values.ContainsKey(key); }

		public static void Save () {
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
