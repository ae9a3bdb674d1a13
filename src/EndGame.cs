using UnityEngine;

/// <summary>
/// Return loads Title; Escape quits, which only has an effect in a built player.
/// </summary>
public class EndGame : MonoBehaviour {
  // Use this for initialization
  void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    if (Input.GetKeyDown(KeyCode.Return)) {
      UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
    }
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
    }
  }
}
