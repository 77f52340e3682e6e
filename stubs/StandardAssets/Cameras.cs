// Stand-ins for the engine's stock camera assets: AutoCam follows its target; the mouse look has
// no mouse here and is only switched on and off.
using UnityEngine;

public class AutoCam : MonoBehaviour {
  public Vector3 offset = new Vector3(0, 3, -8);
  Transform target;

  public void SetTarget(Transform newTarget) { target = newTarget; }

  void LateUpdate() {
    if (target == null) return;
    transform.position = target.position + target.rotation * offset;
    transform.rotation = target.rotation;
  }
}

public class SimpleSmoothMouseLook : MonoBehaviour {}
