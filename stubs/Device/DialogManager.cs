// Stand-in for the native dialog plug-in (DialogManager): prints the dialog, and its only button is
// pressed at once.
using System;
using UnityEngine;

public class DialogManager {
  public static DialogManager Instance { get; } = new DialogManager();

  string closeLabel = "OK";

  /// <summary>A submit dialog shows only the close label.</summary>
  public void SetLabel(string decide, string cancel, string close) => closeLabel = close;

  /// <summary>A message with one button; pressing it calls back true.</summary>
  public void ShowSubmitDialog(string message, Action<bool> callback) {
    Debug.Log($"Dialog: \"{message}\" [{closeLabel}]");
    Debug.Log($"Dialog: [{closeLabel}] pressed");
    callback(true);
  }
}
