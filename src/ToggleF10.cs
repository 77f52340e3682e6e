/*
 * Pressing F10 switches the target object's active state on or off.
 */
using UnityEngine;

public class ToggleF10 : MonoBehaviour {
	public GameObject target;
	
	private void Update() {
		if (Input.GetKeyDown(KeyCode.F10)) {
			target.SetActive(!target.activeSelf);
		}
	}
}
