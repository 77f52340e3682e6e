/*
 * Plays races end to end through G: the countdown, AI and player gear shifts, the penalty for
 * early shifts, winning and losing, and unlocking levels. Race taps the right half of the screen
 * on each frame its predicate picks, until the result label shows. Go enters level 1 and waits for
 * the Go! counter, so each test only decides when to shift.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RaceTests {
  static CarLogic Car(string name) => GameObject.Find(name + "(Clone)").GetComponent<CarLogic>();
  static bool Shows(string s) => G.Show.Contains(s);

  static void Race(Func<bool> tap) {
    G.Until(() => {
      // Taps at x 600 shift gears; TapsOnTheLeftHalfDoNotShift shows that x 400 is ignored.
      if (tap()) Engine.Tap(600, 240);
      return Shows("Completed Label");
    });
  }

  static void Go() {
    G.ToLevels();
    G.Click("1");
    G.Until(() => Shows("Counter \"Go!\""), 10);
  }

  [Fact]
  public void RaceCountsDown_AIShiftsLate_AWinUnlocksNext() {
    G.ToLevels();
    // The click shows Loading... at once, and the level loads on the next frame.
    Assert.True(dfGUIManager.Click("1"));
    Assert.Contains("Loading...", G.Show);
    Engine.Frame();
    Assert.DoesNotContain("Loading", G.Show);
    Assert.Equal("Level_1", Application.loadedLevelName);
    Engine.Frame();
    Assert.Equal("Animated Camera(Clone)", Camera.main.name);
    // Each count gets up to four seconds and Go! up to two; by then the camera sits under the car
    // camera.
    foreach (var n in new[] { "3", "2", "1" }) G.Until(() => Shows($"Counter \"{n}\""), 4);
    Assert.Equal("Car Camera(Clone)", Camera.main.transform.parent.name);
    G.Until(() => Shows("Counter \"Go!\""), 2);
    // The countdown gives four timer sounds and four vibrations, three of 100 ms and one of 300
    // ms.
    Assert.Equal(4, G.Logged("playing timersound once"));
    Assert.Equal(3, G.Logged("Vibrator: 100 ms"));
    Assert.Equal(1, G.Logged("Vibrator: 300 ms"));
    var go = Time.time;
    var ai = Car("Car_2");
    G.Until(() => ai.gear == 1, 3);
    // The AI leaves gear 0 within 0.1 seconds after the first delay entry.
    Assert.InRange(Time.time - go, Tracks.Delay[0], Tracks.Delay[0] + 0.1f);
    Engine.Run(0.2f);
    Assert.Matches("(?s)SPEED 0\".*Place \"2nd\".*Gear \"0\"", G.Show);

    var lead = false;
    Race(() => {
      var v = G.Show;
      // Shifting in the perfect or late windows should put the player first at some point, at a
      // speed of 100 to 199 in fourth gear.
      lead |= Regex.IsMatch(v, "(?s)SPEED 1\\d\\d\".*Place \"1st\".*Gear \"4\"");
      return v.Contains("gear_status_perfect") || v.Contains("gear_status_late");
    });
    Assert.True(lead);
    var s = G.Show;
    Assert.Contains("Completed Label \"You win!\"", s);
    Assert.Matches("Time \"Time  \\d+:\\d\\ds\"", s);
    // Winning level 1 raises the unlocked count to 2.
    Assert.Equal(2, PlayerPrefs.GetInt("Levels"));
    G.Click("Next");
    Assert.Equal("Level_2", Application.loadedLevelName);
    Assert.Contains("Gear \"0\"", G.Show);
    G.Click("Back");
    // Back from level 2 shows level 2 open, with no dimming after its sprite.
    Assert.Contains("2 [challange2]\n", G.Show);
  }

  [Fact]
  public void EarlyShiftPaysThePenalty_OnTimeShiftDoesNot() {
    Go();
    var car = Car("Car_1");
    G.Until(() => Shows("gear_status_perfect"));
    Engine.Tap(600, 240);
    Engine.Frame();
    Assert.Equal(1, car.gear);
    G.Until(() => Shows("gear_status_early"));
    var speed = car.speed;
    Engine.Tap(600, 240);
    Engine.Frame();
    Assert.Equal(2, car.gear);
    Assert.Equal(0.3f, Settings.tooEarlyPenalty);
    // An early shift costs 30 percent: this frame's gain of 25 per second is added first, then the
    // sum is multiplied by 0.7.
    Assert.Equal((speed + 25 * Engine.FRAME) * 0.7f, car.speed, 3);
    Assert.Contains("Status Text [early]", G.Show);
    G.Until(() => Shows("gear_status_perfect"));
    speed = car.speed;
    Engine.Tap(600, 240);
    Engine.Frame();
    Assert.Equal(3, car.gear);
    // A perfect shift keeps the full gain, 18 per second in this frame, with no penalty.
    Assert.Equal(speed + 18 * Engine.FRAME, car.speed, 3);
    Assert.Contains("Status Text [perfect]", G.Show);
    G.Until(() => Shows("gear_status_late"));
    Engine.Tap(600, 240);
    Engine.Frame();
    Assert.Equal(4, car.gear);
    Assert.Contains("Status Text [late]", G.Show);
  }

  [Fact]
  public void NextAfterTheLastLevelReturnsToTheLevelChoice() {
    G.Reset();
    PlayerPrefs.SetInt("Levels", 24);
    G.Start();
    G.Click("Play");
    G.Click("Select");
    // Three page steps reach the last page, where level 24 sits.
    for (var i = 0; i < 3; i++) G.Click("Next Car");
    G.Click("24");
    Race(() => Shows("gear_status_perfect"));
    Assert.Contains("You win!", G.Show);
    G.Click("Next");
    // Next after the last level goes to the level screen instead of to another level.
    Assert.Contains("LevelScreen", G.Show);
  }

  [Fact]
  public void TapsOnTheLeftHalfDoNotShift() {
    Go();
    Engine.Tap(400, 240);
    Engine.Run(0.3f);
    Assert.Equal(0, Car("Car_1").gear);
  }

  [Fact]
  public void ALostRaceShowsYouLose_NoNext_NothingUnlocked_ReplayRestarts() {
    Go();
    var car = Car("Car_1");
    var warned = false;
    Race(() => {
      warned |= Shows("Change Gear \"Change gear!\"");
      // Shifting only out of gear 0 leaves the car in first, which loses the race and brings up
      // the change-gear warning.
      return car.gear == 0;
    });
    Assert.True(warned);
    var s = G.Show;
    Assert.Contains("Completed Label \"You lose\"", s);
    // There is no Next button after a loss, and the unlocked count stays at its default of 1.
    Assert.False(dfGUIManager.Click("Next"));
    Assert.Equal(1, PlayerPrefs.GetInt("Levels", 1));
    G.Click("Replay");
    Assert.Equal("Level_1", Application.loadedLevelName);
    Assert.DoesNotContain("Completed Label", G.Show);
    // Replay reloads level 1 with the car at rest.
    Assert.Equal(0, Car("Car_1").speed);
  }
}
