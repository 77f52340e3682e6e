/*
 * Implements one-shot futures. FutureImpl stores the first Either result and runs the queued
 * listeners once; after that, onComplete runs each new callback immediately. The helpers build
 * futures that are already done, wrapping a value as Right or an exception as Left. map is built
 * on flatMap, which chains a new FutureImpl. That future fails with the source's exception, with
 * anything f throws, or with the inner future's failure.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// A result that arrives later: Right(value) on success, Left(exception) on failure. Callbacks
  /// registered after completion run at once.
  /// </summary>
  public interface Future<A> {
    Option<Either<Exception, A>> value { get; }
    void onComplete(Act<Either<Exception, A>> f);
    void onSuccess(Act<A> f);
    /// <summary>An exception thrown by f fails the resulting future.</summary>
    Future<B> map<B>(Fn<A, B> f);
    Future<B> flatMap<B>(Fn<A, Future<B>> f);
  }

  public static class Future {
    public static Future<A> successful<A>(A a) {
      var f = new FutureImpl<A>();
      f.completeSuccess(a);
      return f;
    }

    public static Future<A> failed<A>(Exception e) {
      var f = new FutureImpl<A>();
      f.completeError(e);
      return f;
    }
  }

  /// <summary>
  /// The completable side. Only the first completion counts: later try* calls return false and
  /// the other forms throw IllegalStateException. Callback exceptions are logged, not rethrown.
  /// </summary>
  public class FutureImpl<A> : Future<A> {
    /// <summary>
    /// Set to null on completion; onComplete treats null as the sign that the future is done.
    /// </summary>
    List<Act<Either<Exception, A>>> listeners = new List<Act<Either<Exception, A>>>();
    public Option<Either<Exception, A>> value { get; private set; }

    public bool tryComplete(Either<Exception, A> result) {
      if (value.isDefined) return false;
      value = F.some(result);
      // The list is detached before the callbacks run, so a callback that registers another
      // listener runs it at once instead of adding to the list being iterated.
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) run(l, result);
      return true;
    }

    public void complete(Either<Exception, A> result) {
      if (!tryComplete(result))
        throw new IllegalStateException($"Future already completed with {value}, tried {result}");
    }

    public bool tryCompleteSuccess(A a) => tryComplete(F.right<Exception, A>(a));
    public void completeSuccess(A a) => complete(F.right<Exception, A>(a));
    public bool tryCompleteError(Exception e) => tryComplete(F.left<Exception, A>(e));
    public void completeError(Exception e) => complete(F.left<Exception, A>(e));

    public void onComplete(Act<Either<Exception, A>> f) {
      if (listeners == null) run(f, value.orNull());
      else listeners.Add(f);
    }

    public void onSuccess(Act<A> f) => onComplete(r => r.rightValue.each(f));

    /// <summary>
    /// f runs inside flatMap's try block, so an exception from f becomes a failed future.
    /// </summary>
    public Future<B> map<B>(Fn<A, B> f) => flatMap(a => Future.successful(f(a)));

    public Future<B> flatMap<B>(Fn<A, Future<B>> f) {
      var res = new FutureImpl<B>();
      onComplete(r => {
        if (r.isLeft) { res.completeError(r.leftValue.orNull()); return; }
        Future<B> next;
        try { next = f(r.rightValue.orNull()); }
        catch (Exception e) { res.completeError(e); return; }
        // Nothing else completes res, so complete cannot meet a future that is already done here.
        next.onComplete(res.complete);
      });
      return res;
    }

    static void run(Act<Either<Exception, A>> f, Either<Exception, A> r) {
      try { f(r); }
      catch (Exception e) { Log.error("Future callback failed: " + e); }
    }

    public override string ToString() => $"Future({value})";
  }
}
