/*
 * Keeps one active screen at a time on a GUI root, passing it Unity frame callbacks, Escape
 * presses and root size changes. Screens registered through AddScreen start disabled and can be
 * found by type with GetScreen. ShowScreen disables and de-initialises the current screen and
 * stops coroutines on Main.root before enabling the next one. A flag makes the first Update after
 * each switch call FirstUpdate and hide the loading object that ShowLoading shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager
{
	private readonly dfControl _root;
	private readonly GameObject _loading;
	public Views.BaseScreen currentScreen;
	private List<Views.BaseScreen> list = new List<Views.BaseScreen>();
	/// <summary>
	/// Set back to true by every RemoveScreen, so FirstUpdate runs once per shown screen.
	/// </summary>
	private bool firstUpdate = true;

	public ScreenManager(dfControl root, GameObject loading)
	{
		_root = root;
		_loading = loading;
		_loading.SetActive(false);

		root.SizeChanged += (control, value) => SizeChanged();
	}

	void SizeChanged()
	{
		if (currentScreen != null) currentScreen.SizeChanged();
	}

	public void AddScreen(Views.BaseScreen screen)
	{
		list.Add(screen);
		screen.manager = this;
		screen.Disable();
	}

	public void RemoveScreen()
	{
		firstUpdate = true;
		if (currentScreen != null)
		{
			currentScreen.Disable();
			currentScreen.DeInit();
			Main.root.StopAllCoroutines();
            currentScreen = null;
		}
	}

	public void ShowScreen(Views.BaseScreen screen)
	{
		RemoveScreen();
		EnableScreen(screen);
	}

	public void ShowScreen(System.Func<Views.BaseScreen> createScreen)
	{
		RemoveScreen();
		// The factory runs after the old screen's DeInit, so a new screen is never built while the
		// old one is still active.
		var screen = createScreen();
		EnableScreen(screen);
	}

	private void EnableScreen(Views.BaseScreen screen)
	{
		currentScreen = screen;
		screen.Enable();
		screen.PositionContainer();
		screen.LogView();

		Helpers.GUIConfig(_root);
	}

	public T GetScreen<T>() where T : Views.BaseScreen
	{
		foreach (var screen in list)
			if (screen is T)
				return (T)screen;

		// Screens passed only to ShowScreen are never added to the list, so looking one up by type
		// throws here.
		throw new System.Exception("This screen was not created");
	}

	public void Update()
	{
		if (currentScreen == null) return;

		if (firstUpdate)
		{
			currentScreen.FirstUpdate();
			firstUpdate = false;
			_loading.SetActive(false);
		}

		currentScreen.Update();

		if (Input.GetKeyDown(KeyCode.Escape)) currentScreen.ExecuteBackClick();
	}

	public void FixedUpdate()
	{
		if (currentScreen == null) return;
		currentScreen.FixedUpdate();
	}

	public void ShowLoading()
	{
		_loading.SetActive(true);
	}
}
