using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>A value that tells a subscriber its current value at once and every change after.</summary>
  public interface IRxVal<out A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  public class RxRef<A> : IRxRef<A> {
    readonly Subject<A> subject = new Subject<A>();
    A _value;

    public RxRef(A value) { _value = value; }

    /// <summary>Setting an equal value tells no one.</summary>
    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        subject.push(value);
      }
    }

    public ISubscription subscribe(Act<A> onValue) {
      var sub = subject.subscribe(onValue);
      onValue(_value);
      return sub;
    }

    public override string ToString() => $"RxRef({_value})";
  }
}
