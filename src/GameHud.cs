/*
 * A singleton HUD that StageManager drives through visibility toggles and value setters. Each
 * Set...Visible call switches a container GameObject on or off. Value setters write TextMesh text
 * or pick which icons are active. Glow highlights fade out over FADE_DURATION in coroutines,
 * started when a shape button or the next-gate box appears. Instance is assigned in Awake, so
 * callers must not reach it before then.
 */
using UnityEngine;
using System.Collections;

public class GameHud : MonoBehaviour {
  const float FADE_DURATION = 2f;

  public static GameHud Instance;

  public GameObject boxBtnShapesObject;
  public GameObject btn4Object;
  public GameObject btn5Object;
  public MeshRenderer glow4Renderer;
  public MeshRenderer glow5Renderer;
  public GameObject boxCardObject;

  public TextMesh txtStageName;
  public TextMesh txtLives;

  public GameObject bkgBlack;

  public GameObject boxHealthObject;
  public GameObject[] iconHealthObjects;

  public GameObject boxScore;
  public TextMesh txtScoreValue;

  public GameObject boxNextGate;
  public MeshRenderer nextGateGlowRenderer;
  public GameObject[] nextGateIconObjects;

  public GameObject boxGatesPassed;
  public TextMesh txtGatesPassed;

  public TextMesh txtChat;
  public GameObject boxChatObject;

  public Camera uiCamera;

  /// <summary>
  /// Set by FadeGlow4 and FadeGlow5 and never cleared here, so each button's glow fade runs only
  /// the first time that button is shown.
  /// </summary>
  bool isButton4Visible = false;
  bool isButton5Visible = false;

  void Awake() {
    Instance = this;

    SetStageCardVisible(false);

    glow4Renderer.enabled = false;
    glow5Renderer.enabled = false;
  }

  void Start() {
    txtScoreValue.text = "0";
  }

  public void SetChatVisible(bool isVisible) {
    boxChatObject.SetActive(isVisible);
  }

  public void SetGatesPassedVisible(bool isVisible) {
    boxGatesPassed.SetActive(isVisible);
  }

  public void SetGatesPassed(int count) {
    txtGatesPassed.text = count.ToString();
  }

  /// <summary>
  /// Activates the first amount icons and hides the rest. For example, amount 2 with three icons
  /// shows icons 0 and 1. An amount of zero or less hides all icons, and one beyond the array
  /// length shows all.
  /// </summary>
  public void SetHealth(int amount) {
    for (int i = 0; i < iconHealthObjects.Length; i++) {
      if (i < amount) {
        iconHealthObjects[i].SetActive(true);
      }
      else {
        iconHealthObjects[i].SetActive(false);
      }
    }
  }

  public void SetHealthVisible(bool isVisible) {
    boxHealthObject.SetActive(isVisible);
  }

  public void SetNextGateVisible(bool isVisible) {
    bool showIcon = false;
    bool hideIcon = false;
    // Compares against the current state before SetActive, so the fade starts only on a
    // hidden-to-shown change and stops only on a shown-to-hidden change. Repeating the same value
    // just re-applies SetActive.
    if (!boxNextGate.activeSelf && isVisible) {
      showIcon = true;
    }
    if (boxNextGate.activeSelf && !isVisible) {
      hideIcon = true;
    }

    if (hideIcon) {
      StopCoroutine("FadeNextGlow");
    }
    boxNextGate.SetActive(isVisible);
    if (showIcon) {
      StartCoroutine("FadeNextGlow");
    }
  }

  public void SetNextGateId(int id) {
    // While the box is hidden, the icons keep their old state, so the id must be sent again after
    // the box is shown.
    if (!boxNextGate.activeSelf) {
      return;
    }
    for (int i = 0; i < nextGateIconObjects.Length; i++) {
      // Exactly one icon is active, the one whose index equals id; an id outside the array hides
      // them all.
      nextGateIconObjects[i].SetActive(i == id);
    }
  }

  public void SetScore(int score) {
    // "N0" gives digit grouping with no decimals, e.g. 12345 becomes "12,345" under a
    // comma-grouping culture.
    txtScoreValue.text = score.ToString("N0");
  }

  public void SetScoreVisible(bool isVisible) {
    boxScore.SetActive(isVisible);
  }

  public void SetShapeButtonsVisible(bool isVisible, bool show4 = true, bool show5 = true) {
    boxBtnShapesObject.SetActive(isVisible);

    if (isVisible) {
      btn4Object.SetActive(show4);
      if (show4 && !isButton4Visible) {
        StartCoroutine("FadeGlow4");
      }

      btn5Object.SetActive(show5);
      if (show5 && !isButton5Visible) {
        StartCoroutine("FadeGlow5");
      }
    }
  }

  public void SetStageCardVisible(bool isVisible) {
    boxCardObject.SetActive(isVisible);

    if (isVisible) {
      // Orthographic size is half the view height, so this scales the backdrop to fill the UI
      // camera at the screen's aspect. For example, size 5 on a 1920×1080 screen gives 10 by about
      // 17.78.
      float height = uiCamera.orthographicSize * 2f;
      float width = height * Screen.width / Screen.height;
      bkgBlack.transform.localScale = new Vector3(width, height, 1f);
      txtStageName.text = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
      // Shows 0 when the "lives" key has never been saved.
      int lives = 0;
      if (PlayerPrefs.HasKey("lives")) {
        lives = PlayerPrefs.GetInt("lives");
      }
      txtLives.text = "VESSELS REMAINING: " + lives;
    }
  }

  public void ShowChatText(string text) {
    SetChatVisible(true);
    txtChat.text = text;
  }

  IEnumerator FadeGlow4() {
    isButton4Visible = true;
    float countdown = FADE_DURATION;
    glow4Renderer.enabled = true;
    // Reading .material gives this renderer its own material instance, so the alpha changes do not
    // touch other renderers sharing the asset.
    Material glowMaterial = glow4Renderer.material;
    while (countdown > 0) {
      // The countdown is clamped at 0, so the final frame writes alpha 0 before the loop exits.
      // Alpha falls linearly from 1 to 0 over FADE_DURATION.
      countdown = Mathf.Clamp(countdown - Time.deltaTime, 0f, FADE_DURATION);
      float pct = countdown/FADE_DURATION;
      glowMaterial.SetColor("_Color", new Color(1f, 1f, 1f, pct));
      yield return null;
    }
    glow4Renderer.enabled = false;
  }

  IEnumerator FadeGlow5() {
    isButton5Visible = true;
    float countdown = FADE_DURATION;
    glow5Renderer.enabled = true;
    Material glowMaterial = glow5Renderer.material;
    while (countdown > 0) {
      countdown = Mathf.Clamp(countdown - Time.deltaTime, 0f, FADE_DURATION);
      float pct = countdown/FADE_DURATION;
      glowMaterial.SetColor("_Color", new Color(1f, 1f, 1f, pct));
      yield return null;
    }
    glow5Renderer.enabled = false;
  }

  IEnumerator FadeNextGlow() {
    float countdown = FADE_DURATION;
    nextGateGlowRenderer.enabled = true;
    Material glowMaterial = nextGateGlowRenderer.material;
    while (countdown > 0) {
      countdown = Mathf.Clamp(countdown - Time.deltaTime, 0f, FADE_DURATION);
      float pct = countdown/FADE_DURATION;
      glowMaterial.SetColor("_Color", new Color(1f, 1f, 1f, pct));
      yield return null;
    }
    nextGateGlowRenderer.enabled = false;
  }
}
