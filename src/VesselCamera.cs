using UnityEngine;

/// <summary>
/// On the main camera: keeps the offset to the vessel that it has at Start and follows the vessel
/// until StopFollowing.
/// </summary>
public class VesselCamera : MonoBehaviour {
  public static VesselCamera Instance;

  Vector3 offset;

  void Awake() {
    Instance = this;
  }

  void Start() {
    offset = transform.position - Vessel.Instance.transform.position;
  }

  void LateUpdate() {
    transform.position = Vessel.Instance.transform.position + offset;
  }

  public void StopFollowing() {
    enabled = false;
  }
}
