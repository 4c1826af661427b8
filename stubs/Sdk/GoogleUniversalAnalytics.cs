// Stand-in for the Google Universal Analytics client (GoogleUniversalAnalytics) that
// SeltetorGoogleAnalytics drives. It sends nothing over the network and writes no offline cache
// file: every hit it would send (its Measurement Protocol parameters) is appended to
// the public list sentHits, and printed with Debug.Log when the static flag logHits is on (the
// setting ANALYTICS_LOG_HITS=1).
// Hits are dropped (not recorded) while analyticsDisabled is set or before initialize. The
// network counts as always reachable. It does no batching, sessions, timing or item/social hits.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GoogleUniversalAnalytics {
	public enum HitType { Screenview, Event, Transaction, Exception }

	// One recorded hit: its parameters in the order they were added.
	public class Hit {
		public readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

		public override string ToString () {
			var sb = new StringBuilder();
			foreach (var p in parameters) {
				if (sb.Length > 0) sb.Append('&');
				sb.Append(p.Key).Append('=').Append(p.Value);
			}
			return sb.ToString();
		}
	}

	static GoogleUniversalAnalytics instance;
	public static GoogleUniversalAnalytics Instance {
		get {
			if (instance == null) instance = new GoogleUniversalAnalytics();
			return instance;
		}
	}

	// On when the setting ANALYTICS_LOG_HITS is 1.
	public static bool logHits = System.Environment.GetEnvironmentVariable("ANALYTICS_LOG_HITS") == "1";

	public readonly List<Hit> sentHits = new List<Hit>();
	public bool analyticsDisabled;

	bool initialized;
	string trackingID, clientID, appName, appVersion;
	Hit pending;

	public bool internetReachable { get { return true; } }

	public void initialize (MonoBehaviour analyticsComponent, string trackingID, string clientID, string appName, string appVersion, bool useHTTPS, string offlineCacheFilePath) {
		this.trackingID = trackingID;
		this.clientID = clientID;
		this.appName = appName;
		this.appVersion = appVersion;
		initialized = true;
	}

	// No offline cache file is ever opened.
	public void closeOfflineCacheFile () { }

	public void beginHit (HitType type) {
		pending = new Hit();
		add("v", "1");
		add("tid", trackingID);
		add("cid", clientID);
		add("t", type.ToString().ToLowerInvariant());
		add("an", appName);
		add("av", appVersion);
	}

	public void cancelHit () { pending = null; }

	public void sendHit () {
		Hit hit = pending;
		pending = null;
		if (hit == null || !initialized || analyticsDisabled) return;
		sentHits.Add(hit);
		if (logHits) Debug.Log("GUA hit: " + hit);
	}

	void add (string key, string value) {
		if (pending != null) pending.parameters.Add(new KeyValuePair<string, string>(key, value));
	}

	public void addEventCategory (string category) { add("ec", category); }
	public void addEventAction (string action) { add("ea", action); }
	public void addEventLabel (string label) { add("el", label); }
	public void addEventValue (int value) { add("ev", value.ToString()); }
	public void addNonInteractionHit () { add("ni", "1"); }

	public void sendAppScreenHit (string screenName) {
		beginHit(HitType.Screenview);
		add("cd", screenName);
		sendHit();
	}

	public void sendEventHit (string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1) {
		beginHit(HitType.Event);
		addEventCategory(eventCategory);
		addEventAction(eventAction);
		if (eventLabel != null) addEventLabel(eventLabel);
		if (eventValue >= 0) addEventValue(eventValue);
		sendHit();
	}

	public void sendTransactionHit (string transactionID, string affiliation, double revenue, double shipping, double tax, string currencyCode) {
		beginHit(HitType.Transaction);
		add("ti", transactionID);
		if (affiliation != null) add("ta", affiliation);
		add("tr", revenue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		add("ts", shipping.ToString(System.Globalization.CultureInfo.InvariantCulture));
		add("tt", tax.ToString(System.Globalization.CultureInfo.InvariantCulture));
		if (currencyCode != null) add("cu", currencyCode);
		sendHit();
	}

	public void sendExceptionHit (string description, bool isFatal) {
		beginHit(HitType.Exception);
		add("exd", description);
		add("exf", isFatal ? "1" : "0");
		sendHit();
	}
}
