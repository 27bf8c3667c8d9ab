/*
 * Opens the mini-games screen through the consent screens and plays the memory, balloon,
 * shape-matching, colouring and puzzle games with Host taps, presses, drags and mouse input,
 * checking object state after each move. The miniGames helper writes randomly-unlocked-minigame to
 * PlayerPrefs before the run starts, so each test decides which lockable game is open instead of
 * leaving that to the random pick. Screens are opened by clicking names through Run, and game
 * objects are found by name with `active`.
 */
using System;
using System.Linq;
using Assets.Code.MiniGames;
using Player;
using UnityEngine;
using Xunit;
using static TestUtil;

// The mini-games, opened from the start screen's mini-games button and played as a child would.
public class MiniGameTests {
  // `unlocked`: the one of the three lockable games that the first session left without a lock (picked at random).
  static Run miniGames(MiniGamesScreen.MiniGameType unlocked = MiniGamesScreen.MiniGameType.Memory) {
    // The preference holds the Base64 text of a single byte that carries the enum value of the
    // unlocked game.
    var run = Run.start(() => PlayerPrefs.SetString("randomly-unlocked-minigame", Convert.ToBase64String(new[] { (byte) unlocked })));
    // The clicks short-circuit, so a refused click stops the chain and fails the assertion.
    Assert.True(run.click("agree") && run.click("confirm") && run.click("miniGames(Clone)"));
    Assert.Equal("miniGamesScreen(Clone)", run.openScreen);
    return run;
  }

  /// <summary>
  /// Sixty steps after each tap give a card flip or a colour change time to finish before the state
  /// is read.
  /// </summary>
  static void tap(string name) { Assert.True(Host.click(active(name))); Host.step(60); }
  /// <summary>
  /// A card counts as turned only when its toggle is in state B and its Y angle is within one
  /// degree of 180, so a card that is still flipping counts as not turned.
  /// </summary>
  static bool turned(string card) =>
    active(card).GetComponent<TwoStateToggleable>().state == TwoStateToggleable.State.B
    && Mathf.Abs(active(card).transform.localEulerAngles.y - 180) < 1;

  [Fact]
  public void memoryTurnsBackTwoCardsThatDifferAndKeepsAMatchingPairTurned() {
    // Memory is the default unlocked game here, so matchShapes must show its lock and memory must
    // not.
    var run = miniGames();
    Assert.True(active("matchShapes").transform.Find("locked").gameObject.activeSelf);
    Assert.False(active("memory").transform.Find("locked").gameObject.activeSelf);
    Assert.True(run.click("memory"));
    Assert.Equal("memory", run.openScreen);
    Assert.Equal(4, Host.allObjects().Count(g => g.activeInHierarchy && g.GetComponent<MemoryCard>()));
    // Cards 0 and 2 differ, so after the second tap both turn back; cards 0 and 1 are a pair and
    // stay turned, while card 2 stays down.
    tap("card 0");
    Assert.True(turned("card 0"));
    tap("card 2");
    Assert.False(turned("card 0") || turned("card 2"));
    tap("card 0");
    tap("card 1");
    Assert.True(turned("card 0") && turned("card 1"));
    Assert.False(turned("card 2"));
    Assert.True(run.click("quitButton"));
    Assert.Equal("miniGamesScreen(Clone)", run.openScreen);
  }

  [Fact]
  public void aTappedBalloonPopsAndLetsItsCarDown() {
    var run = miniGames(MiniGamesScreen.MiniGameType.BalloonPopping);
    Assert.True(run.click("balloonPopping"));
    Assert.Equal("balloonPopping", run.openScreen);
    // The three seconds let the balloons appear before they are counted, and no balloon car may
    // exist until one is popped.
    Host.stepSeconds(3);
    var balloons = Host.allObjects().Where(g => g.activeInHierarchy && g.GetComponent<Balloon>()).ToArray();
    Assert.Equal(3, balloons.Length);
    Assert.DoesNotContain(Host.allObjects(), g => g.name == "balloonCar(Clone)");
    Assert.True(Host.press(balloons[0]));
    Host.release(balloons[0]);
    // One step after the release, the popped balloon's collider is off while the others stay on,
    // and a single balloon car has appeared at exactly the popped balloon's position.
    Host.step();
    Assert.False(balloons[0].GetComponent<Collider2D>().enabled);
    Assert.True(balloons[1].GetComponent<Collider2D>().enabled);
    var car = Host.allObjects().Single(g => g.name == "balloonCar(Clone)");
    Assert.Equal(balloons[0].transform.position, car.transform.position);
    // It drives only once it lands on the ground.
    Host.step(30);
    var driving = car.GetComponent<Assets.Code.BaseCar>();
    Assert.Equal(Assets.Code.BaseCar.DriveMode.Nothing, driving.driveModeForSounds);
    // A bare box collider on the Terrain layer is made here and collided with the car body, so the
    // drive mode changes from Nothing to AccelerateForward only on contact with the ground, not
    // after the 30 steps of falling.
    var ground = new GameObject("ground", typeof(BoxCollider2D)) { layer = (int) unity_setting_handles.Layers.Terrain };
    Host.collide(driving.body.gameObject, ground);
    Host.step(2);
    Assert.Equal(Assets.Code.BaseCar.DriveMode.AccelerateForward, driving.driveModeForSounds);
  }

