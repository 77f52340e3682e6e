/*
 * Attaches a free-fly debug camera to this object, toggled by F12. Turning it on copies the pose
 * of the current main camera, disables that camera, and enables this camera and its
 * SimpleSmoothMouseLook. Turning it off restores the saved camera. While on, each frame moves the
 * object with W/S, A/D and E/Q. Holding Shift or Control scales the speed for as long as the key
 * is held.
 */
using UnityEngine;

class DebugCamera : MonoBehaviour {
	private bool isEnabled;
	private Camera original;
	private Camera thisCamera;
	private SimpleSmoothMouseLook ssml;
	float flySpeed = 0.5f;
	float accelerationAmount = 1f;
	float accelerationRatio = 5f;
	float slowDownRatio = 0.3f;
	/// <summary>
	/// Realtime clock reading from the last enabled frame, used when Time.deltaTime is near zero.
	/// </summary>
	float realTime;

	void Start() {
		ssml = GetComponent<SimpleSmoothMouseLook>();
		thisCamera = GetComponent<Camera>();
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.F12)) {
			switchCamera();
		}
		if (!isEnabled) return;
		float deltaTime = Time.deltaTime;
		// When the game is paused (time scale zero) deltaTime is about zero, so the elapsed real
		// time is used instead and the camera can still fly.
		if (deltaTime < 0.000001f) deltaTime = Time.realtimeSinceStartup - realTime;
		realTime = Time.realtimeSinceStartup;

		// Press multiplies and release divides by the same ratio, so speed returns to its base.
		// With both held: 0.5 * 5 * 0.3 = 0.75.
		if (Input.GetKeyDown (KeyCode.LeftShift) || Input.GetKeyDown (KeyCode.RightShift)) {
				flySpeed *= accelerationRatio;
		}
		if (Input.GetKeyUp (KeyCode.LeftShift) || Input.GetKeyUp (KeyCode.RightShift)) {
			flySpeed /= accelerationRatio;
		}

		if (Input.GetKeyDown (KeyCode.LeftControl) || Input.GetKeyDown (KeyCode.RightControl)) {
			flySpeed *= slowDownRatio;
		}
		if (Input.GetKeyUp (KeyCode.LeftControl) || Input.GetKeyUp (KeyCode.RightControl)) {
			flySpeed /= slowDownRatio;
		}

		transform.Translate(Vector3.forward * flySpeed * fakeAxis(KeyCode.S, KeyCode.W) * deltaTime);
		transform.Translate(Vector3.right   * flySpeed * fakeAxis(KeyCode.A, KeyCode.D) * deltaTime);

		if (Input.GetKey(KeyCode.E)) {
			transform.Translate(Vector3.up * flySpeed * deltaTime);
		} else if (Input.GetKey(KeyCode.Q)) {
			transform.Translate(-Vector3.up * flySpeed * deltaTime);
		}
	}

	/// <summary>
	/// Returns -1, 0 or 1; holding both keys cancels to 0.
	/// </summary>
	int fakeAxis(KeyCode a, KeyCode b) {
		return (Input.GetKey(a) ? -1 : 0) + (Input.GetKey(b) ? 1 : 0);
	}

	private void switchCamera() {
		// The main camera is looked up again on each enable, so whichever camera is main at that
		// moment is the one restored later.
		if (!isEnabled) {
			original = Camera.main;
			if (original != null) {
				transform.position = original.transform.position;
				transform.rotation = original.transform.rotation;
				original.enabled = false;
			}
			thisCamera.enabled = true;
			isEnabled = true;
			ssml.enabled = true;
		} else if (isEnabled) {
			thisCamera.enabled = false;
			if (original != null) {
				original.enabled = true;
			}
			isEnabled = false;
			ssml.enabled = false;
		}
	}
}
