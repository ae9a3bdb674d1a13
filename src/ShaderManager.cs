/*
 * Drives one "_Offset" vector on five materials, easing it from its value at the last SetCurve
 * call to a target over a given duration. Update writes the current value to every material each
 * frame. The offsets are zeroed in Awake and OnDestroy so the materials start and end at zero.
 */
using UnityEngine;

public class ShaderManager : MonoBehaviour {
  public static ShaderManager Instance;

  public Material GateGlow;
  public Material GateHighlight;
  public Material GateWall;
  public Material Gridx32;
  public Material BowWave;

  float adjustCurveTimer;
  float adjustCurveDuration;

  Vector4 beginCurve;
  Vector4 currentCurve;
  Vector4 targetCurve;

  void Awake() {
    Instance = this;

    ResetAllMaterials();

    currentCurve = new Vector4(0f, 0f, 0f, 0f);
    targetCurve = new Vector4(0f, 0f, 0f, 0f);
    adjustCurveDuration = 1f;
    // With the timer already at the duration, pct is 1 from the first frame, so no easing runs
    // until SetCurve resets the timer.
    adjustCurveTimer = 1f;
  }

  void Update() {
    // The clamp holds the timer at the duration once the ease ends, so currentCurve stays at the
    // target. For example, SetCurve(10, 0, 2) from zero gives x = 2.5 after 0.5 seconds.
    adjustCurveTimer = Mathf.Clamp(adjustCurveTimer + Time.deltaTime, 0f, adjustCurveDuration);
    float pct = adjustCurveTimer/adjustCurveDuration;
    currentCurve = Vector4.Lerp(beginCurve, targetCurve, pct);
    GateGlow.SetVector("_Offset", currentCurve);
    GateHighlight.SetVector("_Offset", currentCurve);
    GateWall.SetVector("_Offset", currentCurve);
    Gridx32.SetVector("_Offset", currentCurve);
    BowWave.SetVector("_Offset", currentCurve);
  }

  private void OnDestroy() {
    ResetAllMaterials();
  }

  public void ResetAllMaterials() {
    GateGlow.SetVector("_Offset", new Vector4(0f, 0f, 0f, 0f));
    GateHighlight.SetVector("_Offset", new Vector4(0f, 0f, 0f, 0f));
    GateWall.SetVector("_Offset", new Vector4(0f, 0f, 0f, 0f));
    Gridx32.SetVector("_Offset", new Vector4(0f, 0f, 0f, 0f));
    BowWave.SetVector("_Offset", new Vector4(0f, 0f, 0f, 0f));
  }

  public void SetCurve(float x, float y, float duration) {
    // Starting from currentCurve means a curve set mid-ease continues smoothly from wherever the
    // previous one had reached.
    beginCurve = currentCurve;
    targetCurve = new Vector4(x, y, 0f, 0f);
    adjustCurveTimer = 0f;
    adjustCurveDuration = duration;
  }
}
