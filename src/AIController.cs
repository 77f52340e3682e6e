using UnityEngine;

/// <summary>
/// Drives the opponent: it shifts up delay seconds after its car can change gear, the launch
/// included, until the last gear.
/// </summary>
public class AIController : MonoBehaviour
{
	public float delay;
	CarLogic car;
	float canChangeSince = -1;

	void Start()
	{
		car = GetComponent<CarLogic>();
	}

	void Update()
	{
		if (car.IsLastGear() || !car.CanChangeGear()) {
			canChangeSince = -1;
			return;
		}
		if (canChangeSince < 0) {
			canChangeSince = Time.time;
		}
		if (Time.time - canChangeSince >= delay) {
			car.GearUp();
			canChangeSince = -1;
		}
	}
}
