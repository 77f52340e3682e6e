using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>Runs coroutines on a host object that survives level loads.</summary>
  public static class ASync {
    class Host : MonoBehaviour {}
    static Host host;

    static Host behaviour {
      get {
        if (!host) {
          var go = new GameObject("ASync");
          UnityEngine.Object.DontDestroyOnLoad(go);
          host = go.AddComponent<Host>();
        }
        return host;
      }
    }

    public static Coroutine StartCoroutine(IEnumerator coroutine) => behaviour.StartCoroutine(coroutine);

    /// <summary>Runs action after the given game (scaled) seconds.</summary>
    public static Coroutine WithDelay(float seconds, Act action) => StartCoroutine(delayed(seconds, action));

    static IEnumerator delayed(float seconds, Act action) {
      yield return new WaitForSeconds(seconds);
      action();
    }
  }
}
