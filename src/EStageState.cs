/// <summary>
/// The stage's states, in the order that StageManager goes through them.
/// </summary>
public enum EStageState {
  StageCard,
  IntroChat,
  TakingOff,
  Flying,
  PassedLastGate,
  Finish,
  Dead
}
