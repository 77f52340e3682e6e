// Stand-in helper shared by the ad SDK stand-ins: an ad or video "on screen" for a short while of
// game time, run by a coroutine host made on demand.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns {
  internal sealed class AdScreen {
    public const float Seconds = 1f;
    static Host host;

    Host ranOn;
    bool closed;

    /// <summary>True from Show until closed; false too once the world that ran it was reset.</summary>
    public bool visible => !closed && (bool) ranOn;

    public static bool IsVisible(AdScreen s) => s != null && s.visible;

    /// <summary>Puts an ad on screen; after Seconds of game time it closes and onClosed runs.</summary>
    public static AdScreen Show(Action onClosed) {
      if (!host) {
        var go = new GameObject("Ad SDK stand-in host");
        UnityEngine.Object.DontDestroyOnLoad(go);
        host = go.AddComponent<Host>();
      }
      var screen = new AdScreen { ranOn = host };
      host.StartCoroutine(screen.run(onClosed));
      return screen;
    }

    IEnumerator run(Action onClosed) {
      yield return new WaitForSeconds(Seconds);
      closed = true;
      onClosed();
    }

    internal sealed class Host : MonoBehaviour {}
  }
}
