// Stand-in for the Unity engine's player loop: it builds the registered scenes, runs frames of a
// fixed 1/60 s and prints, each line led by the time in seconds, what a screen and speakers would
// give a player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public static class PlayerLoop {
    public static TextWriter output = Console.Out;

    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<(GameObject gameObject, float time)> destroyed = new List<(GameObject, float)>();
    internal static readonly List<(MonoBehaviour behaviour, string name, IEnumerator routine, int frame)> coroutines = new List<(MonoBehaviour, string, IEnumerator, int)>();
    internal static readonly List<(MonoBehaviour behaviour, string name, float time)> invokes = new List<(MonoBehaviour, string, float)>();
    internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    internal static string sceneName;
    internal static string pendingScene;
    internal static bool isQuitting;
    internal static int frame;
    internal static int levelFrame;

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static bool isLoading;
    static int firstFrame;

    /// <summary>
    /// A scene by name, with the builder that creates its objects.
    /// </summary>
    public static void AddScene(string name, Action build) {
      scenes[name] = build;
    }

    /// <summary>
    /// Takes an object built with a scene out of it, with its children, as a prefab for a script's
    /// field: no Awake, no Update, not drawn.
    /// </summary>
    public static GameObject Prefab(GameObject root) {
      objects.Remove(root);
      foreach (Transform child in root.transform.children) {
        Prefab(child.gameObject);
      }
      return root;
    }

    /// <summary>
    /// Runs frames for the given seconds, or until quit. Each key goes down for one frame at its
    /// time from the start of the run; the key `frame` prints a frame there. Printed times count
    /// from the start of the run.
    /// </summary>
    public static void Run(float seconds, IEnumerable<(float time, string key)> input) {
      Queue<(float time, string key)> keys = new Queue<(float, string)>(input.OrderBy(k => k.time));
      firstFrame = frame;
      isQuitting = false;
      LoadPendingScene();
      while (frame - firstFrame < Math.Round(seconds / Time.deltaTime) && !isQuitting) {
        frame++;
        levelFrame++;
        keysDown.Clear();
        bool isFramePrinted = false;
        while (keys.Count > 0 && keys.Peek().time <= (frame - firstFrame) * Time.deltaTime + 0.0001f) {
          string key = keys.Dequeue().key;
          if (key == "frame") {
            isFramePrinted = true;
          }
          else {
            keysDown.Add(Enum.Parse<KeyCode>(key));
          }
        }
        Step();
        if (isFramePrinted) {
          PrintFrame();
        }
      }
    }

    internal static void Print(string line) {
      output.WriteLine($"{(frame - firstFrame) * Time.deltaTime:0.00} {line}");
    }

    /// <summary>
    /// Awake, at once, for the behaviours of an active object that enters the loaded scene.
    /// </summary>
    internal static void Wake(GameObject gameObject) {
      if (isLoading || !gameObject.activeInHierarchy) {
        return;
      }
      foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList()) {
        behaviour.awoken = true;
        Send(behaviour, "Awake");
      }
    }

    /// <summary>
    /// Copies an object with its children and their components, field values and all.
    /// </summary>
    internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
      GameObject copy = Copy(original, null);
      copy.name = original.name + "(Clone)";
      copy.transform.position = position;
      copy.transform.rotation = rotation;
      WakeAll(copy);
      return copy;
    }

    internal static void StartCoroutine(MonoBehaviour behaviour, string name) {
      IEnumerator routine = (IEnumerator)Send(behaviour, name);
      if (routine.MoveNext()) {
        coroutines.Add((behaviour, name, routine, frame));
      }
    }

    static GameObject Copy(GameObject original, Transform parent) {
      GameObject copy = new GameObject(original.name) { activeSelf = original.activeSelf };
      copy.transform.parent = parent;
      copy.transform.localPosition = original.transform.localPosition;
      copy.transform.rotation = original.transform.rotation;
      copy.transform.localScale = original.transform.localScale;
      copy.components.AddRange(original.components.Where(c => c != original.transform).Select(c => c.CloneFor(copy)));
      foreach (Transform child in original.transform.children) {
        Copy(child.gameObject, copy.transform);
      }
      return copy;
    }

    static void WakeAll(GameObject gameObject) {
      Wake(gameObject);
      foreach (Transform child in gameObject.transform.children.ToList()) {
        WakeAll(child.gameObject);
      }
    }

    static object Send(MonoBehaviour behaviour, string name) {
      if (!methods.TryGetValue((behaviour.GetType(), name), out MethodInfo method)) {
        method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        methods[(behaviour.GetType(), name)] = method;
      }
      return method?.Invoke(behaviour, null);
    }

    static List<MonoBehaviour> Live() {
      return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
    }

    /// <summary>
    /// One frame: Start then Update, coroutines, due Invoke calls, LateUpdate, then Destroy and any
    /// pending scene load.
    /// </summary>
    static void Step() {
      List<MonoBehaviour> behaviours = Live();
      foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
        behaviour.started = true;
        Send(behaviour, "Start");
      }
      foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled)) {
        Send(behaviour, "Update");
      }

      foreach (var coroutine in coroutines.Where(c => c.frame < frame).ToList()) {
        if (coroutines.Contains(coroutine) && (!coroutine.behaviour.gameObject.activeInHierarchy || !coroutine.routine.MoveNext())) {
          coroutines.Remove(coroutine);
        }
      }

      foreach (var invoke in invokes.Where(i => i.time <= Time.time + 0.0001f).ToList()) {
        invokes.Remove(invoke);
        Send(invoke.behaviour, invoke.name);
      }

      foreach (MonoBehaviour behaviour in Live()) {
        Send(behaviour, "LateUpdate");
      }

      foreach (var destroy in destroyed.Where(d => d.time <= Time.time + 0.0001f).ToList()) {
        destroyed.Remove(destroy);
        destroy.gameObject.transform.parent?.children.Remove(destroy.gameObject.transform);
        Remove(destroy.gameObject);
      }
      LoadPendingScene();
    }

    static void Remove(GameObject gameObject) {
      foreach (Transform child in gameObject.transform.children) {
        Remove(child.gameObject);
      }
      foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken)) {
        Send(behaviour, "OnDestroy");
      }
      objects.Remove(gameObject);
      coroutines.RemoveAll(c => c.behaviour.gameObject == gameObject);
      invokes.RemoveAll(i => i.behaviour.gameObject == gameObject);
    }

    /// <summary>
    /// The old scene's objects go, the new scene's are built and woken, and its time starts again.
    /// </summary>
    static void LoadPendingScene() {
      if (pendingScene == null) {
        return;
      }
      foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null).ToList()) {
        Remove(gameObject);
      }
      destroyed.Clear();
      sceneName = pendingScene;
      pendingScene = null;
      levelFrame = 0;
      Print("scene " + sceneName);

      isLoading = true;
      scenes[sceneName]();
      isLoading = false;
      Camera.main = objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
      for (int i = 0; i < objects.Count; i++) {
        Wake(objects[i]);
      }
    }

    /// <summary>
    /// The main camera, then each drawn renderer and each shown text, by its path in the hierarchy.
    /// </summary>
    static void PrintFrame() {
      if (Camera.main != null) {
        Print($"frame: camera z {Camera.main.transform.position.z:0.00}, field of view {Camera.main.fieldOfView:0.0}, background {Camera.main.backgroundColor}");
      }
      foreach (GameObject gameObject in objects.Where(o => o.activeInHierarchy)) {
        foreach (MeshRenderer meshRenderer in gameObject.components.OfType<MeshRenderer>().Where(r => r.enabled)) {
          Print($"  {gameObject.path} z {gameObject.transform.position.z:0.00}: {meshRenderer.sharedMaterial}");
        }
        foreach (TextMesh textMesh in gameObject.components.OfType<TextMesh>()) {
          Print($"  {gameObject.path}: \"{textMesh.text?.Replace("\n", "\\n")}\"");
        }
      }
    }
  }
}
