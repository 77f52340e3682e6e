/*
 * Drives the menus through G: the start screen's links, browsing and buying cars, the paged level
 * choice, Escape and dialogs, and the screen manager's loading overlay and lookup. The IAP test
 * switches set whether the next purchase succeeds and which purchases are owned, and Reset clears
 * both before each test.
 */
using System;
using UnityEngine;
using Xunit;

public class StartScreenTests {
  [Fact]
  public void LinksWaitForConfigThenOpenTheirUrls_PlayGoesToCars() {
    // With config that cannot be parsed, the start screen still offers Play but hides More Games
    // and leaves Rate unclickable, so the links wait for a loaded config.
    G.Boot("not json");
    Assert.Contains("Play", G.Show);
    Assert.DoesNotContain("More Games", G.Show);
    Assert.False(dfGUIManager.Click("Rate"));

    G.Boot();
    G.Click("More Games");
    G.Click("Rate");
    Assert.Contains("Browser opens https://example.com/more-games", G.log.ToString());
    Assert.Contains("Browser opens https://example.com/rate", G.log.ToString());
    G.Click("Play");
    Assert.Contains("CarScreen", G.Show);
  }
}

public class CarScreenTests {
  [Fact]
  public void WalksCars_LockedCarBuysOnlyWhenPaid_SelectGoesOn() {
    G.Boot();
    G.Click("Play");
    G.Click("Prev Car");
    // Prev on the first car stays put and is dimmed.
    Assert.Contains("Prev Car \"<\" (opacity 0.4)", G.Show);
    var car = GameObject.Find("Car_1(Clone)").transform;
    var turn = car.rotation;
    Engine.Run(0.5f);
    // The shown car turns within half a second.
    Assert.NotEqual(turn.y, car.rotation.y, 3);
    // Five Next clicks from the first car stop at Car_5, which replaces Car_1; Next is then
    // dimmed.
    for (var i = 0; i < 5; i++) G.Click("Next Car");
    Assert.NotNull(GameObject.Find("Car_5(Clone)"));
    Assert.Null(GameObject.Find("Car_1(Clone)"));
    Assert.Contains("Next Car \">\" (opacity 0.4)", G.Show);
    // Car_5 is locked and shows the unlock sprite, while Car_4 is open.
    Assert.Contains("Select [unlock_button]", G.Show);
    G.Click("Prev Car");
    Assert.Contains("Select [ok_button]", G.Show);
    G.Click("Next Car");

    // Select on a locked car starts a purchase. A failed purchase shows a dialog and leaves the
    // car locked.
    G.Click("Select");
    Assert.Contains("Dialog: \"Your purchase has failed.", G.log.ToString());
    Assert.Contains("Select [unlock_button]", G.Show);
    IAP.TestOnly_nextPurchaseSucceeds = true;
    G.Click("Select");
    Assert.Contains("Select [ok_button]", G.Show);
    G.Click("Select");
    // The fifth car has id 4, so ids count from zero.
    Assert.Equal(4, Main.selectedCarId);
    Assert.Contains("LevelScreen", G.Show);
  }

  [Theory]
  [InlineData(GooglePurchase.GooglePurchaseState.Purchased, "ok_button")]
  [InlineData(GooglePurchase.GooglePurchaseState.Refunded, "unlock_button")]
  public void OwnedPurchaseIsRestoredWhenBillingIsSupported(GooglePurchase.GooglePurchaseState state, string sprite) {
    G.Reset();
    // The first car definition is the one for Car_5, reached by four Next clicks. A purchased
    // state unlocks it and a refunded one does not.
    IAP.TestOnly_owned.Add(new GooglePurchase { productId = Store.Data.CARS[0].id, purchaseState = state });
    G.Start();
    G.Click("Play");
    for (var i = 0; i < 4; i++) G.Click("Next Car");
    Assert.Contains($"Select [{sprite}]", G.Show);
  }
}

public class LevelScreenTests {
  [Fact]
  public void PagesOfSix_GoldenLastPage_OnlyOpenLevelsStart() {
    G.ToLevels();
    var s = G.Show;
    // Level 1 is open and level 2 dimmed, and exactly one rendered line contains Label.
    Assert.Contains("1 [challange1]\n", s);
    Assert.Contains("2 [challange2] (opacity 0.4)", s);
    Assert.Single(System.Text.RegularExpressions.Regex.Matches(s, "Label"));
    // Clicking a locked level stays on the level screen.
    G.Click("2");
    Assert.Contains("LevelScreen", G.Show);
    // The car arrows page through the levels six at a time, so page 2 starts at 7.
    G.Click("Next Car");
    Assert.Contains("7 [challange2] (opacity 0.4)", G.Show);
    Assert.Contains("Challenges \"CHALLENGES\"\n", G.Show);
    G.Click("Next Car");
    G.Click("Next Car");
    s = G.Show;
    // The fourth page is the golden one, with its title and buttons in yellow.
    Assert.Contains("Challenges \"GOLDEN CHALLENGES\" #FFFF46", s);
    Assert.Contains("19 [challange1] #FFFF00 (opacity 0.4)", s);
    for (var i = 0; i < 3; i++) G.Click("Prev Car");
    G.Click("1");
    Assert.Contains("GameScreen", G.Show);
  }

