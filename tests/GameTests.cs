/*
 * Runs whole scenes through PlayerLoop, feeds it timed key lines read by Program.ReadKeys, and
 * checks both the printed log and live objects such as GameHud.Instance, Vessel.Instance and
 * StageManager.Instance. Play is the base step; Frame, Until and FlyGates build on it, and Launch
 * gets a stage flying. All of them share the static output writer, the engine's singletons and
 * Time, which is why test parallelization is turned off. A Play with no scene continues whatever
 * scene was loaded last, so each test loads its own scene before stepping it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes in the engine stand-in's player loop, presses keys as a player would
/// and checks what the player would see and hear.
/// </summary>
public class GameTests {
  /// <summary>
  /// Replaced on every scene load, so output.ToString() holds only what was printed since the
  /// current test's latest load.
  /// </summary>
  static StringWriter output = new StringWriter();

  /// <summary>
  /// A static constructor runs once, before the first test touches the class, so scene registration
  /// happens a single time per run.
  /// </summary>
  static GameTests() {
    Scenes.Register();
  }

  /// <summary>
  /// Loads the scene when one is named, then runs for seconds with `TIME KEY` lines; returns all
  /// that was printed since the load.
  /// </summary>
  static string Play(string scene, float seconds, string keys = "") {
    // With a null scene the writer is kept, so text keeps accumulating and Frame can slice out
    // just the newest part.
    if (scene != null) {
      output = new StringWriter();
      // The new writer is handed to PlayerLoop before LoadScene, so anything printed during the
      // load lands in it.
      PlayerLoop.output = output;
      SceneManager.LoadScene(scene);
    }
    // An empty keys string yields no key events, so the loop only advances time.
    PlayerLoop.Run(seconds, Program.ReadKeys(new StringReader(keys)));
    return output.ToString();
  }

  /// <summary>
  /// Return at 0.05 s ends the intro chat, as the Return test checks, so FlyGates starts with the
  /// vessel flying.
  /// </summary>
  static string Launch() => Play("Stage 1", 0.1f, "0.05 Return");

  /// <summary>
  /// Runs one frame and returns what it printed of itself.
  /// </summary>
  static string Frame() {
    // The builder's length before the run; Substring(start) drops everything earlier. The `frame`
    // entry, as in the boot test, is what puts this frame's listing into the output.
    int start = output.GetStringBuilder().Length;
    return Play(null, Time.deltaTime, "0 frame").Substring(start);
  }

  /// <summary>
  /// For example, Lines(boot, "1.05 frame")[0] is the first printed line containing that text.
  /// </summary>
  static string[] Lines(string text, string part) => text.Split('\n').Where(line => line.Contains(part)).ToArray();

  /// <summary>
  /// Reads the number between " z " and the first colon: "Trench/Piece1 z 400.00: Gridx32 …" gives
  /// 400. The invariant culture makes the dot parse in any locale.
  /// </summary>
  static float Z(string line) => float.Parse(line.Split(" z ")[1].Split(':')[0], CultureInfo.InvariantCulture);

  /// <summary>
  /// AllowThousands lets a grouped score text parse.
  /// </summary>
  static int Score() => int.Parse(GameHud.Instance.txtScoreValue.text, NumberStyles.AllowThousands);

  /// <summary>
  /// Runs frame by frame until the condition holds, for 10 s at most; returns the time since the
  /// scene's load.
  /// </summary>
  static float Until(Func<bool> condition) {
    // The condition is checked before each step, so one that already holds costs no frames. After
    // 600 steps the loop stops without failing and leaves the caller's asserts to notice.
    for (int i = 0; i < 600 && !condition(); i++) {
      Play(null, Time.deltaTime);
    }
    // Returns the level time rather than an elapsed count, so two results subtract to an interval,
    // as the music test does.
    return Time.timeSinceLevelLoad;
  }

  /// <summary>
  /// Flies through count gates, pressing each gate's key, or the key keyOffset after it, as it comes.
  /// </summary>
  static void FlyGates(int count, int keyOffset = 0) {
    // Index i is taken as the i-th gate flown through, since the passed count is used to pick the
    // next one.
    Gate[] gates = StageManager.Instance.GetComponentsInChildren<Gate>();
    for (int i = 0; i < count; i++) {
      string passed = GameHud.Instance.txtGatesPassed.text;
      // Maps keyId 0–4 to Alpha1–Alpha5. With keyId 3 and offset 1, (3 + 1) % 5 + 1 = 5 presses
      // Alpha5; keyId 4 wraps to Alpha1, so any offset from 1 to 4 always picks a wrong key.
      Play(null, Time.deltaTime, $"0 Alpha{(gates[int.Parse(passed)].keyId + keyOffset) % 5 + 1}");
      // The counter also changes on a hit, which the death test relies on when it flies three
      // gates with wrong keys.
      Until(() => GameHud.Instance.txtGatesPassed.text != passed);
    }
  }

  [Fact]
  public void BootSequenceFlashesPlaysShowsItsMeshAndLoadsTitle() {
    // The 1.21 request is looked up below under 1.22, the time the loop printed for it.
    string boot = Play("BootSequence", 9.5f, "1.05 frame\n1.21 frame\n1.9 frame\n2.1 frame\n6.7 frame\n6.9 frame");
    Assert.Contains("background RGBA(1.00, 1.00, 1.00, 1.00)", Lines(boot, "1.05 frame")[0]);
    Assert.Contains("background RGBA(0.10, 0.40, 0.80, 1.00)", Lines(boot, "1.22 frame")[0]);
    Assert.Contains("1.22 play Boot", boot);
    // Only the 2.10 and 6.70 frames list the mesh; the 1.9 and 6.9 frames, just outside them, do
    // not.
    Assert.Equal(new[] { "2.10", "6.70" }, Lines(boot, "Boot Sequence z").Select(line => line.Substring(0, 4)));
    Assert.EndsWith("9.22 scene Title\n", boot);

    Assert.EndsWith("0.50 scene Title\n", Play("BootSequence", 1f, "0.5 Return"));
    Assert.EndsWith("0.50 open http://jam-entry.example/preview\n0.50 quit\n", Play("BootSequence", 3f, "0.5 Escape"));
  }

  [Fact]
  public void EndGameReturnLoadsTitleAndEscapeQuits() {
    Assert.EndsWith("0.50 scene Title\n", Play("EndGame", 1f, "0.5 Return"));
    Assert.EndsWith("0.50 quit\n", Play("EndGame", 3f, "0.5 Escape"));
  }

  [Fact]
  public void StageCardNamesTheStageAndStoredLivesThenTheIntroChatShows() {
    // Written before the load so the stage reads two stored lives. It is deleted in finally, so
    // the reload below, with nothing stored, shows 0.
    File.WriteAllText("playerprefs.txt", "lives=2\n");
    try {
      Play("Stage 1", Time.deltaTime);
    }
    finally {
      File.Delete("playerprefs.txt");
    }
    Assert.Equal("Stage 1", GameHud.Instance.txtStageName.text);
    Assert.Equal("VESSELS REMAINING: 2", GameHud.Instance.txtLives.text);
    Assert.False(GameHud.Instance.boxCardObject.activeSelf);
    // The card is already hidden after one frame, and the next frame shows the chat.
    Assert.Contains("HUD/Chat/Text: \"INCOMING TRANSMISSION", Frame());

    Play("Stage 1", Time.deltaTime);
    Assert.Equal("VESSELS REMAINING: 0", GameHud.Instance.txtLives.text);
  }

  [Fact]
  public void ReturnEndsTheIntroChatShowsTheHudAndTheVesselFlies() {
    Play("Stage 1", 1f);
    // Without Return the vessel stays at z 0 for a whole second.
    Assert.Equal(0f, Vessel.Instance.transform.position.z);

    Play(null, 1f, "0 Return");
    GameHud hud = GameHud.Instance;
    Assert.False(hud.boxChatObject.activeSelf);
    Assert.True(hud.boxScore.activeSelf && hud.boxHealthObject.activeSelf && hud.boxGatesPassed.activeSelf);
    Assert.Equal(EVesselState.Flying, Vessel.Instance.vesselState);
    Assert.True(Vessel.Instance.transform.position.z > 0f);
  }

  [Fact]
  public void TheGatesKeyPassesItAndAnotherKeyIsHit() {
    Launch();
    FlyGates(1);
    Assert.Equal("120", GameHud.Instance.txtScoreValue.text);
    Assert.Equal("1", GameHud.Instance.txtGatesPassed.text);
    Assert.Contains("play PassGate", output.ToString());
    Assert.NotNull(GameObject.Find("z - Sound PassGate"));
    Assert.Contains("BowWave(Clone) z", Frame());
    // One passed gate raises the speed scalar to 1.2; the hit below brings it back to 1.
    Assert.Equal(1.2f, StageManager.Instance.GetSpeedScalar(), 4);

    FlyGates(1, 1);
    Assert.Equal(new[] { true, true, false }, GameHud.Instance.iconHealthObjects.Select(icon => icon.activeSelf));
    Assert.Contains("play Hurt1", output.ToString());
    Assert.Null(GameObject.Find("z - Sound PassGate"));
    Assert.Equal("120", GameHud.Instance.txtScoreValue.text);
    Assert.Equal(1f, StageManager.Instance.GetSpeedScalar());
  }

  [Fact]
  public void TheThirdHitKillsTheVesselAndReturnReloads() {
    Launch();
    // Three wrong keys give three hits, which empty all three health icons.
    FlyGates(3, 1);
    float z = Vessel.Instance.transform.position.z;
    string dying = Play(null, 1f);
    Assert.Equal(EVesselState.Dying, Vessel.Instance.vesselState);
    // The vessel's z stays frozen once it is dying.
    Assert.Equal(z, Vessel.Instance.transform.position.z);
    Assert.Contains("play Explode", dying);
    Assert.Contains("stop Bass", dying);
    Assert.Single(Lines(dying, "play Cymbal"));
    Assert.False(GameHud.Instance.boxHealthObject.activeSelf || GameHud.Instance.boxChatObject.activeSelf);
    Assert.All(GameHud.Instance.iconHealthObjects, icon => Assert.False(icon.activeSelf));

    Play(null, 1.1f);
    Assert.StartsWith("PROCESS COMPLETE", GameHud.Instance.txtChat.text);
    Assert.EndsWith("scene Title\n", Play(null, 0.1f, "0 Return"));
  }

  [Fact]
  public void PassingAllGatesFinishesAndReturnReloads() {
    Launch();
    FlyGates(64);
    Assert.Equal(EStageState.PassedLastGate, StageManager.Instance.stageState);
    Assert.Equal(StageManager.Instance.finishChatText, GameHud.Instance.txtChat.text);
    Assert.DoesNotContain("stop Bass", output.ToString());
    // Cuts each Trench line at its first colon and drops its first four characters, leaving piece
    // names and places to compare between two frames.
    string TrenchPlaces() => string.Join("\n", Lines(Frame(), "Trench/").Select(line => line.Split(':')[0].Substring(4)));
    string trench = TrenchPlaces();

    Until(() => StageManager.Instance.stageState == EStageState.Finish);
    float cameraZ = Camera.main.transform.position.z;
    Play(null, 3f);
    // After Finish, 3 s pass with neither the camera nor the trench moving, and Bass is stopped
    // exactly once.
    Assert.Equal(cameraZ, Camera.main.transform.position.z);
    Assert.Equal(trench, TrenchPlaces());
    Assert.Single(Lines(output.ToString(), "stop Bass"));
    Assert.EndsWith("scene Title\n", Play(null, 0.1f, "0 Return"));
  }

  [Fact]
  public void ScoreForAGateGrowsWithProgress() {
    Launch();
    // Each pair is (gates flown first, points for the next gate). Counted up, the 17th gate is
    // worth 300 and the 18th 600, the 33rd 600 and the 34th 900, the 49th 900 and the 50th 1200.
    foreach ((int gatesBefore, int points) in new[] { (16, 300), (0, 600), (14, 600), (0, 900), (14, 900), (0, 1200) }) {
      FlyGates(gatesBefore);
      int score = Score();
      FlyGates(1);
      Assert.Equal(points, Score() - score);
    }
  }

  [Fact]
  public void HudShowsTheNextGateAtSpeedAndShapeButtonsWithProgress() {
    Launch();
    GameHud hud = GameHud.Instance;
    Gate[] gates = StageManager.Instance.GetComponentsInChildren<Gate>();
    FlyGates(7);
    Assert.False(hud.boxNextGate.activeSelf);
    FlyGates(1);
    Assert.True(hud.boxNextGate.activeSelf);
    // After 8 gates exactly one icon shows: the keyId of gates[8], the next gate.
    Assert.Equal(new[] { gates[8].keyId }, Enumerable.Range(0, 5).Where(i => hud.nextGateIconObjects[i].activeSelf));

    FlyGates(3);
    // Button 4 appears after 12 gates. Its glow is off after 15, when the scalar is 3. Button 5
    // appears after 28 gates.
    Assert.False(hud.btn4Object.activeSelf);
    FlyGates(1);
    Assert.True(hud.btn4Object.activeSelf && hud.glow4Renderer.enabled);
    FlyGates(3);
    Assert.False(hud.glow4Renderer.enabled);
    Assert.Equal(3f, StageManager.Instance.GetSpeedScalar());

    FlyGates(12);
    Assert.False(hud.btn5Object.activeSelf);
    FlyGates(1);
    Assert.True(hud.btn5Object.activeSelf && hud.glow5Renderer.enabled);
  }

  [Fact]
  public void HudBoundsHealthAndIgnoresTheNextGateWhileHidden() {
    Play("Stage 1", 0.1f);
    GameHud hud = GameHud.Instance;
    // Out-of-range health shows all icons or none, and SetNextGateId while the box is hidden
    // leaves every icon active.
    hud.SetHealth(5);
    Assert.All(hud.iconHealthObjects, icon => Assert.True(icon.activeSelf));
    hud.SetHealth(-1);
    Assert.All(hud.iconHealthObjects, icon => Assert.False(icon.activeSelf));
    hud.SetNextGateId(2);
    Assert.All(hud.nextGateIconObjects, icon => Assert.True(icon.activeSelf));
  }

  [Fact]
  public void MusicLayersChangeAtBarBoundaries() {
    Launch();
    MusicManager music = MusicManager.Instance;
    float start = Until(() => music.audioBass.isPlaying);
    // Bass starts near 0.3 s. The bar length is taken as the time from that start until the lead
    // reaches 0.25.
    Assert.Equal(0.3f, start, 1);
    float lead = Until(() => music.audioLead.volume == 0.25f);
    float bar = lead - start;
    FlyGates(15);
    float passed = Time.timeSinceLevelLoad;
    float drums = Until(() => music.audioDrums.volume == 1f);
    Assert.InRange(drums - passed, 0f, bar);
    FlyGates(16);
    float leadOff = Until(() => music.audioLead.volume == 0f);
    foreach (float change in new[] { drums, leadOff }) {
      // Each later change falls a whole number of bars after the lead's, to three places.
      Assert.Equal(Math.Round((change - lead) / bar), (change - lead) / bar, 3);
    }
  }

  [Fact]
  public void TrackBendEasesTheMaterialsAndResetsThemWhenTheStageGoes() {
    Play("Stage 1", 0.1f);
    ShaderManager shaders = ShaderManager.Instance;
    Material[] materials = { shaders.GateGlow, shaders.GateHighlight, shaders.GateWall, shaders.Gridx32, shaders.BowWave };
    shaders.SetCurve(10f, -4f, 1f);
    Play(null, 0.5f);
    // Half a second covers half the way to (10, -4). The next half second, aimed at zero, moves
    // from 5 to 2.5, so both steps halve the remaining difference.
    Assert.All(materials, material => Assert.Contains("_Offset=(5.00, -2.00, 0.00, 0.00)", material.ToString()));
    shaders.SetCurve(0f, 0f, 1f);
    Play(null, 0.5f);
    Assert.All(materials, material => Assert.Contains("_Offset=(2.50, -1.00, 0.00, 0.00)", material.ToString()));

    Play("Title", 0f);
    // Loading another scene resets every shared material's offset to zero.
    Assert.All(materials, material => Assert.Contains("_Offset=(0.00, 0.00, 0.00, 0.00)", material.ToString()));
  }

  [Fact]
  public void TrenchPieceMovesToTheEndOnceTheVesselPassesThePieceTwoAheadOfIt() {
    Launch();
    FlyGates(2);
    Assert.Contains("Trench/Piece1 z 0.00", Frame());
    FlyGates(1);
    string frame = Frame();
    // After the third gate, Piece1 jumps from 0 to 400 while Piece2 stays at 50.
    Assert.Contains("Trench/Piece1 z 400.00", frame);
    Assert.Contains("Trench/Piece2 z 50.00", frame);
  }

  [Fact]
  public void TrenchScrollsBowWavesMoveAndGoAndOnlyNearGatesAreDrawn() {
    Play("Stage 1", 0.5f);
    string frame = Frame();
    // Before launch, at 0.5 s, the texture is already scrolling, and Gates 0–5 are drawn but Gate
    // 6 is not.
    Assert.Contains("Trench/Piece1 z 0.00: Gridx32 _Offset=(0.00, 0.00, 0.00, 0.00) _MainTex=(0.52, 0.00)", frame);
    Assert.Contains("Stage/Gate 5/", frame);
    Assert.DoesNotContain("Stage/Gate 6/", frame);

    Play(null, 0.1f, "0 Return");
    FlyGates(1);
    float z = Z(Lines(Frame(), "BowWave(Clone) z")[0]);
    // Key5 takes none of the first ten gates, so no more bow waves come.
    Play(null, 1f - Time.deltaTime, "0 Alpha5");
    frame = Frame();
    // In one second the bow wave moves 40 units, and the gate left behind is no longer drawn.
    Assert.Equal(z + 40f, Z(Lines(frame, "BowWave(Clone) z")[0]), 2);
    Assert.DoesNotContain("Stage/Gate 0/", frame);
    Play(null, 9f);
    // Nine seconds later the bow wave is gone.
    Assert.DoesNotContain("BowWave(Clone)", Frame());
  }

  [Fact]
  public void TimeHackTurnsTheBackgroundGreenAndHalvesTheSpeed() {
    Play("Stage 1", 2f, "0.05 Return");
    float z = Vessel.Instance.transform.position.z;
    // The same two seconds are run twice; with H pressed the vessel covers half the distance.
    Play("Stage 1", 2f, "0.05 Return\n0.05 H");
    Assert.Equal(new Color(0.05f, 0.2f, 0.05f), Camera.main.backgroundColor);
    Assert.Equal(z / 2f, Vessel.Instance.transform.position.z, 3);
  }

  [Fact]
  public void EscapeInTheStageLoadsBootSequence() {
    Play("Stage 1", 1f, "0.5 Escape");
    Assert.Equal("BootSequence", SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void LevelGeneratorPlacesItsGatesGateDistanceApart() {
    Play("LevelGenerator", 0f);
    // The eight generated gates sit 20 units apart, from z 20 to z 160.
    Assert.Equal(new[] { 20f, 40f, 60f, 80f, 100f, 120f, 140f, 160f }, Lines(Frame(), "Gate(Clone)/Key1").Select(Z));
  }
}
