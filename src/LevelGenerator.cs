/*
 * Spawns gateCount copies of gatePrefab in Awake, parented to this object. Gate i sits at z =
 * gateDistance × (i + 1), so the first is one gap ahead of the origin.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour {
  public int gateCount;
  public float gateDistance;
  public float vesselSpeed;
  public GameObject gatePrefab;

  void Awake() {
    for (int i = 0; i < gateCount; i++) {
      GameObject gateObject = Instantiate(gatePrefab, Vector3.forward * gateDistance * (i+1), gatePrefab.transform.rotation);
      gateObject.transform.parent = transform;
    }
  }
	
	// Update is called once per frame
	void Update () {
	
	}
}
