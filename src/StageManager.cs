/*
 * Runs one stage. Awake builds a fixed list of 64 gates, then a state machine moves StageCard →
 * IntroChat → Flying → PassedLastGate → Finish, or Flying → Dead. While Flying, each time the
 * vessel's z passes the next gate, the vessel is either damaged or rewarded with speed and score.
 * The HUD, music layers and a fresh random shader curve are then updated. Speed is a 0–1 fraction
 * that sets the camera field of view and the score scalar. It calls the GameHud, Vessel,
 * MusicManager, ShaderManager, SoundManager and VesselCamera singletons.
 */
using UnityEngine;

public class StageManager : MonoBehaviour {
  /// <summary>
  /// At zero, the stage card hides on the first Update after Start.
  /// </summary>
  const float STAGE_CARD_DURATION = 0f;

  const float MAX_SPEED = 10f;
  const float MIN_FOV = 90f;
  const float MAX_FOV = 110f;

  const float MIN_SPEED_SCALAR = 1f;
  const float MAX_SPEED_SCALAR = 3f;

  const float INCREASE_SPEED_AMOUNT = 0.1f;
  const float DECREASE_SPEED_AMOUNT = 0.5f;

  public static StageManager Instance;

  public float startDistance;
  public float gateDistance;

  public GameObject[] gatePrefabs;
  public GameObject gateHolderPrefab;

  public GameObject bowWavePrefab;

  [TextArea(4, 4)]
  public string introChatText;

  [TextArea(4, 4)]
  public string finishChatText;

  public float minCurveTime = 1f;
  public float maxCurveTime = 3f;

  Color cameraBackgroundColor;

  /// <summary>
  /// Passed to Vessel.Initialize together with MAX_SPEED and vesselHitPoints on entering IntroChat.
  /// </summary>
  float vesselAcceleration = 10f;
  int vesselHitPoints = 3;
  /// <summary>
  /// The gate-index thresholds in Update (12, 15, 16, 28, 31, 32, 48) divide these 64 gates into
  /// bands.
  /// </summary>
  int gateCount = 64;

  /// <summary>
  /// Index of the gate the vessel must pass next. It only increases, and reaching gateCount ends
  /// the run.
  /// </summary>
  int nextGateId;

  GameObject[] gateObjects;

  float stageCardCountdown;
  /// <summary>
  /// Fraction of maximum speed, from 0 to 1. Each pass raises it by INCREASE_SPEED_AMOUNT and each
  /// hit lowers it by DECREASE_SPEED_AMOUNT.
  /// </summary>
  float percentMaxSpeed;
  float deltaSpeedScalar;
  float deltaFOV;

  /// <summary>
  /// One-based key ids, 1 to 5; subtracting 1 gives the prefab index and the gate's key type.
  /// </summary>
  int[] gateIds;

  /// <summary>
  /// One min/max pair per band of 16 gates, chosen by curveRangeIndex; the ranges widen in later
  /// bands.
  /// </summary>
  float[] minCurveRangesX;
  float[] maxCurveRangesX;
  float[] minCurveRangesY;
  float[] maxCurveRangesY;
  int curveRangeIndex;

  int score;

  public EStageState stageState { get; private set; }
  public bool isTimeHacked { get; private set; }

