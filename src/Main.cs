using System.Collections.Generic;
using UnityEngine;
using Views;

/// <summary>
/// The game's start: the component on the boot level's GUI root. It keeps that root (with the
/// loading overlay and the screens under it) across level loads and leads from screen to screen.
/// </summary>
public class Main : MonoBehaviour
{
	public static dfControl root;
	public static ScreenManager sm;
	public static List<GameObject> cars;
	public static int selectedCarId = 0;
	public static int levelsPerPage = 6;

	/// <summary>The store's public key; a release build sets it, none is made here.</summary>
	public static string billingKey = string.Empty;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		Settings.init();
		root = GetComponent<dfControl>();
		cars = new List<GameObject>();
		foreach (string car in Settings.Cars) {
			cars.Add(Resources.Load<GameObject>(car));
		}

		sm = new ScreenManager(root, transform.Find("Loading").gameObject);
		sm.AddScreen(new StartScreen());
		sm.AddScreen(new CarScreen());
		sm.AddScreen(new LevelScreen());
		sm.AddScreen(new GameScreen());
		IAP.init(billingKey);

		ShowStart();
	}

	void Update()
	{
		sm.Update();
	}

	void FixedUpdate()
	{
		sm.FixedUpdate();
	}

	static void ShowStart()
	{
		Sounds.PlayInBackground(Sounds.AUDIO_BACK1);
		sm.ShowScreen(delegate() {
			StartScreen start = sm.GetScreen<StartScreen>();
			start.BackClick = delegate() {
				start.DialogBox("Do you want to quit the game?", Application.Quit);
			};
			return start.Init(ShowCars);
		});
	}

	static void ShowCars()
	{
		Sounds.PlayInBackground(Sounds.AUDIO_BACK1);
		sm.ShowScreen(() => sm.GetScreen<CarScreen>().Init(ShowStart, ShowLevels));
	}

	static void ShowLevels()
	{
		Sounds.PlayInBackground(Sounds.AUDIO_BACK1);
		sm.ShowScreen(() => sm.GetScreen<LevelScreen>().Init(ShowCars, delegate(int level) {
			// Levels past the unlocked count stay shut.
			if (level <= PlayerPrefs.GetInt("Levels", 1)) {
				ShowGame(level);
			}
		}));
	}

	static void ShowGame(int level)
	{
		Sounds.PlayInBackground(Sounds.TRACKS[level % Sounds.TRACKS.Length]);
		sm.ShowScreen(() => sm.GetScreen<GameScreen>().Init(level, selectedCarId, ShowLevels,
			delegate(int time, bool won) {
				if (won && PlayerPrefs.GetInt("Levels", 1) < level + 1) {
					PlayerPrefs.SetInt("Levels", level + 1);
				}
			},
			() => ShowGame(level),
			delegate() {
				if (level < Tracks.Total) {
					ShowGame(level + 1);
				} else {
					ShowLevels();
				}
			}));
	}
}
