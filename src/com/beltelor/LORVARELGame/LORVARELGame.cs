using System;
using System.Collections;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The game's services. Making one (done on first use of instance) starts loading the remote
  /// configuration from LORVARELSettings.configUrl; it arrives on a later frame.
  /// </summary>
  public class LORVARELGame {
    static LORVARELGame _instance;
    public static LORVARELGame instance => _instance ?? new LORVARELGame();

    public readonly Client analytics;
    /// <summary>Fails on a missing file or bad configuration.</summary>
    public readonly Future<LORVARELConfig> configuration;
    /// <summary>LorvarelAdsImpl from the configuration, or LorvarelAdsNoOpImpl when it fails.</summary>
    public readonly Future<LORVARELAds> ads;

    /// <summary>Becomes instance before building anything.</summary>
    public LORVARELGame() {
      _instance = this;
      analytics = new ClientNoOpImpl();
      var config = new FutureImpl<LORVARELConfig>();
      var adsF = new FutureImpl<LORVARELAds>();
      configuration = config;
      ads = adsF;
      config.onComplete(r => adsF.completeSuccess(r.fold(_ => new LorvarelAdsNoOpImpl(), makeAds)));
      ASync.StartCoroutine(load(LORVARELSettings.configUrl, config));
    }

    static LORVARELAds makeAds(LORVARELConfig config) {
      try { return new LorvarelAdsImpl(config); }
      catch (Exception e) {
        Log.error("Can't set up ads: " + e);
        return new LorvarelAdsNoOpImpl();
      }
    }

    static IEnumerator load(string url, FutureImpl<LORVARELConfig> result) {
      var www = new WWW(url);
      yield return www;
      try {
        if (www.error != null) throw new IllegalStateException($"Can't load configuration from {url}: {www.error}");
        result.completeSuccess(new LORVARELConfig(Config.parseJson(www.text)));
      }
      catch (Exception e) {
        Log.error(e.Message);
        result.tryCompleteError(e);
      }
    }
  }
}
