/*
 * Base for the game's UI screens: the constructor clones the prefab at "Views/<containerName>",
 * adds it to the shared root control, stretches it over the root and points any child named "Back"
 * at ExecuteBackClick. Subclasses fill in the empty lifecycle hooks and set BackClick. Enable
 * shows or hides the ad banner from a configured list of screen names. DialogBox opens one modal
 * at a time, and while it is open the back action closes the dialog instead of calling BackClick.
 */
namespace Views
{
	using com.beltelor.LORVARELGame;
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;

	public abstract class BaseScreen
	{
		public string containerName;
		protected string nameSuffix;
		public System.Action BackClick = null;
		public dfControl root;
		public ScreenManager manager;

		/// <summary>
		/// Static, so each screen sees the banner state left by the previous one; showBanner and
		/// hideBanner are called only when this flag says the state changes.
		/// </summary>
		private static bool bannerIsShowing = false;
		private IList<string> hideBannerOnScreens = new List<string>();

		private bool dialogActive;

		protected BaseScreen (string containerName)
		{
			this.containerName = containerName;
			this.root = Main.root;

			this.routines = new GameObject ("Routines").AddComponent<Routines> ();

			this._container = ((GameObject)GameObject.Instantiate (Resources.Load<GameObject> ("Views/" + containerName))).GetComponent<dfPanel> ();
			this._container.name = containerName;

			this.root.AddControl (this.container);
			this.PositionContainer ();

			// Set "Back" button to execute BackClick
			dfControl backButton = this.container.Find<dfControl>("Back");

			if (backButton != null) {
				backButton.Click += delegate(dfControl dfControl, dfMouseEventArgs args) {
					ExecuteBackClick();
				};
			}
		}
		
		public void PositionContainer ()
		{
			container.RelativePosition = Vector2.zero;
			container.Size = new Vector2 (root.Width, root.Height);
		}

		public void LogView ()
		{
			string viewName = GetFullName ();
			Debug.Log (viewName);
			LORVARELGame.instance.analytics.AppView (viewName);
		}
		
		/// <summary>
		/// Strips "Screen", puts a space before each run of capitals, trims, then appends
		/// nameSuffix. E.g. "GameScreen" with suffix "3" becomes "Game", then "Game 3".
		/// </summary>
		public string GetFullName ()
		{
			string name = containerName;
			name = name.Replace ("Screen", string.Empty);
			name = System.Text.RegularExpressions.Regex.Replace (name, "([A-Z]+)", " $1").Trim ();
			if (nameSuffix != null) {
				name += " " + nameSuffix;
			}
			return name;
		}

		#region Abstract functions
		
		public dfPanel container {
			get {
				return _container;
			}
		}
		protected Routines routines;
		private readonly dfPanel _container;

		public virtual void Update ()
		{
		}

		public virtual void FirstUpdate ()
		{
		}

		public virtual void FixedUpdate ()
		{
		}

		public virtual void DeInit ()
		{
		}

		public virtual void SizeChanged ()
		{
		}

		public void Disable() {
			_container.gameObject.SetActive (false);
			if (routines != null) {
				routines.StopAll ();
			}
		}

		/// <summary>
		/// Once configuration is available, each string list found under
		/// "game.hide-banner-on-screens" replaces hideBannerOnScreens. Then, once ads are
		/// available, the banner is hidden if this container is listed and shown otherwise; with no
		/// list, every screen shows it.
		/// </summary>
		public void Enable() {
			_container.gameObject.SetActive (true);
			LORVARELGame.instance.configuration.onSuccess (delegate(LORVARELConfig cfg) {
				cfg.underlying.optStringList ("game.hide-banner-on-screens").each (a => hideBannerOnScreens = a);
				LORVARELGame.instance.ads.onSuccess (delegate(LORVARELAds ads) {
					if (hideBannerOnScreens.Any (a => a == containerName)) {
						if (bannerIsShowing) {
							ads.hideBanner ();
							bannerIsShowing = false;
						}
					} else if (!bannerIsShowing) {
						ads.showBanner ();
						bannerIsShowing = true;
					}
				});
			});
		}

		#endregion

		#region General

		public System.Action dialogNo = null;
		private bool cantCancel = false;

		/// <summary>
		/// With a dialog open, back closes it through dialogNo, or does nothing if the dialog was
		/// opened with cantCancel; otherwise the screen's BackClick runs.
		/// </summary>
		public void ExecuteBackClick ()
		{ 
			if (dialogActive) {
				if (!cantCancel) {
					dialogNo ();
				}
			} else {
				BackClick ();
			}
		}

		/// <summary>
		/// A call while another dialog is open is ignored, callbacks included. The modal sits at
		/// z-index 1000 over the whole root. Yes destroys the modal before calling onYes; if onYes
		/// is null, Yes gets no handler.
		/// </summary>
		public void DialogBox (string text, System.Action onYes = null, System.Action onNo = null, string yesText = "Yes", string noText = "No", bool cantCancel = false)
		{
			if (dialogActive) {
				return;
			}
			
			this.cantCancel = cantCancel;

			dfPanel modal = (dfPanel)GameObject.Instantiate (Resources.Load<dfPanel>("Views/Dialog"));
			modal.zindex = 1000;
			root.AddControl (modal);
			modal.RelativePosition = Vector2.zero;
			modal.Size = new Vector2 (root.Width, root.Height);
			modal.Find<dfLabel>("Text").Text = text;
			
			dfButton yes = modal.Find<dfButton>("Yes");
			dfButton no = modal.Find<dfButton>("No");
			
			yes.Text = yesText;
			no.Text = noText;
			
			if (onYes != null) {
				yes.Click += delegate(dfControl dfControl, dfMouseEventArgs args) {
					dialogActive = false;
					GameObject.Destroy(modal.gameObject);
					onYes();
				};
			}

			dfPanel bg = modal.Find<dfPanel> ("Background");
			yes.Text = yesText;
			no.Text = noText;

			// Assigned even for dialogs that can't be cancelled, because it is the closing path
			// that ExecuteBackClick uses.
			dialogNo = delegate() {
				dialogActive = false;
				GameObject.Destroy (modal.gameObject);
				if (onNo != null) {
					onNo ();
				}
			};

			// Only cancellable dialogs wire No and the background; otherwise Yes is the only way
			// out.
			if (!cantCancel) {
				no.Click += delegate(dfControl dfControl, dfMouseEventArgs args) {
					dialogNo ();
				};

				bg.Click += delegate(dfControl dfControl, dfMouseEventArgs args) {
					dialogNo ();
				};
			}
			
			dialogActive = true;
		}

		#endregion
	}
}
