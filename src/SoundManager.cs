using UnityEngine;

/// <summary>
/// Each sound gets a new GameObject and AudioSource so sounds overlap; each is destroyed once its
/// clip has finished.
/// </summary>
public class SoundManager : MonoBehaviour {
  public static SoundManager Instance;

  public AudioClip passGateClip;
  public AudioClip hurt1Clip;
  public AudioClip hurt2Clip;
  public AudioClip explodeClip;

  void Awake() {
    Instance = this;
  }

  void PlaySound(AudioClip clip) {
    GameObject soundObject = new GameObject("z - Sound " + clip.name);
    AudioSource source = soundObject.AddComponent<AudioSource>();
    source.clip = clip;
    source.Play();
    Destroy(soundObject, clip.length);
  }

  public void PlayExplosion() {
    PlaySound(explodeClip);
  }

  /// <summary>
  /// Picks a clip by remaining hitpoints, so it relies on being called after Vessel.Hit has lowered
  /// them.
  /// </summary>
  public void PlayHurt() {
    if (Vessel.Instance.hitpoints == 2) {
      PlaySound(hurt1Clip);
    }
    else {
      PlaySound(hurt2Clip);
    }
  }

  public void PlayPassGate() {
    PlaySound(passGateClip);
  }
}
