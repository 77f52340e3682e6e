using System;
using System.Security.Cryptography;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using Object = System.Object;
using static com.beltelor.LORVARELLib.Android.Droid;

namespace com.beltelor.LORVARELGame.Android {
  public static class LVLService {
    #region Response constants

    /**
     * This is a reply code for the {@link #LICENSED} reason for getting a response
     * from the {@link ILicensingService}. It specifies that the PC user has a
     * valid license for the product. In this case, the application should allow
     * the user access to the application and its premium content and
     * functionality.
     */
    public const int LICENSED = 0x0;

    /**
     * This is a reply code for the {@link #NOT_LICENSED} reason for getting a
     * response from the {@link ILicensingService}. It specifies that the license
     * was not found for this application and user. This means that the user has
     * not purchased your product. Unless you have a way to check for additional
     * information, you should restrict access to the application and its premium
     * content and functionality.
     */
    public const int NOT_LICENSED = 0x231;

    /**
     * This is a reply code for the {@link #RETRY} reason for getting a response
     * from the {@link ILicensingService}. It specifies that the attempt to check
     * for the license for the application and user triggered a server error. Your
     * application should retry the license check.
     */
    public const int RETRY = 0x123;

    #endregion

    /// <summary>
    /// Read from the Java Context class so it matches the platform value.
    /// </summary>
    static readonly int BIND_AUTO_CREATE = javaClass("android.content.Context").GetStatic<int>("BIND_AUTO_CREATE");

    private static readonly IRxVal<Option<AndroidJavaObject>> lvlService;

    /// <summary>
    /// Binds to the licensing service once, when the class is first used. If this throws,
    /// lvlService stays null and the first check will throw a NullReferenceException.
    /// </summary>
    static LVLService() {
      try {
        var unityActivity = AndroidActivity.activity;
        packageName = AndroidActivity.packageName;
        versionCode = AndroidActivity.versionCode;
        var serviceConnection = new ServiceConnection();
        var intent = com.beltelor.LORVARELLib.Android.Droid.intent("com.android.vending.licensing.ILicensingService");

        c<bool>(unityActivity, "bindService", intent, serviceConnection, BIND_AUTO_CREATE);
        lvlService = serviceConnection.service;
      }
      catch (Exception e) {
        Log.error("Error while initializing LVL: " + e);
      }
    }

    /// <summary>
    /// Saved here because the listener callback runs off the main thread, where AndroidActivity
    /// cannot be queried.
    /// </summary>
    static readonly string packageName, versionCode;

    public static Future<Response> check(float timeoutS) {
      // Must run on the main thread before any callback uses OnMainThread.run.
      OnMainThread.init();
      return lvlService.value.fold(
        () => noServiceYet(timeoutS),
        s => check(s, timeoutS)
      );
    }

    static Future<Response> check(AndroidJavaObject service, float timeoutS) {
      /// The nonce is a random number to be added to the signed content to prevent man-in-the-middle
      /// attacks
      var nonceBytes = new byte[4];
      new RNGCryptoServiceProvider().GetBytes(nonceBytes);
      // Four random bytes are read as a signed 32-bit value and widened to long, so the nonce lies
      // in the int range, possibly negative.
      long nonce = BitConverter.ToInt32(nonceBytes, 0);
      var responseListener = new ResultListener(nonce, timeoutS);

      var proxy = javaObject(
        "com.google.android.vending.licensing.ResultListener", responseListener
      );

      var futureResult = new FutureImpl<Response>();
      // The listener's own timeout completes the returned future if the service never answers.
      responseListener.response.onComplete(futureResult.complete);
      try {
        service.Call("checkLicense", nonce, packageName, proxy);
      }
      catch (Exception e) {
        futureResult.completeError(e);
      }
      return futureResult;
    }

