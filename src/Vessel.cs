using UnityEngine;

/// <summary>
/// The player's vessel: stands still until it flies; while Flying it moves along +z, faster up to
/// maxSpeed, and takes the key shape picked with keys 1 to 5.
/// </summary>
public class Vessel : MonoBehaviour {
  const float DYING_DURATION = 2f;

  public static Vessel Instance;

  /// <summary>
  /// One per key type, in EKeyType order; only the current key's object is shown.
  /// </summary>
  public GameObject[] keyObjects;

  public EKeyType keyType { get; private set; }
  public int hitpoints { get; private set; }
  public EVesselState vesselState { get; private set; }

  float acceleration;
  float maxSpeed;
  float speed;

  void Awake() {
    Instance = this;

    SetKeyType(EKeyType.Key1);
  }

  void Update() {
    if (vesselState != EVesselState.Flying) {
      return;
    }

    for (int i = 0; i < keyObjects.Length; i++) {
      if (Input.GetKeyDown(KeyCode.Alpha1 + i)) {
        SetKeyType((EKeyType)i);
      }
    }

    speed = Mathf.Clamp(speed + (acceleration * Time.deltaTime), 0f, maxSpeed);
    // The stage's speed scalar rises with passes and falls with hits; hacked time halves it.
    float distance = speed * StageManager.Instance.GetSpeedScalar() * Time.deltaTime;
    if (StageManager.Instance.isTimeHacked) {
      distance *= 0.5f;
    }
    transform.position = transform.position + (Vector3.forward * distance);
  }

  public void Initialize(float acceleration, float maxSpeed, int hitpoints) {
    this.acceleration = acceleration;
    this.maxSpeed = maxSpeed;
    this.hitpoints = hitpoints;
  }

  /// <summary>
  /// Takes one hitpoint; with none left the vessel starts dying.
  /// </summary>
  public void Hit() {
    hitpoints--;
    if (hitpoints <= 0) {
      GoToState(EVesselState.Dying);
    }
  }

  /// <summary>
  /// Sets up the new state, then records the state last.
  /// </summary>
  public void GoToState(EVesselState newState) {
    switch (newState) {
      case EVesselState.Dying:
        SoundManager.Instance.PlayExplosion();
        Invoke("FinishDying", DYING_DURATION);
        break;
    }

    vesselState = newState;
  }

  void FinishDying() {
    GoToState(EVesselState.Dead);
  }

  void SetKeyType(EKeyType newKeyType) {
    keyType = newKeyType;
    for (int i = 0; i < keyObjects.Length; i++) {
      keyObjects[i].SetActive(i == (int)keyType);
    }
  }
}
