using System;
using System.IO;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELSettings {
    public static string appVersion = "1.0";
    /// <summary>Where the remote configuration is read from; by default the file shipped with the game.</summary>
    public static string configUrl = "file://" + Path.Combine(AppContext.BaseDirectory, "config.json");
  }
}
