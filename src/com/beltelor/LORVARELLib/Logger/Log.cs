/*
 * Forwards error messages to the Unity console via Debug.LogError.
 */
namespace com.beltelor.LORVARELLib.Logger {
  public static class Log {
    public static void error(object msg) { UnityEngine.Debug.LogError(msg); }
  }
}
