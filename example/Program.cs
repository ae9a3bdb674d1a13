using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: loads SCENE (default BootSequence) and runs the player loop for SECONDS of game
/// time (default 30), pressing the keys read from standard input as `TIME KEY` lines.
/// </summary>
public static class Program {
  public static void Main(string[] args) {
    Scenes.Register();
    UnityEngine.SceneManagement.SceneManager.LoadScene(args.Length > 0 ? args[0] : "BootSequence");
    float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 30f;
    PlayerLoop.Run(seconds, ReadKeys(Console.IsInputRedirected ? Console.In : TextReader.Null));
  }

  /// <summary>
  /// KEY is a KeyCode name, or `frame` to print a frame; a line not of that form is reported and
  /// skipped.
  /// </summary>
  public static List<(float time, string key)> ReadKeys(TextReader reader) {
    List<(float time, string key)> keys = new List<(float, string)>();
    string line;
    while ((line = reader.ReadLine()) != null) {
      string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float time)
          && (parts[1] == "frame" || Enum.IsDefined(typeof(KeyCode), parts[1]))) {
        keys.Add((time, parts[1]));
      }
      else {
        Console.Error.WriteLine("skipped, not `TIME KEY`: " + line);
      }
    }
    return keys;
  }
}
