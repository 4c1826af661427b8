/*
 * Sends usage analytics through a GoogleUniversalAnalytics instance. CustomStart picks a tracking
 * ID, loads or creates a persisted client ID, and initializes gua with an offline cache path. It
 * then applies the stored opt-out, sends a one-time batch of device-info events, and hooks Unity's
 * log stream so that errors, exceptions and asserts become exception hits. The gua field is
 * assigned only in CustomStart, so the public send methods depend on it having run first. The
 * opt-out flag, the client ID and the system-info marker all live in PlayerPrefs, and each write
 * is followed by an immediate Save.
 */
using UnityEngine;

public class SeltetorGoogleAnalytics : PersistentLocalSingleton<SeltetorGoogleAnalytics>
{
	private const bool useHTTPS = false;
	private const bool sendSystemInfo = true;
	private const bool sendExceptions = true;
	
	private const string disableAnalyticsByUserOptOutPrefKey = "GoogleUniversalAnalytics_optOut";
	
	private const string offlineCacheFileName = "GUA-offline-queue.dat";
	
	protected GoogleUniversalAnalytics gua;
	
	string trackingIDWeb = "UA-XXXXXXXX-1";
	string trackingIDTest = "UA-XXXXXXXX-2";
	
	string prevExceptionLogString = string.Empty;
	string prevExceptionStackTrace = string.Empty;
	
	/// <summary>
	/// Whole seconds since the Unix epoch in UTC, truncated to int; used as the client ID prefix
	/// and as the stored value marking that system info was sent.
	/// </summary>
	static int getPOSIXTime()
	{
		return (int)(System.DateTime.UtcNow - new System.DateTime (1970, 1, 1)).TotalSeconds;
	}
	
	/// <summary>
	/// Updates the live gua flag only if initialization has already happened, but the pref is
	/// written either way, so a value set early is picked up later by CustomStart; stored as 1 for
	/// disabled, 0 for enabled.
	/// </summary>
	public void setPlayerPref_disableAnalyticsByUserOptOut(bool analyticsDisabled)
	{
		if (gua != null)
		gua.analyticsDisabled = analyticsDisabled;
		
		PlayerPrefs.SetInt( disableAnalyticsByUserOptOutPrefKey, analyticsDisabled ? 1 : 0 );
		PlayerPrefs.Save();
	}
	
