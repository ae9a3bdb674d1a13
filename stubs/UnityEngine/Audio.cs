// Stand-in for the Unity engine: audio clips and sources. Nothing sounds; the player loop prints
// what would.
namespace UnityEngine {
  public class AudioClip {
    public string name;
    public float length;
  }

  public class AudioSource : Behaviour {
    public AudioClip clip;

    float volumeValue = 1f;
    float playTime;
    bool isStarted;

    public float volume {
      get => volumeValue;
      set {
        if (value != volumeValue) {
          PlayerLoop.Print($"volume {clip.name} {value:0.##}");
        }
        volumeValue = value;
      }
    }

    /// <summary>
    /// True from Play until the clip's length has passed, or Stop.
    /// </summary>
    public bool isPlaying => isStarted && Time.time - playTime < clip.length;

    public void Play() {
      isStarted = true;
      playTime = Time.time;
      PlayerLoop.Print("play " + clip.name);
    }

    public void Stop() {
      isStarted = false;
      PlayerLoop.Print("stop " + clip.name);
    }
  }
}
