/*
 * Builds each scene's objects on demand: Register maps scene names to builder methods in
 * PlayerLoop, and a scene load calls the matching builder, which creates objects, adds components
 * and fills their fields through the small helpers at the bottom. Builders run while PlayerLoop is
 * loading, so Awake waits until the builder returns and sees every field already set. Objects
 * passed to PlayerLoop.Prefab leave the scene and serve only as templates for Instantiate.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's scenes as the Unity scenes hold them: objects, components and field values, with
/// blank placeholders for the art (a renderer with a named material, a text, a named clip).
/// </summary>
public static class Scenes {
  /// <summary>
  /// Must run before the first scene loads, because LoadPendingScene indexes the dictionary by
  /// name; an unregistered or misspelled name, such as "Stage1" for "Stage 1", throws.
  /// </summary>
  public static void Register() {
    PlayerLoop.AddScene("BootSequence", BootSequenceScene);
    // Builds nothing, so Camera.main is null in this scene and printed frames have no camera line.
    PlayerLoop.AddScene("Title", () => { });
    PlayerLoop.AddScene("Stage 1", StageScene);
    PlayerLoop.AddScene("EndGame", EndGameScene);
    PlayerLoop.AddScene("LevelGenerator", LevelGeneratorScene);
  }

  static void BootSequenceScene() {
    MainCamera(new Vector3(0f, 0f, -10f));
    GameObject boot = Make("Boot Sequence");
    boot.AddComponent<BootSequence>().startColor = new Color(0.1f, 0.4f, 0.8f);
    Sound(boot, "Boot", 8f);
    boot.AddComponent<MeshRenderer>().sharedMaterial = new Material("Logo");
  }

  static void EndGameScene() {
    MainCamera(new Vector3(0f, 0f, -10f));
    Make("End Game").AddComponent<EndGame>();
  }

  static void LevelGeneratorScene() {
    MainCamera(new Vector3(0f, 2f, -6f));
    LevelGenerator levelGenerator = Make("Level Generator").AddComponent<LevelGenerator>();
    levelGenerator.gatePrefab = GatePrefab(1, new Material("GateWall"));
    levelGenerator.gateCount = 8;
    levelGenerator.gateDistance = 20f;
  }

  static void StageScene() {
    Material gateGlow = new Material("GateGlow");
    Material gateHighlight = new Material("GateHighlight");
    Material gateWall = new Material("GateWall");
    Material gridx32 = new Material("Gridx32");
    Material bowWave = new Material("BowWave");
    Material glow = new Material("Glow");
    Material icon = new Material("Icon");

    // Made before the UI camera, because Camera.main becomes the first object in creation order
    // that has a Camera; swapping the two would make frame prints report the UI camera.
    MainCamera(new Vector3(0f, 2f, -6f)).gameObject.AddComponent<VesselCamera>();

    GameObject hudObject = Make("HUD");
    GameHud hud = hudObject.AddComponent<GameHud>();
    hud.uiCamera = Make("UI Camera", hudObject).AddComponent<Camera>();
    hud.uiCamera.orthographicSize = 5f;
    hud.boxBtnShapesObject = Make("Shape Buttons", hudObject);
    GameObject[] buttons = DrawRow("Button", hud.boxBtnShapesObject, new Material("Button"), 5);
    // DrawRow numbers from 1, so buttons[3] is Button4 and buttons[4] is Button5.
    hud.btn4Object = buttons[3];
    hud.btn5Object = buttons[4];
    hud.glow4Renderer = Draw("Glow", buttons[3], glow);
    hud.glow5Renderer = Draw("Glow", buttons[4], glow);
    hud.boxCardObject = Make("Stage Card", hudObject);
    hud.bkgBlack = Draw("Black", hud.boxCardObject, new Material("Black")).gameObject;
    hud.txtStageName = Text("Stage Name", hud.boxCardObject, "");
    hud.txtLives = Text("Lives", hud.boxCardObject, "");
    hud.boxHealthObject = Make("Health", hudObject);
    hud.iconHealthObjects = DrawRow("Icon", hud.boxHealthObject, icon, 3);
    hud.boxScore = Make("Score", hudObject);
    hud.txtScoreValue = Text("Value", hud.boxScore, "0");
    hud.boxNextGate = Make("Next Gate", hudObject);
    hud.nextGateGlowRenderer = Draw("Glow", hud.boxNextGate, glow);
    // A disabled renderer is left out of printed frames until something enables it.
    hud.nextGateGlowRenderer.enabled = false;
    hud.nextGateIconObjects = DrawRow("Key", hud.boxNextGate, icon, 5);
    hud.boxGatesPassed = Make("Gates Passed", hudObject);
    hud.txtGatesPassed = Text("Value", hud.boxGatesPassed, "0");
    hud.boxChatObject = Make("Chat", hudObject);
    hud.txtChat = Text("Text", hud.boxChatObject, "");

    StageManager stageManager = Make("Stage").AddComponent<StageManager>();
    stageManager.startDistance = 50f;
    stageManager.gateDistance = 25f;
    // Keys run 1 to 5, so index 0 holds the gate with child Key1, matching EKeyType.Key1 = 0; all
    // five share the GateWall material.
    stageManager.gatePrefabs = Enumerable.Range(1, 5).Select(key => GatePrefab(key, gateWall)).ToArray();
    // Prefab takes the holder out of the scene, so it never updates or prints; only copies made by
    // Instantiate run.
    stageManager.gateHolderPrefab = PlayerLoop.Prefab(Make("Gate Holder"));
    GameObject bowWaveObject = Make("BowWave");
    bowWaveObject.AddComponent<BowWave>();
    bowWaveObject.AddComponent<MeshRenderer>().sharedMaterial = bowWave;
    stageManager.bowWavePrefab = PlayerLoop.Prefab(bowWaveObject);
    stageManager.introChatText = "INCOMING TRANSMISSION\n\nTAKE EACH GATE'S SHAPE WITH KEYS 1 TO 5\n\nPRESS RETURN TO LAUNCH";
    stageManager.finishChatText = "ALL GATES PASSED\n\nTRENCH CLEARED\n\nPRESS RETURN TO CONTINUE";

    GameObject vesselObject = Make("Vessel");
    // keyObjects is set before Awake runs after the build, so Vessel.Awake can show Key1 and hide
    // Key2 to Key5.
    vesselObject.AddComponent<Vessel>().keyObjects = DrawRow("Key", vesselObject, new Material("Vessel"), 5);

    GameObject music = Make("Music");
    MusicManager musicManager = music.AddComponent<MusicManager>();
    musicManager.audioBass = Sound(Make("Bass", music), "Bass", 2f);
    musicManager.audioCymbal = Sound(Make("Cymbal", music), "Cymbal", 3f);
    musicManager.audioDrums = Sound(Make("Drums", music), "Drums", 2f);
    musicManager.audioLead = Sound(Make("Lead", music), "Lead", 2f);

    SoundManager soundManager = Make("Sound").AddComponent<SoundManager>();
    soundManager.passGateClip = new AudioClip { name = "PassGate", length = 0.5f };
    soundManager.hurt1Clip = new AudioClip { name = "Hurt1", length = 0.5f };
    soundManager.hurt2Clip = new AudioClip { name = "Hurt2", length = 0.5f };
    soundManager.explodeClip = new AudioClip { name = "Explode", length = 2f };

    ShaderManager shaderManager = Make("Shaders").AddComponent<ShaderManager>();
    shaderManager.GateGlow = gateGlow;
    shaderManager.GateHighlight = gateHighlight;
    shaderManager.GateWall = gateWall;
    shaderManager.Gridx32 = gridx32;
    shaderManager.BowWave = bowWave;

    GameObject trench = Make("Trench");
    GameObject[] pieces = DrawRow("Piece", trench, gridx32, 8);
    for (int i = 0; i < pieces.Length; i++) {
      // Pieces sit 50 apart at y -2: index 3 goes to z 150 and the last, index 7, to z 350; the
      // trench root is at the origin, so local and world positions agree.
      pieces[i].transform.position = new Vector3(0f, -2f, 50f * i);
    }
    trench.AddComponent<TrenchManager>().trenchObjects = pieces;
    trench.AddComponent<ScrollingUVs>().meshRenderers = pieces.Select(piece => piece.GetComponent<MeshRenderer>()).ToArray();
  }

  static GameObject Make(string name, GameObject parent = null) {
    GameObject gameObject = new GameObject(name);
    // A null parent leaves a root object; the Transform.parent setter keeps the world position,
    // which for a fresh object is the origin.
    gameObject.transform.parent = parent?.transform;
    return gameObject;
  }

  static Camera MainCamera(Vector3 position) {
    GameObject cameraObject = Make("Main Camera");
    cameraObject.transform.position = position;
    Camera camera = cameraObject.AddComponent<Camera>();
    camera.backgroundColor = Color.black;
    return camera;
  }

  static MeshRenderer Draw(string name, GameObject parent, Material material) {
    MeshRenderer meshRenderer = Make(name, parent).AddComponent<MeshRenderer>();
    meshRenderer.sharedMaterial = material;
    return meshRenderer;
  }

  /// <summary>
  /// count objects named name1, name2 and on, each drawn with the material.
  /// </summary>
  static GameObject[] DrawRow(string name, GameObject parent, Material material, int count) {
    // For example ("Key", parent, material, 5) gives Key1 to Key5, all children of parent.
    return Enumerable.Range(1, count).Select(i => Draw(name + i, parent, material).gameObject).ToArray();
  }

  static TextMesh Text(string name, GameObject parent, string text) {
    TextMesh textMesh = Make(name, parent).AddComponent<TextMesh>();
    textMesh.text = text;
    return textMesh;
  }

  static AudioSource Sound(GameObject gameObject, string clip, float length) {
    AudioSource source = gameObject.AddComponent<AudioSource>();
    // Each call makes its own clip; isPlaying compares the time since Play with this length.
    source.clip = new AudioClip { name = clip, length = length };
    return source;
  }

  /// <summary>
  /// A gate with a child renderer named after its key.
  /// </summary>
  static GameObject GatePrefab(int key, Material material) {
    GameObject gate = Make("Gate");
    gate.AddComponent<Gate>();
    Draw("Key" + key, gate, material);
    // Prefab removes the gate and its child from the scene list, so the load's wake pass never
    // reaches them and Awake runs only on Instantiate copies.
    return PlayerLoop.Prefab(gate);
  }
}
