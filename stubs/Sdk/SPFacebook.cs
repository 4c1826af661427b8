// Stand-in for the social plugin's SPFacebook, answering as Facebook does for a player who signs
// in: Init completes at once (IsInited becomes true) and raises OnInitCompleteAction; Login signs
// in at once (IsLoggedIn becomes true) and raises nothing. It holds no user, token or friends, and
// posts nothing.
using System;

public class SPFacebook : SA_Singleton<SPFacebook> {
	public static event Action OnInitCompleteAction;

	bool inited, loggedIn;

	public bool IsInited { get { return inited; } }

	public bool IsLoggedIn { get { return loggedIn; } }

	public void Init () {
		inited = true;
		if (OnInitCompleteAction != null) OnInitCompleteAction();
	}

	public void Login () { loggedIn = true; }
}
