/*
 * Moves its object along world +z at the speed given by SetSpeed and destroys it after ten
 * seconds.
 */
using UnityEngine;

public class BowWave : MonoBehaviour {
  float speed;

  float lifetime = 10f;

  void Update () {
    transform.position = transform.position + (Vector3.forward * speed * Time.deltaTime);
    lifetime -= Time.deltaTime;
    if (lifetime < 0f) {
      Destroy(gameObject);
    }
  }

  public void SetSpeed(float speed) {
    this.speed = speed;
  }
}
