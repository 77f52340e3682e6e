/*
 * A small push-based event system. Subject calls its subscribed callbacks on each push. map and
 * changedValues return observables that subscribe to their source anew for each subscriber, so
 * every subscriber gets its own chain and changedValues keeps its own last value per subscriber.
 * everyFrame creates a persistent GameObject when none exists, and that object's Update pushes a
 * Unit into one shared subject each frame.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription {
    /// <summary>Stops the calls; repeated calls do nothing.</summary>
    void unsubscribe();
  }

  public interface IObservable<out A> {
    ISubscription subscribe(Act<A> onValue);
  }

  public class Subscription : ISubscription {
    Act onUnsubscribe;
    public Subscription(Act onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }

    public void unsubscribe() {
      var f = onUnsubscribe;
      // Cleared before the call, so a repeated or reentrant unsubscribe runs nothing.
      onUnsubscribe = null;
      f?.Invoke();
    }
  }

  /// <summary>Hands every pushed value to the subscribers of the moment.</summary>
  public class Subject<A> : IObservable<A> {
    readonly List<Act<A>> subscribers = new List<Act<A>>();

    public ISubscription subscribe(Act<A> onValue) {
      // Wrapped, so the same delegate subscribed twice is two subscriptions.
      Act<A> sub = a => onValue(a);
      subscribers.Add(sub);
      return new Subscription(() => subscribers.Remove(sub));
    }

    public void push(A value) {
      // Walks a snapshot, so callbacks may subscribe or unsubscribe during a push; Contains skips
      // any callback removed earlier in the same push, and callbacks added during it wait for the
      // next push.
      foreach (var s in subscribers.ToArray()) if (subscribers.Contains(s)) s(value);
    }
  }

  class AnonObservable<A> : IObservable<A> {
    readonly Fn<Act<A>, ISubscription> subscribeFn;
    public AnonObservable(Fn<Act<A>, ISubscription> subscribeFn) { this.subscribeFn = subscribeFn; }
    public ISubscription subscribe(Act<A> onValue) => subscribeFn(onValue);
  }

  public static class Observable {
    public static IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> f) =>
      new AnonObservable<B>(onValue => o.subscribe(a => onValue(f(a))));

    /// <summary>Skips a value equal to the one before it; the first value always passes.</summary>
    public static IObservable<A> changedValues<A>(this IObservable<A> o) =>
      new AnonObservable<A>(onValue => {
        var last = F.none<A>();
        return o.subscribe(a => {
          if (last.isDefined && EqualityComparer<A>.Default.Equals(last.orNull(), a)) return;
          last = F.some(a);
          onValue(a);
        });
      });

    class EveryFrame : MonoBehaviour {
      public readonly Subject<Unit> subject = new Subject<Unit>();
      void Update() { subject.push(F.unit); }
    }

    static EveryFrame everyFrameHost;

    /// <summary>Pushes once every frame, from the engine's Update.</summary>
    public static IObservable<Unit> everyFrame {
      get {
        // A destroyed host tests false through Unity's Object bool conversion, so it is created
        // again.
        if (!everyFrameHost) {
          var go = new GameObject("Observable.everyFrame");
          UnityEngine.Object.DontDestroyOnLoad(go);
          everyFrameHost = go.AddComponent<EveryFrame>();
        }
        return everyFrameHost.subject;
      }
    }
  }
}
