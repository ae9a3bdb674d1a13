/*
 * Scrolls the main texture of each listed renderer horizontally by one UV unit per second. This
 * runs in LateUpdate, after other Update work.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour {
  public MeshRenderer[] meshRenderers;

  Vector2 uvOffset = Vector2.zero;

  void LateUpdate() {
    Vector2 uvAnim = new Vector2(1f, 0f);

    uvOffset += (uvAnim * Time.deltaTime);

    for (int i = 0; i < meshRenderers.Length; i++) {
      meshRenderers[i].material.SetTextureOffset("_MainTex", uvOffset);
    }
  }
}
