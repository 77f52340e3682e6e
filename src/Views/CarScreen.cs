/*
 * Car selection screen. Init stores the callbacks and loads the "Barn" scene. FirstUpdate finds
 * the barn in that scene and shows the car at selectedCarId, and Prev/Next step that id between 0
 * and Main.cars.Count - 1, rebuilding the shown car. Select either commits an unlocked car to
 * Main.selectedCarId and calls onSelect, or starts an in-app purchase for a locked premium car.
 * Unlocks live in PlayerPrefs as "car_unlocked_<id>". They are written when a purchase succeeds or
 * when billing reports an earlier purchase.
 */
namespace Views
{
	using com.beltelor.LORVARELGame;
	using UnityEngine;
	using System.Linq;
	using Store;
	using System;

	public class CarScreen : BaseScreen
	{
		/// <summary>
		/// GameScreen picks the AI car as level % NORMAL_CARS, so the AI uses ids 0 to 3; e.g.
		/// level 6 gives car 2.
		/// </summary>
		public static int NORMAL_CARS = 4;

		/// <summary>
		/// Ids that stay locked until "car_unlocked_&lt;id&gt;" is 1 in PlayerPrefs; here only id
		/// 4.
		/// </summary>
		int[] premiumCars = new int[]{
			4
		};
		GameObject barn;
		Transform carTransform;
		float rotation = 0f;
		GameObject car;
		int selectedCarId = 0;

		dfControl prevButton;
		dfControl nextButton;
		dfSprite selectButton;
		System.Action onSelect;

		Store.Data.FetchedProduct[] fetchedProducts;
		bool makingPurchase = false;

		public CarScreen () : base ("CarScreen")
		{
			prevButton = container.Find ("Prev Car");
			nextButton = container.Find ("Next Car");

			prevButton.Click += delegate(dfControl control, dfMouseEventArgs @event) {
				if (selectedCarId != 0) {
					selectedCarId--;
					ReloadCar ();
				}
			};
			
			nextButton.Click += delegate(dfControl control, dfMouseEventArgs @event) {
				if (selectedCarId != Main.cars.Count - 1) {
					selectedCarId++;
					ReloadCar ();
				}
			};

			// A quick second tap arrives as a double click, so it is forwarded to the click
			// handler to step once more.
			prevButton.DoubleClick += delegate(dfControl control, dfMouseEventArgs @event) {
				prevButton.OnClick(@event);
			};

			nextButton.DoubleClick += delegate(dfControl control, dfMouseEventArgs @event) {
				nextButton.OnClick(@event);
			};

			selectButton = container.Find<dfSprite> ("Select");
			// For a locked car this buys the fetched product whose value equals the car id.
			// Nothing happens if products haven't been fetched yet or none matches.
			selectButton.Click += delegate(dfControl control, dfMouseEventArgs @event) {
				if (IsCarLocked(selectedCarId)) {
					LORVARELGame.instance.analytics.Event("Cash buy", "Clicked Unlock", selectedCarId.ToString ());
					if (fetchedProducts != null) {
						Store.Data.FetchedProduct product = fetchedProducts.FirstOrDefault(a => a.value == selectedCarId);
						if (product != null) {
							buyClicked(product);
						}
					}
				} else {
					Main.selectedCarId = selectedCarId;
					LORVARELGame.instance.analytics.Event("Car selected", selectedCarId.ToString());
					onSelect();
				}
			};

			// Product data is requested only after billing reports it is supported.
			GoogleIABManager.billingSupportedEvent += RequestProductData;
		}

		void RequestProductData()
		{
			DataExtensions.requestProductData(Data.CARS, delegate(Data.FetchedProduct[] products) {
				this.fetchedProducts = products;

				foreach (GooglePurchase purchase in IAP.androidPurchasedItems)
				{
					if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
						// The car id is the number after the last underscore of the product id, so
						// an id ending in "_4" unlocks car 4. int.Parse throws if that part isn't
						// numeric.
						int carId = int.Parse(purchase.productId.Split('_').Last());
						PlayerPrefs.SetInt("car_unlocked_" + carId, 1);
					}
				}
			});
		}

		public BaseScreen Init (System.Action onBack, System.Action onSelect)
		{
			this.BackClick = onBack;
			this.onSelect = onSelect;

			Application.LoadLevel ("Barn");
			return this;
		}

