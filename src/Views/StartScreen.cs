/*
 * Start menu whose Play button calls the callback given to Init. The "More Games" and "Rate"
 * buttons stay hidden until the game configuration loads. Once it loads, they open each configured
 * link through OpenUrl, which logs an analytics event first.
 */
using com.beltelor.LORVARELGame;

namespace Views
{
	using UnityEngine;

	public class StartScreen : BaseScreen
	{
		private System.Action onPlay;
		bool cameraMoveStarted = false;

		public StartScreen() : base("StartScreen")
		{
			container.Find<dfControl>("Play").Click += (control, _) => {
				onPlay();
			};

			System.Act<string, System.Act<LORVARELConfig>> registerLink = (name, act) => {
				var btn = container.Find(name);
				btn.IsVisible = false;
				// The click handler and visibility are set only in the success callback, so the
				// buttons stay hidden until the configuration loads.
				LORVARELGame.instance.configuration.onSuccess(cfg => {
					btn.Click += (_, __) => act(cfg);
					btn.IsVisible = true;
				});
			};
			registerLink("More Games", cfg => cfg.links.moreGames.each(OpenUrl));
			registerLink("Rate", cfg => cfg.links.rate.each(OpenUrl));
		}

		void OpenUrl(string url) {
			LORVARELGame.instance.analytics.Event("External URL", url);
			Application.OpenURL(url);
		}

		public StartScreen Init(System.Action onPlay)
		{
			this.onPlay = onPlay;
			Settings.RenderSettingsNormal();
			cameraMoveStarted = false;

			return this;
		}

		public override void DeInit()
		{
		}
	}
}
