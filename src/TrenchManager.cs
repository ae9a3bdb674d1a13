/*
 * Recycles a ring of trench segments. Once the vessel passes the segment at pushOutOnId, the
 * segment at targetTrenchToMoveId jumps to endZ, and both indices advance and wrap around the
 * array. Recycling stops after the last gate is passed.
 */
using UnityEngine;

public class TrenchManager : MonoBehaviour {
  public GameObject[] trenchObjects;

  int targetTrenchToMoveId = 0;
  int pushOutOnId = 2;

  /// <summary>
  /// Each move places a segment 50 units beyond the previous one, so the first goes to z 400, then
  /// 450, then 500.
  /// </summary>
  float endZ = 400f;

  void Update () {
    if (StageManager.Instance.stageState == EStageState.PassedLastGate || StageManager.Instance.stageState == EStageState.Finish) {
      return;
    }

    if (Vessel.Instance.transform.position.z > trenchObjects[pushOutOnId].transform.position.z) {
      trenchObjects[targetTrenchToMoveId].transform.position = Vector3.forward * endZ + Vector3.down * 2f;
      endZ += 50f;
      targetTrenchToMoveId++;
      if (targetTrenchToMoveId >= trenchObjects.Length) {
        targetTrenchToMoveId = 0;
      }
      pushOutOnId++;
      if (pushOutOnId >= trenchObjects.Length) {
        pushOutOnId = 0;
      }
    }
  }
}
