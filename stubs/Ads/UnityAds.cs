// Stand-in for the Unity Ads plug-in (the UnityAds component): campaigns are available once it
// starts; show plays a video, raising show, video started, video completed and hide.
using System;
using StandIns;
using UnityEngine;

public class UnityAds : MonoBehaviour {
  public string gameIdForIOS, gameIdForAndroid;
  public bool debugModeEnabled, testModeEnabled;

  static bool campaignsAvailable;
  static AdScreen screen;
  static Action onShow, onHide, onCampaignsAvailable, onCampaignsFetchFailed, onVideoStarted;
  static Action<string, bool> onVideoCompleted;

  public void AwakeToStartChanged() {
    Debug.Log($"Unity Ads: start, game id {gameIdForAndroid} (debug {debugModeEnabled}, test {testModeEnabled})");
    campaignsAvailable = true;
    onCampaignsAvailable?.Invoke();
  }

  public static void setShowDelegate(Action d) => onShow = d;
  public static void setHideDelegate(Action d) => onHide = d;
  public static void setCampaignsAvailableDelegate(Action d) => onCampaignsAvailable = d;
  public static void setCampaignsFetchFailedDelegate(Action d) => onCampaignsFetchFailed = d;
  public static void setVideoStartedDelegate(Action d) => onVideoStarted = d;
  public static void setVideoCompletedDelegate(Action<string, bool> d) => onVideoCompleted = d;

  public static bool canShowAds() => campaignsAvailable;
  public static bool canShow() => campaignsAvailable && !AdScreen.IsVisible(screen);

  public static bool show(string zoneId) => show(zoneId, "");

  public static bool show(string zoneId, string rewardItemKey) {
    Debug.Log($"Unity Ads: show zone {zoneId} (reward key '{rewardItemKey}')");
    if (!canShow()) { Debug.Log("Unity Ads: cannot show now"); return false; }
    onShow?.Invoke();
    onVideoStarted?.Invoke();
    screen = AdScreen.Show(() => {
      Debug.Log("Unity Ads: video completed, hidden");
      // Always reports the video as not skipped (false), while the plugin passes true when the
      // player skipped it.
      onVideoCompleted?.Invoke(rewardItemKey, false);
      onHide?.Invoke();
    });
    return true;
  }
}
