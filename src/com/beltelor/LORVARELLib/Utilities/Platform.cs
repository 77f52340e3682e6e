namespace com.beltelor.LORVARELLib.Utilities {
  public static class Platform {
    /// <summary>The store flavour of the build: "amazon" when built with AMAZON defined.</summary>
    public static readonly string subname =
#if AMAZON
      "amazon";
#else
      "";
#endif
  }
}
