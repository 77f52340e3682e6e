/*
 * Thin wrappers over the Android bridge that create Java objects, call their methods and reach the
 * current activity. AndroidActivity goes through the bridge again on every property read.
 * versionCode chains the package manager, a package info lookup with flags 0 and the versionCode
 * field, and returns that field as a string.
 */
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class Droid {
    public static AndroidJavaClass javaClass(string name) => new AndroidJavaClass(name);
    public static AndroidJavaObject javaObject(string className, params object[] args) =>
      new AndroidJavaObject(className, args);
    public static AndroidJavaObject intent(string action) => javaObject("android.content.Intent", action);
    /// <summary>Calls a Java method returning T.</summary>
    public static T c<T>(AndroidJavaObject obj, string method, params object[] args) => obj.Call<T>(method, args);
    /// <summary>Calls a static Java method returning an object.</summary>
    public static AndroidJavaObject csjo(AndroidJavaClass cls, string method, params object[] args) =>
      cls.CallStatic<AndroidJavaObject>(method, args);
  }

  public static class AndroidActivity {
    /// <summary>
    /// Read from the player class's static currentActivity field on each access.
    /// </summary>
    public static AndroidJavaObject activity =>
      Droid.javaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    public static string packageName => activity.Call<string>("getPackageName");
    public static string versionCode =>
      activity.Call<AndroidJavaObject>("getPackageManager")
        .Call<AndroidJavaObject>("getPackageInfo", packageName, 0).Get<int>("versionCode").ToString();
  }
}
