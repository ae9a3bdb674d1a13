/// <summary>
/// The vessel is Idle until the flight starts.
/// </summary>
public enum EVesselState {
  Idle,
  Flying,
  Dying,
  Dead
}