  [Fact]
  public void aCarDroppedOnItsHoleSnapsIn() {
    var run = miniGames(MiniGamesScreen.MiniGameType.MatchShapes);
    Assert.True(run.click("matchShapes"));
    Assert.Equal("matchShapes", run.openScreen);
    var camera = active("camera").GetComponent<Camera>();
    var shape = active("shape 0").transform;
    var car = shape.GetChild(0);
    // Mouse input is given in screen pixels, so world positions are projected through the game
    // camera.
    Vector2 screen(Transform t) => camera.WorldToScreenPoint(t.position);
    // Each hole shows the silhouette of the car that fits it.
    var holes = new[] { "hole 0", "hole 1" }.Select(h => active(h).transform).OrderBy(h => !h.GetChild(0).name.StartsWith(car.name)).ToArray();
    // The mouse is pressed over the car, moved over the hole while held, released there, and then
    // 60 steps let the car snap in or go back.
    void drop(Transform hole) {
      Host.setMouse(screen(car), true);
      Host.step();
      Host.setMouse(screen(hole), true);
      Host.step();
      Host.setMouse(screen(hole), false);
      Host.step(60);
    }
    // OrderBy sorts false before true, so the hole whose silhouette child starts with the car's
    // name is holes[0]; on the wrong hole the car returns to its shape's position, and on the
    // right one it takes the hole's position and hides the silhouette.
    drop(holes[1]);
    Assert.Equal(shape.position, car.position);
    drop(holes[0]);
    Assert.Equal(holes[0].position, car.position);
    Assert.False(holes[0].GetChild(0).gameObject.activeSelf);
  }

  [Fact]
  public void aTapWithTheRedPaintColoursThePictureRed() {
    var run = miniGames();
    Assert.True(run.click("coloringBook"));
    Assert.Equal("coloringBook", run.openScreen);
    Assert.True(run.click("picture"));
    Assert.Equal("coloring", run.openScreen);
    var picture = active("picture").GetComponent<SpriteRenderer>();
    // The picture's colour is saved first, to show that choosing red changes only the
    // picked-colour swatch, not the picture.
    var white = picture.material.color;
    tap("red");
    Assert.Equal(Color.red, active("pickedColor").GetComponent<SpriteRenderer>().material.color);
    Assert.Equal(white, picture.material.color);
    // Pressing the mouse for one step at the picture's screen position applies the picked colour;
    // the pointer is then moved to the screen corner.
    Host.setMouse(active("camera").GetComponent<Camera>().WorldToScreenPoint(picture.transform.position), true);
    Host.step();
    Host.setMouse(Vector2.zero);
    Assert.Equal(Color.red, picture.material.color);
  }

  [Fact]
  public void aPuzzlePartDroppedOnItsPlaceSnapsAndTheLastOneCompletesThePicture() {
    var run = miniGames();
    Assert.True(run.click("puzzle"));
    Assert.Equal("puzzle", run.openScreen);
    Assert.True(run.click("puzzle 1"));
    Assert.StartsWith("puzzleSolve", run.openScreen);
    var slotted = active("slottedPartsContainer").transform;
    // The part is dragged from where it is to the target, and 1.5 seconds let it snap into place
    // or move back.
    void drop(string part, Vector2 at) {
      var go = active(part);
      Host.drag(go, go.transform.position, at);
      Host.stepSeconds(1.5f);
    }
    // The first part's place is the zone's left half (centred at -200, -100), the second's the right half.
    drop("part 1, 0", new Vector2(-200, -100));
    // Part 1, 0 dropped on the first place at (-200, -100) is not taken into the slotted
    // container, while part 0, 0 dropped ten units off at (-190, -90) is taken and lands exactly
    // on (-200, -100).
    Assert.NotEqual(slotted, active("part 1, 0").transform.parent);
    drop("part 0, 0", new Vector2(-190, -90));
    Assert.Equal(slotted, active("part 0, 0").transform.parent);
    Assert.Equal(new Vector3(-200, -100), active("part 0, 0").transform.localPosition);
    // Retry appears only when the last part is placed, so it must be absent after the first
    // correct drop and present after the second.
    Assert.False(active("retry"));
    drop("part 1, 0", new Vector2(0, -100));
    Assert.Equal(slotted, active("part 1, 0").transform.parent);
    Assert.True(active("retry"));
  }
}
