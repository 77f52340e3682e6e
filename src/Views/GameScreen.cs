/*
 * Race screen for one level against one AI car. Init records level, car and callbacks, resets the
 * HUD and loads scene "Level_<n>". FirstUpdate then spawns both cars on the track loft, adds the
 * camera and starts Routine. Routine plays an intro camera and a 3-2-1 countdown, then runs the
 * per-frame gear-shift loop until finished is set. Update refreshes speed, place, gear and camera
 * distance each frame. When the player's CarLogic reports the last lap, Finished ends the loop,
 * shows the result panel and calls onComplete with the time and whether the AI had not finished
 * first.
 */
namespace Views
{
	using com.beltelor.LORVARELGame;
	using UnityEngine;
	using System.Collections;
	
	public class GameScreen : BaseScreen
	{
		System.Action onPlay;
		
		GameObject carGO;
		MegaShape shape;
		AutoCam autoCam;
		
		int totalLaps = 0, currentLap = 0;
		
		dfControl goButton;
		dfControl finishedPanel;
		System.Action<int, bool> onComplete;
		System.Action onRestart;
		System.Action onNext;
		
		float startTime = 0;
		
		dfLabel timeLabel;
		dfLabel completedLabel;
		dfControl rightPanel;
		dfControl leftPanel;
		MegaWalkLoftSmooth walk;
        dfLabel speedLabel;
        dfLabel counterLabel;

		float initialOffset = 0.7f;

        CarLogic playerCarLogic;
        GameObject aiCarGO;
        CarLogic aiCarLogic;
        int level;
		bool aiFinished;

		dfControl nextButton;
		dfLabel placeLabel;
		int car;
		dfLabel gearLabel;
		dfControl gearPanel;
		dfSprite gearStatus;

		GameObject carCamera;
		Transform cam;

		bool reverse = false;
		bool finished;
		dfLabel changeGearLabel;
		dfLabel changeGearArrow;

		const float TOLERANCE = 0.000001f;
		const string GEAR_STATUS_EARLY = "gear_status_early";
		const string GEAR_STATUS_PERFECT = "gear_status_perfect";
		const string GEAR_STATUS_LATE = "gear_status_late";

		dfControl rpmPanel;
		dfSprite rpmLine;
		dfSprite rpmLineGreen;
		dfSprite rpmLineRed;
		dfSprite rpmArrow;

		dfSprite statusText;

		public GameScreen () : base ("GameScreen")
		{
			goButton = container.Find ("Go");
			finishedPanel = container.Find ("Finished Panel");
			nextButton = finishedPanel.Find ("Next");
			dfControl replayButton = finishedPanel.Find ("Replay");

			nextButton.Click += delegate(dfControl control, dfMouseEventArgs @event) {
				onNext ();
			};

			replayButton.Click += delegate(dfControl control, dfMouseEventArgs @event) {
				onRestart ();
			};

			timeLabel = container.Find<dfLabel> ("Time");
			completedLabel = container.Find<dfLabel> ("Completed Label");
			rightPanel = container.Find ("Right Panel");
			leftPanel = container.Find ("Left Panel");
			gearPanel = container.Find ("Gear Panel");
			speedLabel = rightPanel.Find<dfLabel> ("Speed");
			placeLabel = leftPanel.Find<dfLabel> ("Place");
			counterLabel = container.Find<dfLabel> ("Counter");
			gearLabel = container.Find<dfLabel> ("Gear");
			changeGearLabel = container.Find<dfLabel> ("Change Gear");
			changeGearArrow = container.Find<dfLabel> ("Arrow");
			gearStatus = container.Find<dfSprite> ("Gear Status");

			container.Find ("Back 2").Click += delegate(dfControl control, dfMouseEventArgs @event) {
				BackClick ();
			};

			rpmPanel = container.Find ("Rpm Panel");
			rpmLine = rpmPanel.Find<dfSprite> ("Rpm Line");
			rpmLineGreen = rpmPanel.Find<dfSprite> ("Rpm Line Green");
			rpmLineRed = rpmPanel.Find<dfSprite> ("Rpm Line Red");
			rpmArrow = rpmPanel.Find<dfSprite> ("Rpm Arrow");
			statusText = container.Find<dfSprite> ("Status Text");

			Helpers.trackGuiClick (goButton);
			Helpers.trackGuiClick (finishedPanel);
			Helpers.trackGuiClick (nextButton);
			Helpers.trackGuiClick (replayButton);
			Helpers.trackGuiClick (timeLabel);
			Helpers.trackGuiClick (completedLabel);
			Helpers.trackGuiClick (leftPanel);
			Helpers.trackGuiClick (rightPanel);
			Helpers.trackGuiClick (gearPanel);
			Helpers.trackGuiClick (speedLabel);
			Helpers.trackGuiClick (placeLabel);
			Helpers.trackGuiClick (gearLabel);
			Helpers.trackGuiClick (gearStatus);
			Helpers.trackGuiClick (container.Find ("Back"));
			Helpers.trackGuiClick (container.Find ("Back 2"));
		}

