// Stand-in for the Android side behind the engine's Java bridge: the current activity, its package
// manager, Context, Intent, and a licensing service that always answers NOT_LICENSED.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace StandIns.Java {
  internal static class JavaSide {
    static readonly Dictionary<string, Type> objects = new Dictionary<string, Type> {
      ["android.content.Intent"] = typeof(Intent),
      ["com.google.android.vending.licensing.ResultListener"] = typeof(ResultListener),
    };
    static readonly Dictionary<string, Type> classes = new Dictionary<string, Type> {
      ["com.unity3d.player.UnityPlayer"] = typeof(UnityPlayer),
      ["android.content.Context"] = typeof(Context),
      ["com.google.android.vending.licensing.ILicensingService$Stub"] = typeof(LicensingServiceStub),
    };

    internal static object New(string className, object[] args) =>
      Activator.CreateInstance(find(objects, className), args);

    internal static object Class(string className) => Activator.CreateInstance(find(classes, className));

    /// <summary>
    /// Unity's bridge raises AndroidJavaException when a class is not found. Here, only the names
    /// in the two tables exist, and any other name gives a TypeLoadException that carries the Java
    /// message.
    /// </summary>
    static Type find(Dictionary<string, Type> types, string className) =>
      types.TryGetValue(className, out var type) ? type
        : throw new TypeLoadException($"java.lang.ClassNotFoundException: {className}");
  }

  sealed class UnityPlayer {
    public Activity currentActivity => new Activity();
  }

  sealed class Context {
    public const int BIND_AUTO_CREATE = 1;
  }

  sealed class Intent {
    public readonly string action;
    public Intent(string action) { this.action = action; }
    public override string ToString() => $"Intent({action})";
  }

  sealed class ComponentName {
    public override string ToString() => "ComponentName(com.android.vending/LicensingService)";
  }

  sealed class Activity {
    internal const string PackageName = "com.example.dragracing";
    internal const int VersionCode = 1;

    public string getPackageName() => PackageName;
    public PackageManager getPackageManager() => new PackageManager();

    /// <summary>Only the licensing service can be bound; it connects at once.</summary>
    public bool bindService(Intent service, AndroidJavaProxy connection, int flags) {
      Debug.Log($"Android: bindService {service.action} (flags {flags})");
      if (service.action != LicensingService.Action) return false;
      // Android calls onServiceConnected later, on the main thread, after bindService has
      // returned. Here the connection gets it inside this call, before true is returned, so the
      // callback runs before any code that follows the bindService call.
      connection.Invoke("onServiceConnected", new object[] {
        AndroidJavaObject.Wrap(new ComponentName()), AndroidJavaObject.Wrap(new LicensingService())
      });
      return true;
    }
  }

  sealed class PackageManager {
    public PackageInfo getPackageInfo(string packageName, int flags) =>
      packageName == Activity.PackageName ? new PackageInfo()
        : throw new InvalidOperationException($"NameNotFoundException: {packageName}");
  }

  sealed class PackageInfo {
    public int versionCode = Activity.VersionCode;
  }

  sealed class LicensingServiceStub {
    public LicensingService asInterface(LicensingService binder) => binder;
  }

  sealed class ResultListener {
    readonly AndroidJavaProxy proxy;
    public ResultListener(AndroidJavaProxy proxy) { this.proxy = proxy; }

    public void verifyLicense(int responseCode, string signedData, string signature) =>
      proxy.Invoke("verifyLicense", new object[] { responseCode, signedData, signature });
  }

  /// <summary>Refuses every check: NOT_LICENSED, with data it cannot sign.</summary>
  sealed class LicensingService {
    internal const string Action = "com.android.vending.licensing.ILicensingService";
    const int NOT_LICENSED = 0x231;

    public void checkLicense(long nonce, string packageName, ResultListener listener) {
      var version = packageName == Activity.PackageName ? Activity.VersionCode : 0;
      var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
      var signedData = $"{NOT_LICENSED}|{nonce}|{packageName}|{version}|stand-in-user|{timestamp}";
      // Base64 of 256 bytes, as long as an RSA-2048 signature, but only a repeated digest.
      var digest = SHA256.HashData(Encoding.UTF8.GetBytes(signedData));
      var signature = Convert.ToBase64String(Enumerable.Repeat(digest, 8).SelectMany(b => b).ToArray());
      Debug.Log($"Licensing: checkLicense {packageName} (nonce {nonce}): NOT_LICENSED");
      listener.verifyLicense(NOT_LICENSED, signedData, signature);
    }
  }
}
