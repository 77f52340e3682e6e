// Stand-in for the AdColony plug-in: Configure makes the zones available; ShowVideoAd plays a
// video, raising started and finished.
using System;
using System.Linq;
using StandIns;
using UnityEngine;

#pragma warning disable CS0067 // V4VC results: no zone here is a V4VC zone
public static class AdColony {
  public static event Action<bool, string> OnAdAvailabilityChange;
  public static event Action<bool, string, int> OnV4VCResult;
  public static event Action OnVideoStarted;
  public static event Action<bool> OnVideoFinished;

  static string[] zones = new string[0];
  static AdScreen screen;

  public static void Configure(string appVersion, string appId, params string[] zoneIds) {
    Debug.Log($"AdColony: configure app {appId} (version {appVersion}), zones {string.Join(", ", zoneIds)}");
    zones = zoneIds;
    // Availability is raised at once for every zone during Configure, while the plugin reports it
    // later, as ads load.
    foreach (var zone in zoneIds) OnAdAvailabilityChange?.Invoke(true, zone);
  }

  public static bool ShowVideoAd(string zoneId = null) {
    zoneId = zoneId ?? zones.FirstOrDefault();
    Debug.Log($"AdColony: show video ad in zone {zoneId}");
    if (!zones.Contains(zoneId) || AdScreen.IsVisible(screen)) {
      Debug.Log("AdColony: no video available, nothing shown");
      return false;
    }
    OnVideoStarted?.Invoke();
    screen = AdScreen.Show(() => {
      Debug.Log("AdColony: video finished");
      OnVideoFinished?.Invoke(true);
    });
    return true;
  }
}
