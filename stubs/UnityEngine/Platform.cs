// Stand-in for the Unity engine: time, keys, the screen, stored prefs and the application, as the
// player loop gives them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
  public static class Time {
    public static float deltaTime => 1f / 60f;
    public static float timeSinceLevelLoad => PlayerLoop.levelFrame * deltaTime;

    internal static float time => PlayerLoop.frame * deltaTime;
  }

  public enum KeyCode {
    Return = 13,
    Escape = 27,
    Alpha1 = 49,
    Alpha2 = 50,
    Alpha3 = 51,
    Alpha4 = 52,
    Alpha5 = 53,
    H = 104
  }

  public static class Input {
    /// <summary>
    /// True during the one frame that the key goes down in.
    /// </summary>
    public static bool GetKeyDown(KeyCode key) => PlayerLoop.keysDown.Contains(key);
  }

  public static class Screen {
    public static int width => 1920;
    public static int height => 1080;
  }

  public static class Application {
    public static void OpenURL(string url) {
      PlayerLoop.Print("open " + url);
    }

    /// <summary>
    /// The player loop stops after this frame.
    /// </summary>
    public static void Quit() {
      PlayerLoop.Print("quit");
      PlayerLoop.isQuitting = true;
    }
  }

  /// <summary>
  /// Stored prefs, read from the `key=value` lines of playerprefs.txt in the working folder.
  /// </summary>
  public static class PlayerPrefs {
    static Dictionary<string, string> Read() {
      Dictionary<string, string> prefs = new Dictionary<string, string>();
      if (File.Exists("playerprefs.txt")) {
        foreach (string line in File.ReadAllLines("playerprefs.txt")) {
          string[] pair = line.Split('=', 2);
          if (pair.Length == 2) {
            prefs[pair[0].Trim()] = pair[1].Trim();
          }
        }
      }
      return prefs;
    }

    public static bool HasKey(string key) => Read().ContainsKey(key);

    public static int GetInt(string key) => Read().TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : 0;
  }

  public class TextAreaAttribute : Attribute {
    public TextAreaAttribute(int minLines, int maxLines) {
    }
  }
}

namespace UnityEngine.SceneManagement {
  public struct Scene {
    public string name { get; internal set; }
  }

  public static class SceneManager {
    /// <summary>
    /// The scene is loaded at the end of the frame.
    /// </summary>
    public static void LoadScene(string sceneName) {
      PlayerLoop.pendingScene = sceneName;
    }

    public static Scene GetActiveScene() => new Scene { name = PlayerLoop.sceneName };
  }
}
