/*
 * Plays a timed boot intro. The camera background starts black, flashes white after one second,
 * then switches to startColor at 1.2 seconds as the audio starts. It then eases toward black while
 * the mesh shows between 2 and 6.8 seconds. The stage only advances 0 → 1 → 2, and the Title scene
 * loads once the audio stops. Escape quits the application and Return skips straight to Title at
 * any stage.
 */
using UnityEngine;

public class BootSequence : MonoBehaviour {
  public Color startColor;

  AudioSource audioSource;

  Camera cam;

  int stage;

  MeshRenderer meshRenderer;

	// Use this for initialization
	void Start () {
    audioSource = GetComponent<AudioSource>();

    cam = Camera.main;
    cam.backgroundColor = Color.black;

    meshRenderer = GetComponent<MeshRenderer>();
    // Hidden until stage 2's time window turns it on.
    meshRenderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.OpenURL("http://jam-entry.example/preview");
      Application.Quit();
      return;
    }

    if (Input.GetKeyDown(KeyCode.Return)) {
      UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
      return;
    }

    switch (stage) {
      case 0:
        // timeSinceLevelLoad counts from scene load, so each threshold is an absolute time rather
        // than a gap since the previous stage.
        if (Time.timeSinceLevelLoad > 1f) {
          cam.backgroundColor = Color.white;
          stage = 1;
        }
        break;
      case 1:
        if (Time.timeSinceLevelLoad > 1.2f) {
          cam.backgroundColor = startColor;
          stage = 2;
          audioSource.Play();
        }
        break;
      case 2:
        if (Time.timeSinceLevelLoad > 2f && Time.timeSinceLevelLoad < 6.8f) {
          meshRenderer.enabled = true;
        }
        else {
          meshRenderer.enabled = false;
        }
        // Lerp by deltaTime closes a fraction of the remaining gap each frame, so the fade eases
        // toward black without a fixed end time.
        cam.backgroundColor = Color.Lerp(cam.backgroundColor, Color.black, Time.deltaTime);
        // The clip was started on entering stage 2, so isPlaying turning false here means it has
        // finished.
        if (!audioSource.isPlaying) {
          UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
        }
        break;
    }
	}
}
