/// <summary>
/// The key shapes, in gate prefab order, as Gate.SetKeyType casts the prefab index.
/// </summary>
public enum EKeyType {
  Key1,
  Key2,
  Key3,
  Key4,
  Key5
}