	protected override void CustomStart ()
	{
		string trackingID = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.googleAnalyticsId;
		// Order matters: debug builds and the editor switch to the test ID, but the non-mobile
		// check runs afterwards and wins, so an editor session where isMobilePlatform is false
		// reports to the web ID.
		if (Debug.isDebugBuild || Application.isEditor)
			trackingID = trackingIDTest;
		
		if (!GameManager.isMobilePlatform)
			trackingID = trackingIDWeb;
		
		string storedClientID = string.Empty;
		if (PlayerPrefs.HasKey("GoogleUniversalAnalytics_clientID"))
			storedClientID = PlayerPrefs.GetString("GoogleUniversalAnalytics_clientID");
		
		// A missing key, or a stored value shorter than 8 characters, causes a new ID to be
		// generated and overwrite the old one.
		if (storedClientID.Length < 8 || !PlayerPrefs.HasKey("GoogleUniversalAnalytics_clientID"))
		{
			// Create some unique string.
			// Stick the start time in at the front as a hex encoded string
			// then a random hex string
			// finally a string based on some data from the processor
			int gpuHash =
			SystemInfo.graphicsDeviceName.GetHashCode() ^
			SystemInfo.graphicsDeviceVersion.GetHashCode() ^
			SystemInfo.operatingSystem.GetHashCode() ^
			SystemInfo.processorType.GetHashCode();
			
			// Three 8-digit hex fields, 24 characters in all: e.g. time 255 gives "000000FF",
			// random 10 gives "0000000a" (lowercase from "x8"), and a gpuHash of -1 gives
			// "FFFFFFFF" because negative ints format as their two's-complement bits.
			storedClientID = 
			getPOSIXTime().ToString ("X8") + 
			UnityEngine.Random.Range (0, int.MaxValue).ToString ("x8") +            
			// Some hash of processor data
			gpuHash.ToString("X8");
			
			PlayerPrefs.SetString("GoogleUniversalAnalytics_clientID", storedClientID);
			PlayerPrefs.Save();
		}
		
		string absoluteOfflineCacheFilename = string.Empty;
		// offlineCacheFileName is a non-empty constant, so the path is always persistentDataPath
		// followed by "/GUA-offline-queue.dat"; an empty name would leave the path empty.
		if (!string.IsNullOrEmpty(offlineCacheFileName))
			absoluteOfflineCacheFilename = Application.persistentDataPath + '/' + offlineCacheFileName;
		
		if (gua == null)
		gua = GoogleUniversalAnalytics.Instance;
		string bundleId = CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleId;
		string bundleVersion = CustomUnitySingletonPersistent<LocalDataManager>.Instance.bundleVersion;
		gua.initialize( this, trackingID, storedClientID, bundleId, bundleVersion, useHTTPS, absoluteOfflineCacheFilename );
		
		// Read after initialize so it overrides gua's starting state; any nonzero stored value
		// means opted out, and without a stored key the flag is left untouched.
		if (PlayerPrefs.HasKey(disableAnalyticsByUserOptOutPrefKey))
			gua.analyticsDisabled = PlayerPrefs.GetInt(disableAnalyticsByUserOptOutPrefKey, 0) == 0 ? false : true;

		// determine static system info
		if (!gua.analyticsDisabled) {
			string eventCategory = bundleId + " System Info";
			// The marker key includes the bundle ID, so the batch is sent once per bundle; its
			// value is the POSIX time of the send.
			string userPrefsKeyForEvent = "GoogleUniversalAnalytics_" + eventCategory;
			
			// If the network is unreachable, nothing is sent and no marker is written, so the
			// batch is retried on the next start.
			if (gua.internetReachable && !PlayerPrefs.HasKey(userPrefsKeyForEvent))
			{
				// screen
				sendSystemInfoEvent(eventCategory, "ScreenResolution", string.Empty + Screen.currentResolution.width + "x" + Screen.currentResolution.height, -1 );
				sendSystemInfoEvent(eventCategory, "ViewportSize", string.Empty + Screen.width + "x" + Screen.height, -1 );
				// Label and value both carry the truncated DPI; an unknown DPI of 0 still passes
				// the eventValue >= 0 check and is sent as 0.
				sendSystemInfoEvent(eventCategory, "ScreenDPI", ((int)Screen.dpi).ToString(), (int)Screen.dpi );
				
				// processor
				sendSystemInfoEvent(eventCategory, "OperatingSystem", SystemInfo.operatingSystem );
				sendSystemInfoEvent(eventCategory, "ProcessorType", SystemInfo.processorType );
				sendSystemInfoEvent(eventCategory, "ProcessorCount", SystemInfo.processorCount.ToString(), SystemInfo.processorCount );
				// The label is rounded down to a multiple of 128 (e.g. 3999 becomes 3968) so
				// similar sizes share a label, while the event value keeps the exact size.
				sendSystemInfoEvent(eventCategory, "SystemMemorySize", (128*(SystemInfo.systemMemorySize/128)).ToString(), SystemInfo.systemMemorySize );
				
				// gfx card
				sendSystemInfoEvent(eventCategory, "GraphicsMemorySize", (16*(SystemInfo.graphicsMemorySize/16)).ToString(), SystemInfo.graphicsMemorySize );
				sendSystemInfoEvent(eventCategory, "GraphicsDeviceName", SystemInfo.graphicsDeviceName );
				sendSystemInfoEvent(eventCategory, "GraphicsDeviceVendor", SystemInfo.graphicsDeviceVendor );
				sendSystemInfoEvent(eventCategory, "GraphicsDeviceID", SystemInfo.graphicsDeviceID.ToString(), SystemInfo.graphicsDeviceID );
				sendSystemInfoEvent(eventCategory, "GraphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID.ToString(), SystemInfo.graphicsDeviceVendorID );
				sendSystemInfoEvent(eventCategory, "GraphicsDeviceVersion", SystemInfo.graphicsDeviceVersion );
				sendSystemInfoEvent(eventCategory, "GraphicsShaderLevel", SystemInfo.graphicsShaderLevel.ToString(), SystemInfo.graphicsShaderLevel );
				sendSystemInfoEvent(eventCategory, "GraphicsMultiThreaded", SystemInfo.graphicsMultiThreaded ? "yes" : "no", SystemInfo.graphicsMultiThreaded ? 1 : 0 );
				
				// device
				sendSystemInfoEvent(eventCategory, "DeviceType", SystemInfo.deviceType.ToString() );
				// Same rounding in steps of 512: 4000 becomes 3584, while 8192 stays 8192.
				sendSystemInfoEvent(eventCategory, "MaxTextureSize", (512*(SystemInfo.maxTextureSize/512)).ToString(), SystemInfo.maxTextureSize );
				sendSystemInfoEvent(eventCategory, "Supports3DTextures", SystemInfo.supports3DTextures ? "yes" : "no", SystemInfo.supports3DTextures ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsComputeShaders", SystemInfo.supportsComputeShaders ? "yes" : "no", SystemInfo.supportsComputeShaders ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsInstancing", SystemInfo.supportsInstancing ? "yes" : "no", SystemInfo.supportsInstancing ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "NpotSupport", SystemInfo.npotSupport.ToString() );
				sendSystemInfoEvent(eventCategory, "SupportsShadows", SystemInfo.supportsShadows ? "yes" : "no", SystemInfo.supportsShadows ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsRenderTextures", SystemInfo.supportsRenderTextures ? "yes" : "no", SystemInfo.supportsRenderTextures ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportedRenderTargetCount", SystemInfo.supportedRenderTargetCount.ToString(), SystemInfo.supportedRenderTargetCount );
				
				// mobile device
				sendSystemInfoEvent(eventCategory, "DeviceModel", SystemInfo.deviceModel );
				sendSystemInfoEvent(eventCategory, "SupportsAccelerometer", SystemInfo.supportsAccelerometer ? "yes" : "no", SystemInfo.supportsAccelerometer ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsGyroscope", SystemInfo.supportsGyroscope ? "yes" : "no", SystemInfo.supportsGyroscope ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsLocationService", SystemInfo.supportsLocationService ? "yes" : "no", SystemInfo.supportsLocationService ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsVibration", SystemInfo.supportsVibration ? "yes" : "no", SystemInfo.supportsVibration ? 1 : 0 );
				sendSystemInfoEvent(eventCategory, "SupportsImageEffects", SystemInfo.supportsImageEffects ? "yes" : "no" , SystemInfo.supportsImageEffects ? 1 : 0 );
				
				// Written only after every event above has been handed to gua, marking this
				// bundle's batch as done.
				PlayerPrefs.SetInt( userPrefsKeyForEvent, getPOSIXTime() );
				PlayerPrefs.Save();
			}
		}
		
		if (sendExceptions)
		                  {
			// Subscribed as the last step, so log errors raised during the setup above are not
			// reported; OnDisable removes the handler again.
			Application.logMessageReceived += new Application.LogCallback(Callback_HandleLog);
		}
	}
	
	/// <summary>
	/// Warning and Log are ignored; Error is reported as non-fatal, and Exception and Assert as
	/// fatal.
	/// </summary>
	void Callback_HandleLog(string logString, string stackTrace, LogType type)
	{
		if (type == LogType.Warning || type == LogType.Log)
			return;
		
		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
		                  {
			bool isFatal = type != LogType.Error;
			
			// Subsequent exceptions cancel previous ones because Unity seems to log both Errors and Exceptions.
			// As such, the analytics for exception reporting might go out of sync in terms the the app version being monitored,
			// but that'll be corrected when the app is next updated/released.
			gua.cancelHit();
			
			// Only an exact repeat of the previous log string and stack trace is skipped: the same
			// exception twice in a row sends one hit, but A, B, A sends three. The message takes
			// the form "(Exception)text:\n" followed by the stack trace.
			if (!prevExceptionLogString.Equals(logString) || !prevExceptionStackTrace.Equals(stackTrace))
				gua.sendExceptionHit("(" + type + ")" + logString + ":\n" + stackTrace, isFatal );
			
			// Null inputs are stored as empty strings so the Equals calls above are never made on
			// a null receiver.
			prevExceptionLogString = logString != null ? logString : string.Empty;
			prevExceptionStackTrace = stackTrace != null ? stackTrace : string.Empty;
		}
	}
	
	protected void OnDisable()
	{
		// Checks the singleton Instance rather than gua, so this also works when CustomStart never
		// assigned gua.
		if( GoogleUniversalAnalytics.Instance != null )
			GoogleUniversalAnalytics.Instance.closeOfflineCacheFile();
		
		// A new delegate for the same instance method compares equal to the one added in
		// CustomStart, so this removes it; removing one that was never added does nothing.
		Application.logMessageReceived -= new Application.LogCallback(Callback_HandleLog);
	}
	
	//
	// Screen Hits
	//
	
	public void changeScreen( string newScreenName )
	{
		// Passes straight through without its own analyticsDisabled check; gua must already have
		// been assigned by CustomStart.
		gua.sendAppScreenHit( newScreenName );
	}
	
	//
	// Hit Builders
	//
	public void sendSystemInfoEvent( string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1 )
	{
		// Returns before beginHit when opted out, so no partial hit is started.
		if (gua.analyticsDisabled) return;

		// beginHit, the add calls and sendHit form one sequence on gua; the label is added only
		// when not null and the value only when 0 or more, so the defaults null and -1 leave them
		// out.
		gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
		gua.addEventCategory(eventCategory);
		gua.addEventAction(eventAction);
		if( eventLabel != null )
			gua.addEventLabel(eventLabel);
		if( eventValue >= 0 )
			gua.addEventValue(eventValue);
		// Marks the event as non-interaction, so these automatic device reports are not counted as
		// user activity.
		gua.addNonInteractionHit();
		gua.sendHit();
	}
	
	/// <summary>
	/// Like changeScreen, this and sendTransactionHit forward their arguments unchanged to gua
	/// without their own opt-out check.
	/// </summary>
	public void sendEventHit( string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1 )
	{
		gua.sendEventHit( eventCategory, eventAction, eventLabel, eventValue );
	}
	
	public void sendTransactionHit( string transactionID, string affiliation, double revenue, double shipping, double tax, string currencyCode )
	{
		gua.sendTransactionHit( transactionID, affiliation, revenue, shipping, tax, currencyCode );
	}
	
	
}
