/*
 * Receives ad event callbacks as string-typed methods on a Unity component and turns the
 * fullscreen ones into reactive streams: a received fullscreen ad fires interstitialReceived and a
 * displayed one fires interstitialShown, each pushing a Unit value to subscribers.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  internal class RevMobCallbacks : MonoBehaviour {
    private readonly Subject<Unit> _interstitialReceived = new Subject<Unit>();
    private readonly Subject<Unit> _interstitialShown = new Subject<Unit>();
    public IObservable<Unit> interstitialReceived { get { return _interstitialReceived; } }
    public IObservable<Unit> interstitialShown { get { return _interstitialShown; } }

    public const string AD_TYPE_BANNER = "Banner";
    public const string AD_TYPE_FULLSCREEN = "Fullscreen";

    static void log(string type, string msg) {}

    protected void AdDidReceive(string revMobAdType) {
      log("AdDidReceive", revMobAdType);
      // The comparison is exact and case-sensitive, so banner and any other type string produce no
      // event.
      if (revMobAdType == AD_TYPE_FULLSCREEN) {
        _interstitialReceived.push(F.unit);
      }
    }
    /// <summary>
    /// Failures, clicks, closes and install notices only go to the log helper and push nothing to
    /// the streams.
    /// </summary>
    protected void AdDidFail(string revMobAdType) { log("AdDidFail", revMobAdType); }
    protected void AdDisplayed(string revMobAdType) {
      log("AdDisplayed", revMobAdType);
      if (revMobAdType == AD_TYPE_FULLSCREEN) {
        _interstitialShown.push(F.unit);
      }
    }
    protected void UserClickedInTheAd(string revMobAdType) { log("UserClickedInTheAd", revMobAdType); }
    protected void UserClosedTheAd(string revMobAdType) { log("UserClosedTheAd", revMobAdType); }
    protected void InstallDidReceive(string message) { log("InstallDidReceive", message); }
    protected void InstallDidFail(string message) { log("InstallDidFail", message); }
  }
}
