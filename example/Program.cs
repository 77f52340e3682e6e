// The engine's part, and no more: loads the boot level, then reads commands from standard input
// until input ends or the game quits, each followed by one frame.
using System;
using System.Globalization;
using UnityEngine;

Application.LoadLevel("Boot");
Engine.Frame();
Engine.Frame();
Console.Write(dfGUIManager.Render());

string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null) {
  var words = line.Trim().Split(' ', 2);
  var argument = words.Length > 1 ? words[1].Trim() : "";
  switch (words[0]) {
    case "show":
      Console.Write(dfGUIManager.Render());
      break;
    case "click":
      if (!dfGUIManager.Click(argument)) Console.WriteLine("No visible, enabled control " + argument);
      break;
    case "tap":
      var xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      Engine.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
      break;
    case "key":
      var key = Enum.Parse<KeyCode>(argument, true);
      Engine.Press(key);
      Engine.Frame();
      Engine.Release(key);
      break;
    case "wait":
      Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
      continue;
    case "quit":
      return;
    case "":
      break;
    default:
      Console.WriteLine("Commands: show, click <name or dotted path>, tap <x> <y>, key <KeyCode>, wait <seconds>, quit");
      break;
  }
  Engine.Frame();
}
