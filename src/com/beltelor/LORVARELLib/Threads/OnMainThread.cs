using System;
using System.Collections.Concurrent;
using System.Threading;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Threads {
  /// <summary>Runs actions on the engine's main thread; init must first run on that thread.</summary>
  public static class OnMainThread {
    class Host : MonoBehaviour {
      void Update() {
        while (queue.TryDequeue(out var action)) {
          try { action(); }
          catch (Exception e) { Log.error("OnMainThread action failed: " + e); }
        }
      }
    }

    static readonly ConcurrentQueue<Act> queue = new ConcurrentQueue<Act>();
    static Host host;
    static int mainThreadId = -1;

    public static bool isMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;

    public static void init() {
      mainThreadId = Thread.CurrentThread.ManagedThreadId;
      if (!host) {
        var go = new GameObject("OnMainThread");
        UnityEngine.Object.DontDestroyOnLoad(go);
        host = go.AddComponent<Host>();
      }
    }

    /// <summary>At once when called on the main thread, else on the next frame's Update.</summary>
    public static void run(Act action) {
      if (isMainThread) action();
      else queue.Enqueue(action);
    }
  }
}