  void Awake() {
    Instance = this;

    gateObjects = new GameObject[gateCount];

    gateIds = new int[gateCount];
    for (int i = 0; i < gateIds.Length; i++) {
      // A fixed seed per index makes every gate's random key the same on each run, so the layout
      // repeats.
      Random.seed = 42424242 + i;
      int id = 0;
      // The first 10 gates are scripted in specific keys
      if (i < 10) {
        switch (i) {
          case 0:
            id = 3;
            break;
          case 1:
            id = 3;
            break;
          case 2:
            id = 1;
            break;
          case 3:
            id = 2;
            break;
          case 4:
            id = 1;
            break;
          case 5:
            id = 3;
            break;
          case 6:
            id = 2;
            break;
          case 7:
            id = 3;
            break;
          case 8:
            id = 2;
            break;
          case 9:
            id = 1;
            break;
        }
      }
      else if (i < 16) {
        id = Random.Range(1, 4);
      }
      else if (i < 32) {
        id = Random.Range(1, 5);
      }
      else {
        id = Random.Range(1, 6);
      }
      gateIds[i] = id;
    }

    for (int i = 0; i < gateIds.Length; i++) {
      // Ids run up to 5, giving indices 0–4, so gatePrefabs needs five entries.
      int gateKeyId = gateIds[i] - 1;
      // Gate i and its holder share the position z = startDistance + gateDistance × i.
      Vector3 targetPosition = Vector3.forward * (startDistance + (gateDistance*i));
      GameObject gateObject = Instantiate(gatePrefabs[gateKeyId], targetPosition, gatePrefabs[gateKeyId].transform.rotation);
      gateObject.transform.parent = transform;
      gateObject.name = "Gate " + i;
      gateObject.GetComponent<Gate>().SetKeyType(gateKeyId);
      gateObjects[i] = gateObject;

      GameObject gateHolderObject = Instantiate(gateHolderPrefab, targetPosition, gateHolderPrefab.transform.rotation);
      gateHolderObject.transform.parent = transform;
      gateHolderObject.name = "Gate " + i + " Holder";
    }

    // Precomputed spans for mapping percentMaxSpeed: 0 gives FOV 90 and scalar 1, while 1 gives
    // FOV 110 and scalar 3.
    deltaFOV = MAX_FOV - MIN_FOV;
    deltaSpeedScalar = MAX_SPEED_SCALAR - MIN_SPEED_SCALAR;

    // Stored as the colour the background eases back to after each gate flash.
    cameraBackgroundColor = Camera.main.backgroundColor;

    minCurveRangesX = new float[]{5f, 10f, 15f, 20f};
    maxCurveRangesX = new float[]{20f, 30f, 60f, 90f};
    minCurveRangesY = new float[]{5f, 10f, 15f, 20f};
    maxCurveRangesY = new float[]{10f, 25f, 50f, 80f};
    curveRangeIndex = 0;
  }

  void Start () {
    GoToState(EStageState.StageCard);
	}
	
	// Update is called once per frame
	void Update () {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      UnityEngine.SceneManagement.SceneManager.LoadScene("BootSequence");
      return;
    }
    
    if (Input.GetKeyDown(KeyCode.H)) {
      isTimeHacked = true;
      // Works in any state. Besides setting the property, it changes the background's resting
      // colour to dark green.
      cameraBackgroundColor = new Color(0.05f, 0.2f, 0.05f);
      Camera.main.backgroundColor = cameraBackgroundColor;
    }