		/// <summary>
		/// Runs after the "Barn" scene has loaded, which is why the car isn't shown from Init.
		/// </summary>
		public override void FirstUpdate ()
		{
			barn = GameObject.Find ("Barn Scene");
			carTransform = barn.transform.Find ("Car position");
			ReloadCar ();
		}

		/// <summary>
		/// Destroying the old car also removes its child copy. The arrow buttons dim to 0.4 at
		/// either end of the list, and the Select sprite switches to "unlock_button" for locked
		/// cars.
		/// </summary>
		void ReloadCar ()
		{
			if (car != null) {
				GameObject.Destroy (car);
			}
			LoadCar (selectedCarId);

			int lastCarId = Main.cars.Count - 1;

			prevButton.Opacity = selectedCarId == 0 ? 0.4f : 1f;
			nextButton.Opacity = selectedCarId == lastCarId ? 0.4f : 1f;

			if (IsCarLocked(selectedCarId)) {
				selectButton.SpriteName = "unlock_button";
			} else {
				selectButton.SpriteName = "ok_button";
			}
		}

		bool IsCarLocked(int id) {
			bool isPremium = premiumCars.Any(a => id == a);
			if (isPremium && PlayerPrefs.GetInt("car_unlocked_" + id, 0) == 0) {
				return true;
			}

			return false;
		}

		void LoadCar (int id)
		{
			car = (GameObject)GameObject.Instantiate (Main.cars [id]);
			car.transform.parent = barn.transform;
			car.transform.localScale = Vector3.one * 1.7f;
			car.transform.position = carTransform.position;

			// A second instance of the same model is parented under the first, at zero offset,
			// turned 180 degrees about the car's right axis.
			GameObject wheelsCopy = (GameObject)GameObject.Instantiate (Main.cars [id]);
			wheelsCopy.transform.parent = car.transform;
			wheelsCopy.transform.localPosition = Vector3.zero;
			wheelsCopy.transform.localScale = Vector3.one;
			wheelsCopy.transform.localRotation = Quaternion.AngleAxis (180f, car.transform.right);

			// Runs after the copy is parented, so its scripts and rigidbodies are switched off
			// too. The display model neither runs its behaviours nor moves under physics.
			foreach (MonoBehaviour comp in car.GetComponentsInChildren<MonoBehaviour>()) {
				comp.enabled = false;
			}
			foreach (Rigidbody rb in car.GetComponentsInChildren<Rigidbody>()) {
				rb.isKinematic = true;
			}

			RotateCar ();
		}

		void RotateCar ()
		{
			this.car.transform.rotation = Quaternion.Euler (0f, rotation, 0f);
		}

		public override void DeInit ()
		{
			GameObject.Destroy (barn);
		}

		public override void Update ()
		{
			// Spins 40 degrees per second: 2 s turns the car 80 degrees. rotation survives
			// ReloadCar, so a new car starts at the current angle.
			rotation += 40f * Time.deltaTime;
			RotateCar ();
		}

		void buyClicked (Data.FetchedProduct product)
		{
			// Blocks a second purchase while one is pending; the callback clears the flag on both
			// success and failure.
			if (makingPurchase) {
				return;
			}

			LORVARELGame.instance.analytics.Event("Cash buy", "Start", product.value.ToString());
			makingPurchase = true;
			IAP.purchaseNonconsumableProduct (product.id, onProductPurchase (product));
		}

		Action<bool, string> onProductPurchase (Data.FetchedProduct product)
		{
			return delegate(bool success, string error) {
				makingPurchase = false;
				if (success) {
					Debug.Log (product + " purchased");
					onProductPurchaseSuccess(product);
				} else {
					Debug.Log (product + " purchase failed: " + error);
					DialogManager.Instance.SetLabel("Back", "Back", "Back");
					DialogManager.Instance.ShowSubmitDialog("Your purchase has failed.\nPlease try again later", delegate(bool _){});
				}
			};
		}

		void onProductPurchaseSuccess (Data.FetchedProduct product)
		{
			LORVARELGame.instance.analytics.Event("Cash buy", "Success", product.value.ToString());

			int carId = product.value;
			PlayerPrefs.SetInt ("car_unlocked_" + carId, 1);
			ReloadCar ();
		}
		
	}
}