  [Fact]
  public void PageIsClampedBothWays_LocksFollowLevels() {
    G.Reset();
    // With 8 levels unlocked, levels up to 8 are open and levels from 9 on are dimmed.
    PlayerPrefs.SetInt("Levels", 8);
    G.Start();
    G.Click("Play");
    G.Click("Select");
    // Prev on page 1 and Next on page 4 both stop at the edge and dim their arrow.
    G.Click("Prev Car");
    Assert.Contains("1 [challange1]\n", G.Show);
    Assert.Contains("Prev Car \"<\" (opacity 0.4)", G.Show);
    for (var i = 0; i < 5; i++) G.Click("Next Car");
    Assert.Contains("24 [challange4] #FFFF00 (opacity 0.4)", G.Show);
    Assert.Contains("Next Car \">\" (opacity 0.4)", G.Show);
    for (var i = 0; i < 2; i++) G.Click("Prev Car");
    var s = G.Show;
    Assert.Contains("8 [challange3]\n", s);
    Assert.Contains("9 [challange5] (opacity 0.4)", s);
    G.Click("8");
    // Level 8 loads the Level_3 scene, and after one frame the car starts at z 400.
    Assert.Equal("Level_3", Application.loadedLevelName);
    Engine.Frame();
    Assert.Equal(400, GameObject.Find("Car_1(Clone)").transform.position.z, 1);
  }
}

public class BackAndDialogTests {
  const string Quit = "Do you want to quit the game?";

  [Fact]
  public void EscapeRunsBack_QuitDialogCancelsByEscapeNoOrBackground() {
    G.Boot();
    // On the start screen Escape opens the quit dialog. A second Escape closes it, and so do No
    // and a click on the background.
    G.Key(KeyCode.Escape);
    Assert.Contains(Quit, G.Show);
    G.Key(KeyCode.Escape);
    Assert.DoesNotContain(Quit, G.Show);
    foreach (var cancel in new[] { "No", "Background" }) {
      G.Key(KeyCode.Escape);
      G.Click(cancel);
      Assert.DoesNotContain(Quit, G.Show);
    }
    G.Click("Play");
    // Escape on a later screen goes back instead of offering to quit; Yes in the quit dialog
    // requests the quit.
    G.Key(KeyCode.Escape);
    Assert.Contains("StartScreen", G.Show);
    Assert.False(Engine.quitRequested);
    G.Key(KeyCode.Escape);
    G.Click("Yes");
    Assert.True(Engine.quitRequested);
  }

  [Fact]
  public void DialogThatCantBeCancelled_OnlyOneAtATime() {
    G.Boot();
    var yes = 0;
    // A dialog that can't be cancelled ignores Escape, No and the background, and a second dialog
    // is not shown while it is open.
    Main.sm.currentScreen.DialogBox("Stuck", () => yes++, cantCancel: true);
    Main.sm.currentScreen.DialogBox("Second");
    Assert.DoesNotContain("Second", G.Show);
    G.Key(KeyCode.Escape);
    G.Click("No");
    G.Click("Background");
    Assert.Contains("Stuck", G.Show);
    // Only Yes closes it and calls its callback once; Escape then opens the quit dialog again.
    G.Click("Yes");
    Assert.DoesNotContain("Stuck", G.Show);
    Assert.Equal(1, yes);
    G.Key(KeyCode.Escape);
    Assert.Contains(Quit, G.Show);
  }
}

public class ScreenManagerTests {
  [Fact]
  public void LoadingStaysUntilTheNextScreensFirstFrame() {
    G.Boot();
    Main.sm.ShowLoading();
    // The overlay stays through a frame and through a click on Play. It goes only after the next
    // frame, when the new screen runs.
    Engine.Frame();
    Assert.Contains("Loading...", G.Show);
    Assert.True(dfGUIManager.Click("Play"));
    Assert.Contains("Loading...", G.Show);
    Engine.Frame();
    Assert.DoesNotContain("Loading", G.Show);
  }

  [Fact]
  public void GetScreenThrowsForAScreenNeverAdded() {
    G.Reset();
    // A manager built directly has no screens added, so GetScreen throws.
    var sm = new ScreenManager(new GameObject("R").AddComponent<dfPanel>(), new GameObject("L"));
    Assert.Equal("This screen was not created", Assert.Throws<Exception>(() => sm.GetScreen<Views.StartScreen>()).Message);
  }
}