    /// <summary>
    /// Waits for the service to bind. The time already spent is subtracted from the timeout handed
    /// to the real check; e.g. with 10 s total and 3 s to bind, the check gets 7 s.
    /// </summary>
    static Future<Response> noServiceYet(float timeoutS) {
      var startTime = DateTime.Now;
      var future = new FutureImpl<Response>();

      ISubscription subscription = null;
      subscription = lvlService.subscribe(opt => {
        opt.each(service => {
          var elapsedTime = (float) (DateTime.Now - startTime).TotalSeconds;
          check(service, timeoutS - elapsedTime).onComplete(t => {
            // The subscription is stopped after the first result so a rebind does not start a
            // second check. The tryComplete calls keep the timeout and the result from both
            // completing the future.
            subscription.unsubscribe();
            future.tryComplete(t);
          });
        });
      });
      // This overall timeout runs alongside the inner timeout. Whichever completes first wins.
      ASync.WithDelay(timeoutS, () => {
        subscription.unsubscribe();
        future.tryCompleteError(new TimeoutException(
          "Couldn't get a hold of LVL service within " + timeoutS + " seconds"
        ));
      });
      return future;
    }

    /**
    * Contains data related to a licensing request and the response returned by
    * the Market.
    */
    public struct Response {
      public readonly int responseCode;
      public readonly long nonce;
      public readonly string packageName, versionCode, signedData, signature;

      public Response(
        int responseCode, long nonce, string packageName, string versionCode,
        string signedData, string signature
      ) {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.signedData = signedData;
        this.signature = signature;
      }

      public override string ToString() {
        return String.Format(
          "responseCode: {0}, nonce: {1}, packageName: {2}, versionCode: {3}, " +
          "signedData: {4}, signature: {5}",
          responseCode, nonce, packageName, versionCode, signedData, signature
        );
      }
    }

    public class ServiceConnection : AndroidJavaProxy {
      private readonly IRxRef<Option<AndroidJavaObject>> _service =
        RxRef.a(F.none<AndroidJavaObject>());
      public ServiceConnection() : base("android.content.ServiceConnection") {}
      public IRxVal<Option<AndroidJavaObject>> service { get { return _service; } }

      public void onServiceConnected(
        AndroidJavaObject name, AndroidJavaObject service
      ) {
        lock (_service) {
          var serviceInterface = csjo(
            javaClass(
              "com.google.android.vending.licensing.ILicensingService$Stub"
            ),
            "asInterface", service
          );
          // The value is set on the main thread because subscribers to the value touch Unity
          // objects.
          OnMainThread.run(() => _service.value = F.some(serviceInterface));
        }
      }

      public void onServiceDisconnected(AndroidJavaObject name) {
        lock (_service) OnMainThread.run(() => _service.value = F.none<AndroidJavaObject>());
      }

      // ReSharper disable InconsistentNaming
      public int hashCode() { return base.GetHashCode(); }
    }

    public class ResultListener : AndroidJavaProxy {
      readonly FutureImpl<Response> _response;
      public Future<Response> response { get { return _response; } }
      readonly long nonce;

      public ResultListener(long nonce, float timeoutS) :
        base("com.google.android.vending.licensing.ILicenseResultListener") {
        this.nonce = nonce;
        _response = new FutureImpl<Response>();
        // After a timeout, a late verifyLicense call is ignored by tryCompleteSuccess.
        ASync.WithDelay(timeoutS, () => {
          _response.tryCompleteError(new IllegalStateException(
            "Timed out after " + timeoutS + " seconds."
          ));
        });
      }

      // package name needs to be redefined, because we cannot use unity native package name
      // resolving in a separate thread
      public void verifyLicense(
        int responseCode, string signedData, string signature
      ) {
        OnMainThread.run(() => {
          // Package and version come from our own saved values, not from the service, so
          // LVLChecker compares them with the signed data.
          _response.tryCompleteSuccess(new Response(
            responseCode, nonce, packageName, versionCode, signedData, signature
          ));
        });
      }
    }
  }
}
