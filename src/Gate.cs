/*
 * Represents one gate with a key type. Its child meshes are shown only while it lies between 1
 * unit behind and 200 units ahead of the main camera along z. A vessel may pass it only when their
 * key types match.
 */
using UnityEngine;

public class Gate : MonoBehaviour {
  public int keyId { get; private set; }
  public EKeyType keyType { get; set; }

  MeshRenderer[] meshRenderers;

  void Awake() {
    meshRenderers = GetComponentsInChildren<MeshRenderer>();
  }
	
	// Update is called once per frame
	void Update () {
    float distanceToCamera = transform.position.z - Camera.main.transform.position.z;
    // For example, a gate at z 250 with the camera at z 40 is 210 ahead and stays hidden.
    if (distanceToCamera < -1f || distanceToCamera > 200f) {
      for (int i = 0; i < meshRenderers.Length; i++) {
        meshRenderers[i].enabled = false;
      }
    }
    else {
      for (int i = 0; i < meshRenderers.Length; i++) {
        meshRenderers[i].enabled = true;
      }
    }
  }

  public bool CanVesselPassThrough(Vessel vessel) {
    if (vessel.keyType != keyType) {
      return false;
    }
    return true;
  }

  public bool IsOnScreen() {
    if (Camera.main.transform.position.z > (transform.position.z+1f)) {
      return false;
    }
    return true;
  }

  public void SetKeyType(int keyId) {
    this.keyId = keyId;
    // The id is cast directly to EKeyType, so id n maps to the enum's value n.
    keyType = (EKeyType)keyId;
  }
}
