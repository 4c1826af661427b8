// Stand-in for the social plugin's SPShareUtility: TwitterShare prints the message (as
// "Twitter: <message>") instead of opening the native share sheet. It opens no link and posts nothing.

public static class SPShareUtility {
	public static void TwitterShare (string status) {
		UnityEngine.Debug.Log("Twitter: " + status);
	}
}
