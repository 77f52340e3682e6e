// Stand-in for the vibrator plug-in (AndroidVibrator): prints what it would vibrate.
using UnityEngine;

public class AndroidVibrator {
  public static AndroidVibrator instance { get; } = new AndroidVibrator();

  public void vibrate(long milliseconds) => Debug.Log($"Vibrator: {milliseconds} ms");

  public void vibrate(long[] pattern, int repeat) =>
    Debug.Log($"Vibrator: pattern [{string.Join(", ", pattern)}] ms, repeat {repeat}");
}