		/// <summary>
		/// The intro camera is spawned on the player car and runs for 2.5 s with the car camera
		/// off. Then the countdown steps once per second, playing a sound and vibrating at each
		/// step.
		/// </summary>
		IEnumerator Routine ()
		{
			finished = false;

			goButton.Opacity = 0.5f;
			counterLabel.Text = string.Empty;
			changeGearLabel.enabled = false;

			yield return null;
			GameObject animCamera = ResourceLoader.Instantiate("Prefabs/Animated Camera", carGO, false);
			carCamera.SetActive(false);
			yield return new WaitForSeconds(2.5f);
			GameObject.Destroy(animCamera);
			carCamera.SetActive(true);

			rpmPanel.enabled = true;
			moveRpmArrow(0);
			yield return new WaitForSeconds (0.2f);

			Sounds.PlaySound(Sounds.AUDIO_COUNTDOWN);
			AndroidVibrator.instance.vibrate(100);
			counterLabel.Text = "3";
			yield return new WaitForSeconds (1f);
			Sounds.PlaySound(Sounds.AUDIO_COUNTDOWN);
			AndroidVibrator.instance.vibrate(100);
			counterLabel.Text = "2";
			yield return new WaitForSeconds (1f);
			Sounds.PlaySound(Sounds.AUDIO_COUNTDOWN);
			AndroidVibrator.instance.vibrate(100);
			counterLabel.Text = "1";
			yield return new WaitForSeconds (1f);
			Sounds.PlaySound(Sounds.AUDIO_COUNTDOWN);
			AndroidVibrator.instance.vibrate(300);
			counterLabel.Text = "Go!";
			routines.RunAfter (1f, delegate() {
				counterLabel.Text = string.Empty;
			});

			// The AI car gets its controller only after "Go!", with a delay read per level from
			// Tracks.Delay (level is 1-based).
			aiCarGO.AddComponent<AIController>().delay = Tracks.Delay[level - 1];

			// lastGearStatus is when the status text was last triggered, and the text stays
			// visible for 0.5 s after it. lastCantChangeGear is the last frame spent in the
			// "early" state.
			float lastGearStatus = 0;
			float lastCantChangeGear = Time.time;
			bool showingTooSlow = false;
			statusText.SpriteName = string.Empty;

			System.Action<string> setStatusText = delegate(string name) {
				statusText.SpriteName = name;
				statusText.enabled = true;
				statusText.Size = statusText.SpriteInfo.sizeInPixels * 1.2f;
			};

			Transform goButtonTransform = goButton.transform;

			// Each frame falls into one of three states: a shift is allowed, rpm is above 0.65 but
			// a shift isn't allowed yet ("early"), or neither. Once the last gear is reached, only
			// the third state applies.
			while(!finished) {
				moveRpmArrow(this.playerCarLogic.GetRpmPortion());
				statusText.enabled = Time.time - lastGearStatus < 0.5f;
				if (playerCarLogic.CanChangeGear() && !playerCarLogic.IsLastGear()) {
					goButton.Opacity = 1f;
					// Measured from the last "early" frame. For example, entering the window at t
					// = 10.0 gives "perfect" until 10.5, then "late" blinking at 1 Hz. After 13.0
					// the change-gear hint appears, blinking every 0.25 s, and the analytics
					// warning fires once until the next shift.
					if (Time.time - lastCantChangeGear > 3) {
						if (!showingTooSlow) {
							showingTooSlow = true;
							LORVARELGame.instance.analytics.Event("Level", level.ToString(), "Change gear warning");
						}
						changeGearLabel.enabled = true;
						changeGearArrow.enabled = Mathf.FloorToInt(Time.time * 4) % 2 == 0;
						goButtonTransform.localScale = Mathf.FloorToInt(Time.time * 4) % 2 == 0 ? Vector3.one * 1.1f : Vector3.one;
					} else {
						changeGearLabel.enabled = false;
						changeGearArrow.enabled = false;
					}
					if (Time.time - lastCantChangeGear < 0.5f) {
						gearStatus.enabled = true;
						gearStatus.SpriteName = GEAR_STATUS_PERFECT;
					} else {
						gearStatus.enabled = Mathf.FloorToInt(Time.time * 2) % 2 == 0;
						gearStatus.SpriteName = GEAR_STATUS_LATE;
					}
					if (ButtonDown()) {
						showingTooSlow = false;
						playerCarLogic.GearUp();
						if (gearStatus.SpriteName == GEAR_STATUS_PERFECT) {
							setStatusText("perfect");
							AndroidVibrator.instance.vibrate(110);
						} else {
							setStatusText("late");
							AndroidVibrator.instance.vibrate(50);
						}
						// Shifting into gear 1 leaves lastGearStatus unchanged, so the next
						// frame's 0.5 s check hides that status text again.
						if (playerCarLogic.gear != 1) {
							lastGearStatus = Time.time;
						}
						// A zero fill hides the green shift zone once no higher gear exists.
						if (playerCarLogic.IsLastGear()) {
							rpmLineGreen.FillAmount = 0;
						}
						goButtonTransform.localScale = Vector3.one;
					}
				} else if (playerCarLogic.GetRpmPortion() > 0.65f && !playerCarLogic.IsLastGear()) {
					changeGearLabel.enabled = false;
					changeGearArrow.enabled = false;
					goButton.Opacity = 1f;
					lastCantChangeGear = Time.time;

					gearStatus.enabled = true;
					gearStatus.SpriteName = GEAR_STATUS_EARLY;

					if (ButtonDown()) {
						if (playerCarLogic.GetRpmPortion() > 0.75f) {
							setStatusText("good");
							AndroidVibrator.instance.vibrate(50);
						} else {
							setStatusText("early");
							AndroidVibrator.instance.vibrate(new long[] {0, 10, 10, 10, 10, 10, 10, 10, 10, 10}, -1);
						}
						lastGearStatus = Time.time;
						playerCarLogic.GearUp();
						if (playerCarLogic.IsLastGear()) {
							rpmLineGreen.FillAmount = 0;
						}
					}
				} else {
					changeGearLabel.enabled = false;
					changeGearArrow.enabled = false;
					goButton.Opacity = 0.5f;
					gearStatus.SpriteName = string.Empty;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Puts the arrow at the line's level for the given rpm portion. E.g. line at y 0, height
		/// 200, arrow height 20 and portion 0.25 give y = 0 - 200 × 0.75 + 10 = -140.
		/// </summary>
		void moveRpmArrow (float portion)
		{
			float new_y = rpmLine.Position.y - rpmLine.Height * (1 - portion) + rpmArrow.Height / 2;
			rpmArrow.Position = new Vector3 (rpmArrow.Position.x, new_y);
		}

        /// <summary>
        /// level is 1-based and indexes Tracks.Model. Both green and red fills are reset here
        /// because Routine zeroes the green one at the last gear.
        /// </summary>
        public BaseScreen Init (int level, int car, System.Action onBack, System.Action<int, bool> onComplete, System.Action onRestart, System.Action onNext)
		{
			LORVARELGame.instance.analytics.Event("Level", level.ToString(), "Started");
			this.nameSuffix = level.ToString ();
			this.BackClick = onBack;
			this.onComplete = onComplete;
			this.onRestart = onRestart;
			this.onNext = onNext;
		    this.reverse = false;
			// The sign of the model entry selects direction. E.g. -3 loads "Level_3" with reverse
			// set, and later FirstUpdate reverses the loft path.
			int seqNumber = System.Math.Abs(Tracks.Model[level - 1]);
			reverse = Tracks.Model[level - 1] < 0;

			this.level = level;
			this.car = car;

			rightPanel.enabled = true;
			leftPanel.enabled = true;
			gearPanel.enabled = true;
			goButton.enabled = true;
			rpmPanel.enabled = false;
			finishedPanel.enabled = false;
			gearStatus.enabled = false;
			changeGearLabel.enabled = false;
			changeGearArrow.enabled = false;
			statusText.enabled = false;
			rpmLineGreen.FillAmount = 0.2f;
			rpmLineRed.FillAmount = 0.175f;

			// The loading view is shown before the level scene starts loading.
			manager.ShowLoading ();

			Application.LoadLevel ("Level_" + seqNumber);
			return this;
		}
		
		/// <summary>
		/// Runs once the level scene exists, since it looks up the "Track" tag and the
		/// MegaShapeLoft there.
		/// </summary>
		public override void FirstUpdate ()
		{
			startTime = Time.time;

			aiFinished = false;

			var processCar = new System.Action<GameObject>(delegate(GameObject carObj) {
				// Each car gets a "Car Shadow" child at local height 1.8 and unit scale.
				GameObject shadow = ResourceLoader.Instantiate("Prefabs/Car Shadow", carObj, false);
				shadow.transform.localPosition = new Vector3(0, 1.8f, 0f);
				shadow.transform.localScale = Vector3.one;
			});

			carGO = (GameObject)GameObject.Instantiate(Main.cars[car]);
			carGO.transform.localScale = Vector3.one * 0.63f;
			processCar(carGO);

			aiCarGO = (GameObject)GameObject.Instantiate(Main.cars[level % CarScreen.NORMAL_CARS]);
			aiCarGO.transform.localScale = Vector3.one * 0.63f;
			processCar(aiCarGO);

            // The MeshCollider added to the track object is shared by both CarLogic instances.
            GameObject track = GameObject.FindGameObjectWithTag("Track");
            MeshCollider meshCollider =  track.AddComponent<MeshCollider>();

			MegaShapeLoft loft = GameObject.FindObjectOfType<MegaShapeLoft>();
			loft.renderer.enabled = false;

			shape = loft.Layers [0].layerPath;
			if (reverse) {
				shape.Reverse(0);
			}

			this.playerCarLogic = carGO.AddComponent<CarLogic>();
			this.playerCarLogic.loft = GameObject.FindObjectOfType<MegaShapeLoft>();
			this.playerCarLogic.alpha = 0.624f;
			this.playerCarLogic.Finished = LapCompleted;
			this.playerCarLogic.meshCollider = meshCollider;
			this.playerCarLogic.Start();

			this.aiCarLogic = aiCarGO.AddComponent<CarLogic>();
			this.aiCarLogic.loft = GameObject.FindObjectOfType<MegaShapeLoft>();
			this.aiCarLogic.alpha = 0.564f;
			// The AI only raises a flag. Finished reads it to decide the result, so an AI
			// finishing first makes the player lose.
			this.aiCarLogic.Finished = delegate() {
				aiFinished = true;
			};
			this.aiCarLogic.meshCollider = meshCollider;

			carCamera = ResourceLoader.Instantiate("Prefabs/Car Camera");
			cam = carCamera.GetComponentInChildren<Camera>().transform;
			autoCam = carCamera.GetComponent<AutoCam>();
			autoCam.SetTarget(carGO.transform);

			// With a single lap, the first LapCompleted call ends the race.
			totalLaps = 1;
			currentLap = 1;

			// Two finish smoke effects are placed at 80% of the path length, with 0.5 and 0.7 as
			// the second argument.
			ResourceLoader.Instantiate ("Prefabs/finish_smoke_final", playerCarLogic.GetPosDist (0.8f * playerCarLogic.length, 0.5f), Quaternion.identity);
			ResourceLoader.Instantiate ("Prefabs/finish_smoke_final", playerCarLogic.GetPosDist (0.8f * playerCarLogic.length, 0.7f), Quaternion.identity);

			// Makes accelerometer and gyro readings follow screen orientation.
			Input.compensateSensors = true;

			routines.Coroutine (
				Routine ()
			);

		}
		
		/// <summary>
		/// currentLap passes totalLaps exactly once, so Finished runs only on the first completion
		/// past the final lap and later calls do nothing.
		/// </summary>
		void LapCompleted ()
		{
			if (currentLap < totalLaps) {
				currentLap++;
			} else if (currentLap == totalLaps) {
				currentLap++;
				Finished ();
			}
		}

		#region Functions
		
		/// <summary>
		/// Setting finished ends Routine's loop on its next pass, and clearing the camera target
		/// stops it following the car.
		/// </summary>
		public void Finished ()
		{
			finished = true;
			autoCam.SetTarget(null);
			rightPanel.enabled = false;
			leftPanel.enabled = false;
			gearPanel.enabled = false;
			rpmPanel.enabled = false;
			goButton.enabled = false;
			gearStatus.enabled = false;
			
			finishedPanel.enabled = true;
		    // Elapsed time in hundredths of a second. E.g. 12.347 s gives 1235, shown as "Time
		    // 12:35s".
		    int time = Mathf.RoundToInt((Time.time - startTime) * 100);
			bool won = !aiFinished;

			LORVARELGame.instance.analytics.Event("Level", level.ToString(), "Finished");
			if (won) {
				Sounds.PlaySound(Sounds.AUDIO_WIN);
				LORVARELGame.instance.analytics.Event("Level", level.ToString(), "Won");
			} else {
				Sounds.PlaySound(Sounds.AUDIO_LOSE);
				LORVARELGame.instance.analytics.Event("Level", level.ToString(), "Lost");
			}
			
			timeLabel.Text = string.Format ("Time  {0}:{1:D2}s", time / 100, time % 100);
			completedLabel.Text = string.Format (won ? "You win!" : "You lose");
			// Next is offered only after a win, while Replay stays available.
			nextButton.enabled = won;
			
			onComplete (time, won);
		}
		
		public override void DeInit ()
		{
		}
		
		public override void FixedUpdate ()
		{
		}

		public override void Update ()
		{
            // Speed is rounded and clamped at 0. Equal distances count as first place.
            speedLabel.Text = "SPEED\n" + System.Math.Max(0, Mathf.RoundToInt(playerCarLogic.speed));
            if (playerCarLogic.GetDistance() >= aiCarLogic.GetDistance()) {
				placeLabel.Text = "1st";
            }
            else {
				placeLabel.Text = "2nd";
            }
			gearLabel.Text = playerCarLogic.gear.ToString();
			// The camera pulls back as speed grows: speed 0 gives z = -0.8, and speed 200 gives
			// -0.8 × 1.5 = -1.2.
			cam.localPosition = new Vector3(0, 0, -0.8f * (Mathf.Max(0, playerCarLogic.speed / 100) * 0.25f + 1));
		}

		static System.Action<GameObject> lu;

		/// <summary>
		/// True only in the frame the primary button or touch goes down on the right half of the
		/// screen; e.g. width 1280 needs x &gt; 640.
		/// </summary>
		private bool ButtonDown() {
			if (Input.GetMouseButtonDown (0)) {
				if (Input.mousePosition.x > Screen.width / 2) {
					return true;
				}
			}
			return false;
		}
		#endregion
		
	}
}