    Camera.main.fieldOfView = MIN_FOV + (deltaFOV * percentMaxSpeed);
    // Eases back toward cameraBackgroundColor each frame, fading the grey flash set on a gate
    // pass.
    Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, cameraBackgroundColor, Time.deltaTime);

    switch (stageState) {
      case EStageState.StageCard:
        stageCardCountdown -= Time.deltaTime;
        if (stageCardCountdown <= 0f) {
          GameHud.Instance.SetStageCardVisible(false);
          GoToState(EStageState.IntroChat);
        }
        break;
      case EStageState.IntroChat:
        if (Input.GetKeyDown(KeyCode.Return)) {
          GameHud.Instance.SetChatVisible(false);
          GoToState(EStageState.Flying);
        }
        break;
      case EStageState.TakingOff:

        break;
      case EStageState.Flying:
        float nextGateZ = gateObjects[nextGateId].transform.position.z;
        float vesselZ = Vessel.Instance.transform.position.z;
        // A gate is judged once, on the first frame the vessel's z exceeds it. No gate is judged
        // while the vessel is dying.
        if (vesselZ > nextGateZ && Vessel.Instance.vesselState != EVesselState.Dying) {
          bool isHit = false;
          if (!gateObjects[nextGateId].GetComponent<Gate>().CanVesselPassThrough(Vessel.Instance)) {
            isHit = true;
          }

          if (isHit) {
            Vessel.Instance.Hit();
            GameHud.Instance.SetHealth(Vessel.Instance.hitpoints);
            SoundManager.Instance.PlayHurt();
            // A hit removes half of maximum speed, e.g. 0.7 falls to 0.2 and 0.3 falls to 0.
            percentMaxSpeed = Mathf.Clamp(percentMaxSpeed - DECREASE_SPEED_AMOUNT, 0f, 1f);
          }
          else {
            GameObject newWave = Instantiate(bowWavePrefab, new Vector3(0f, -2f, Vessel.Instance.transform.position.z), bowWavePrefab.transform.rotation);
            newWave.GetComponent<BowWave>().SetSpeed(40f);

            percentMaxSpeed = Mathf.Clamp(percentMaxSpeed + INCREASE_SPEED_AMOUNT, 0f, 1f);
            // Flash brightness follows speed: at 0.4 the background becomes grey 0.3.
            Camera.main.backgroundColor = new Color(percentMaxSpeed*0.75f, percentMaxSpeed*0.75f, percentMaxSpeed*0.75f);
            // Scored before nextGateId advances, so the multiplier uses the index of the gate just
            // passed.
            score += GetScoreForGate();
            GameHud.Instance.SetScore(score);
            SoundManager.Instance.PlayPassGate();
          }

          nextGateId++;
          if (nextGateId < gateCount) {
            // The next-gate preview shows only at 80 % speed or above, so a single hit from 0.9
            // (down to 0.4) hides it.
            GameHud.Instance.SetNextGateVisible(percentMaxSpeed >= 0.8f);
            // keyId is zero-based, matching the zero-based icon indices in GameHud.
            GameHud.Instance.SetNextGateId(gateObjects[nextGateId].GetComponent<Gate>().keyId);
          }
          else {
            GameHud.Instance.SetNextGateVisible(false);
          }
          GameHud.Instance.SetGatesPassed(nextGateId);

          if (nextGateId == 15) {
            MusicManager.Instance.SetDrumsCanPlay(true);
          }
          if (nextGateId == 31) {
            MusicManager.Instance.SetLeadCanPlay(false);
          }
          // Bands are indices 0–15 → 0, 16–31 → 1, 32–47 → 2 and 48–63 → 3. At 64 the index stays
          // 3, but no curve is drawn.
          if (nextGateId < 16) {
            curveRangeIndex = 0;
          }
          else if (nextGateId < 32) {
            curveRangeIndex = 1;
          }
          else if (nextGateId < 48) {
            curveRangeIndex = 2;
          }
          else if (nextGateId < 64) {
            curveRangeIndex = 3;
          }
          // Flying begins with neither shape button. From index 12 only button 4 is shown, and
          // from 28 both are shown.
          if (nextGateId >= 28) {
            GameHud.Instance.SetShapeButtonsVisible(true);
          }
          else if (nextGateId >= 12) {
            GameHud.Instance.SetShapeButtonsVisible(true, true, false);
          }

          // For example, band 0 picks a magnitude between 5 and 20 on x, then an x offset within ±
          // that magnitude. The duration falls between minCurveTime and maxCurveTime.
          if (nextGateId >= gateObjects.Length) {
            GoToState(EStageState.PassedLastGate);
          }
          else {
            float nextCurveX = Random.Range(minCurveRangesX[curveRangeIndex], maxCurveRangesX[curveRangeIndex]);
            float nextCurveY = Random.Range(minCurveRangesY[curveRangeIndex], maxCurveRangesY[curveRangeIndex]);
            float nextX = Random.Range(-nextCurveX, nextCurveX);
            float nextY = Random.Range(-nextCurveY, nextCurveY);
            float nextCurveDuration = Random.Range(minCurveTime, maxCurveTime);
            ShaderManager.Instance.SetCurve(nextX, nextY, nextCurveDuration);
          }
        }
        // The Dying branch repeats every frame until the vessel reports Dead. It relies on
        // StopImmediately and the HUD setters tolerating repeated calls.
        if (Vessel.Instance.vesselState == EVesselState.Dead) {
          GoToState(EStageState.Dead);
        }
        else if (Vessel.Instance.vesselState == EVesselState.Dying) {
          MusicManager.Instance.StopImmediately();
          GameHud.Instance.SetHealthVisible(false);
          GameHud.Instance.SetShapeButtonsVisible(false, true, true);
          GameHud.Instance.SetNextGateVisible(false);
        }
        break;
      case EStageState.PassedLastGate:
        // Waits until the last gate has fallen behind the camera before switching to Finish.
        if (!gateObjects[gateCount-1].GetComponent<Gate>().IsOnScreen()) {
          GoToState(EStageState.Finish);
        }
        break;
      case EStageState.Finish:
        if (Input.GetKeyDown(KeyCode.Return)) {
          UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
        }
        break;
      case EStageState.Dead:
        if (Input.GetKeyDown(KeyCode.Return)) {
          UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
        }
        break;
    }
  }

  /// <summary>
  /// Each case applies the HUD, vessel and music setup for entering newState, then records it. The
  /// previous state is not checked.
  /// </summary>
  public void GoToState(EStageState newState) {
    switch (newState) {
      case EStageState.StageCard:
        GameHud.Instance.SetShapeButtonsVisible(false);
        GameHud.Instance.SetStageCardVisible(true);
        GameHud.Instance.SetHealthVisible(false);
        GameHud.Instance.SetScoreVisible(false);
        GameHud.Instance.SetNextGateVisible(false);
        GameHud.Instance.SetGatesPassedVisible(false);
        stageCardCountdown = STAGE_CARD_DURATION;
        break;
      case EStageState.IntroChat:
        GameHud.Instance.ShowChatText(introChatText);
        // The vessel is set up when the intro text appears, before Return starts the flight.
        Vessel.Instance.Initialize(vesselAcceleration, MAX_SPEED, vesselHitPoints);
        break;
      case EStageState.TakingOff:

        break;
      case EStageState.Flying:
        GameHud.Instance.SetScoreVisible(true);
        GameHud.Instance.SetHealthVisible(true);
        GameHud.Instance.SetHealth(vesselHitPoints);
        GameHud.Instance.SetShapeButtonsVisible(true, false, false);
        Vessel.Instance.GoToState(EVesselState.Flying);
        GameHud.Instance.SetGatesPassedVisible(true);
        MusicManager.Instance.SetLeadCanPlay(true);
        break;
      case EStageState.PassedLastGate:
        GameHud.Instance.SetShapeButtonsVisible(false, true, true);
        GameHud.Instance.SetHealthVisible(false);
        GameHud.Instance.ShowChatText(finishChatText);
        // Eases to a gentle upward curve over two seconds while the finish text shows.
        ShaderManager.Instance.SetCurve(0f, 5f, 2f);
        // The music stops at the next bar boundary rather than cutting off mid-bar.
        MusicManager.Instance.StopAfterBar();
        break;
      case EStageState.Finish:
        VesselCamera.Instance.StopFollowing();
        break;
      case EStageState.Dead:
        GameHud.Instance.SetShapeButtonsVisible(false, true, true);
        GameHud.Instance.SetHealthVisible(false);
        GameHud.Instance.SetScoreVisible(true);
        GameHud.Instance.SetNextGateVisible(false);
        GameHud.Instance.SetGatesPassedVisible(true);
        GameHud.Instance.ShowChatText("PROCESS COMPLETE\n\nPRESS RETURN TO RELOAD\n\n(PRESS H TO HACK TIME)");
        break;
    }

    stageState = newState;
  }

  public int GetScoreForGate() {
    // Truncating cast. For example, speed 0.5 gives scalar 2, then 20, then 200 after the ×10. At
    // gate index 20 the ×2 multiplier makes 400.
    int scoreValue = (int)(GetSpeedScalar() * MAX_SPEED);
    scoreValue *= 10;
    // Multipliers by index: 17–32 ×2, 33–48 ×3, above 48 ×4, and 16 or below ×1.
    if (nextGateId > 48) {
      scoreValue *= 4;
    }
    else if (nextGateId > 32) {
      scoreValue *= 3;
    }
    else if (nextGateId > 16) {
      scoreValue *= 2;
    }
    return scoreValue;
  }

  public float GetSpeedScalar() {
    return MIN_SPEED_SCALAR + (deltaSpeedScalar*percentMaxSpeed);
  }
}
