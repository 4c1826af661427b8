/*
 * The menu's navigation between panels and between screens.
 * Panels: the base panel (set by Titlescreen) is the start; goToPanel tweens the current panel out
 * and the new one in, and remembers the current one as the way back; backToPanel goes back one
 * step, backToStart straight back to the base panel; setPanelEnabled shows the current panel at
 * once and hides every other panel it has shown.
 * Screens: one object each, in the order of ScreenName. changeScreen plays the transition in,
 * switches the screens behind it (leaving the race stops its level; entering it starts the chosen
 * level through LevelContainer), sends a screen hit, and plays the transition out; the transition
 * calls endTransition when it is over. Once the menu has been left, it opens again at level select.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserInterface : CustomUnitySingleton<UserInterface> {

	public AudioListener audioListener;

	/// <summary>
	/// The screens' objects, indexed by ScreenName (Menu, Garage, Game).
	/// </summary>
	public GameObject[] screens;

	public TransitionAnim transitionAnim;

	public GameObject rewardCompletePanel;

	/// <summary>
	/// The flag of each language, by its name as LanguageHelper.GetStringFromLanguage gives it.
	/// </summary>
	public Dictionary<string, Sprite> flagSprites = new Dictionary<string, Sprite>();

	public bool transitionActive { get; private set; }

	private GameObject basePanel;
	private GameObject currentPanel;
	/// <summary>
	/// The way back: the panels left by goToPanel, the last one on top.
	/// </summary>
	private readonly Stack<GameObject> previousPanels = new Stack<GameObject>();
	/// <summary>
	/// Every panel navigation has shown, so setPanelEnabled can hide the ones not current.
	/// </summary>
	private readonly HashSet<GameObject> shownPanels = new HashSet<GameObject>();

	/// <summary>
	/// Makes panel the start of the navigation, with no way back; it does not show or hide anything.
	/// </summary>
	public void setBasePanel(GameObject panel) {
		basePanel = currentPanel = panel;
		previousPanels.Clear();
		shownPanels.Add(panel);
	}

	/// <summary>
	/// Shows the current panel at once and hides, at once, every other panel shown before.
	/// </summary>
	public void setPanelEnabled() {
		foreach (GameObject panel in shownPanels) {
			if (panel != null && panel != currentPanel) {
				panel.setVisible(false);
			}
		}
		if (currentPanel != null) {
			currentPanel.setVisible(true);
		}
	}

	public void goToPanel(GameObject panel) {
		if (panel == null || panel == currentPanel) {
			return;
		}
		if (currentPanel != null) {
			previousPanels.Push(currentPanel);
		}
		showPanel(panel);
	}

	/// <summary>
	/// Goes back one step; at the base panel there is nowhere to go back to. (Callers pass no panel.)
	/// </summary>
	public void backToPanel(GameObject panel = null) {
		if (previousPanels.Count > 0) {
			showPanel(previousPanels.Pop());
		}
	}

	public void backToStart() {
		previousPanels.Clear();
		if (basePanel != null && basePanel != currentPanel) {
			showPanel(basePanel);
		}
	}

	/// <summary>
	/// Switches to screen behind the transition, unless a transition is playing. (Callers pass no
	/// callbacks.)
	/// </summary>
	public void changeScreen(ScreenName screen, Action onChange = null, Action onComplete = null) {
		if (transitionActive) {
			return;
		}
		transitionActive = true;
		transitionAnim.startTransition(() => {
			switchScreen(screen);
			transitionAnim.endTransitionAnim();
		});
	}

	/// <summary>
	/// Called by TransitionAnim when its transition is over.
	/// </summary>
	public void endTransition() {
		transitionActive = false;
	}

	private void showPanel(GameObject panel) {
		if (currentPanel != null) {
			currentPanel.playTween(false);
		}
		currentPanel = panel;
		shownPanels.Add(panel);
		panel.playTween(true);
	}

	private void switchScreen(ScreenName screen) {
		// Leaving the race stops it: its cars and its copy of the level go.
		if (screen != ScreenName.Game && CustomUnitySingleton<LevelContainer>.hasInstance) {
			CustomUnitySingleton<LevelContainer>.Instance.stopActiveLevel();
		}
		// Once the menu has been left, Titlescreen opens it again at level select.
		if (screen != ScreenName.Menu) {
			DataManager.Instance.defaultPanel = false;
		}
		// The race listens through its own camera; Titlescreen turns the menu's listener back on.
		audioListener.enabled = screen != ScreenName.Game;
		for (int i = 0; i < screens.Length; i++) {
			if (i != (int)screen) {
				screens[i].SetActive(false);
			}
		}
		screens[(int)screen].SetActive(true);
		if (screen == ScreenName.Game) {
			CustomUnitySingleton<LevelContainer>.Instance.setActiveLevel(DataManager.Instance.currentLevel, DataManager.Instance.currentTrack);
		}
		if (PersistentLocalSingleton<SeltetorGoogleAnalytics>.hasInstance) {
			PersistentLocalSingleton<SeltetorGoogleAnalytics>.Instance.changeScreen(screen.ToString());
		}
	}
}
