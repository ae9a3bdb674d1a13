/*
 * Plays bass, drums and lead together so they stay in sync, muting or unmuting drums and lead only
 * at bar boundaries. A bar is timed by the bass clip length. Callers only set flags, and Update
 * applies them when the countdown runs out. StopAfterBar ends the music at the next boundary;
 * StopImmediately stops all tracks and plays the cymbal.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
  public static MusicManager Instance;

  public AudioSource audioBass;
  public AudioSource audioCymbal;
  public AudioSource audioDrums;
  public AudioSource audioLead;
  
  float countdownToNextTrack = 0f;
  float leadVolume = 0.25f;
  bool isPlaying = false;

  bool playDrums;
  bool playLead;
  bool stopAfterBar;

  void Awake () {
    Instance = this;
	}

  void Start() {
    Invoke("StartMusic", 0.3f);
    // Disabled so Update does not count down before the tracks start; the Invoke still fires on a
    // disabled component, and StartMusic re-enables it.
    enabled = false;
  }

  void StartMusic() {
    audioBass.Play();
    audioDrums.Play();
    // Drums and lead start silent but running, so raising volume later brings them in on the beat.
    audioDrums.volume = 0f;
    audioLead.Play();
    audioLead.volume = 0f;
    countdownToNextTrack = audioBass.clip.length;
    isPlaying = true;
    enabled = true;
  }

  void Update() {
    countdownToNextTrack -= Time.deltaTime;
    if (countdownToNextTrack <= 0f) {
      if (stopAfterBar) {
        StopImmediately();
      }
      else {
        if (playDrums) {
          audioDrums.volume = 1f;
        }
        else {
          audioDrums.volume = 0f;
        }
        if (playLead) {
          audioLead.volume = leadVolume;
        }
        else {
          audioLead.volume = 0f;
        }
      }

      countdownToNextTrack = audioBass.clip.length;
    }
  }

  public void SetDrumsCanPlay(bool canPlay) {
    playDrums = canPlay;
  }

  public void SetLeadCanPlay(bool canPlay) {
    playLead = canPlay;
  }

  public void StopAfterBar() {
    stopAfterBar = true;
  }

  public void StopImmediately() {
    // Makes repeated calls harmless, so the cymbal plays once even when StageManager calls this
    // every frame while the vessel is dying.
    if (!isPlaying) {
      return;
    }

    audioBass.Stop();
    audioDrums.Stop();
    audioLead.Stop();
    audioCymbal.Play();

    isPlaying = false;
    this.enabled = false;
  }
}
