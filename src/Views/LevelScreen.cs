/*
 * Shows a paged grid of level buttons. The constructor creates Main.levelsPerPage buttons once,
 * and RefreshPage relabels and restyles them for currentPage. Each button's name holds its 1-based
 * level number, which the click handler parses and passes to onLevelSelect. Levels at or above the
 * saved "Levels" count are dimmed and their labels hidden, and the last page gets a golden title
 * and tint. Init sets the select callback and draws the first page.
 */
namespace Views
{
	using System.Collections.Generic;
	using UnityEngine;

	public class LevelScreen : BaseScreen
	{
		GameObject barn;
		List<dfPanel> buttons = new List<dfPanel>();
		System.Action<int> onLevelSelect;
		int currentPage = 0;
		dfControl prevButton;
		dfControl nextButton;
		dfLabel title;

		public LevelScreen() : base("LevelScreen")
		{
			dfPanel panel = container.Find<dfPanel>("Panel");

			prevButton = container.Find("Prev Car");
			nextButton = container.Find("Next Car");
			title = container.Find<dfLabel>("Challenges");

			prevButton.Click += (control, _) => {
				currentPage--;
				RefreshPage();
			};
			nextButton.Click += (control, _) => {
				currentPage++;
				RefreshPage();
			};

			Helpers.trackGuiClick(prevButton);
			Helpers.trackGuiClick(nextButton);

			for (int number = 1; number <= Main.levelsPerPage; number++) {
				var buttonGO = ResourceLoader.Instantiate("Views/Button", panel.gameObject);
				var button = buttonGO.GetComponent<dfPanel>();
				button.BackgroundSprite = "challange" + number;
				button.Find<dfLabel>("Label").Text = number.ToString();
				button.zindex = number;
				// These first-page values are overwritten by RefreshPage, which Init calls.
				button.name = number.ToString();
				button.Click += (control, _) => {
					// Reads the level from the button name rather than the loop variable, so it
					// stays correct after RefreshPage renames the buttons.
					onLevelSelect(int.Parse(control.name));
				};

				buttons.Add(button);
				Helpers.trackGuiClick(button);
			}
		}

		void RefreshPage()
		{
			if (currentPage < 0) currentPage = 0;
			// With Tracks.Total 24 and levelsPerPage 8, maxPage is 24/8-1 = 2, so pages 0 to 2
			// exist; integer division leaves out any partial last page.
			int maxPage = Tracks.Total / Main.levelsPerPage - 1;
			if (currentPage > maxPage) currentPage = maxPage;

			prevButton.Opacity = currentPage == 0 ? 0.4f : 1f;
			nextButton.Opacity = currentPage == maxPage ? 0.4f : 1f;

			int levels = PlayerPrefs.GetInt("Levels", 1);

			if (currentPage == maxPage) {
				title.Text = "GOLDEN CHALLENGES";
				title.Color = new Color32(255, 255, 70, 255);
			} else {
				title.Text = "CHALLENGES";
				title.Color = Color.white;
			}

			for (int number = 0; number < Main.levelsPerPage; number++) {
				// On page 2 with 8 buttons per page, slot 3 gives index 3+16 = 19 and is labelled
				// "20".
				int index = number + Main.levelsPerPage * currentPage;
				buttons[number].Find<dfLabel>("Label").Text = (index + 1).ToString();
				buttons[number].name = (index + 1).ToString();
                // Mathf.Abs makes a negative Model entry use the same sprite as its positive
                // value.
                buttons[number].BackgroundSprite = "challange" + Mathf.Abs(Tracks.Model[index]);
				
				if (currentPage == maxPage) {
					buttons[number].BackgroundColor = new Color32(255, 255, 0, 255);
				} else {
					buttons[number].BackgroundColor = Color.white;
				}

				// Index is 0-based, so with Levels = 3, levels 1 to 3 are bright; the default of 1
				// leaves only level 1 bright.
				if (index < levels) {
					buttons[number].Opacity = 1.0f;
					buttons[number].Find("Label").enabled = true;
				} else {
					buttons[number].Opacity = 0.4f;
					buttons[number].Find("Label").enabled = false;
				}
			}
		}

		public BaseScreen Init(System.Action onBack, System.Action<int> onLevelSelect)
		{
			BackClick = onBack;
			this.onLevelSelect = onLevelSelect;
			RefreshPage();

			Settings.RenderSettingsBarn();
			Application.LoadLevel("Start");

			return this;
		}

		public override void DeInit()
		{
			Object.Destroy(barn);
		}
	}
}
