// Stand-in for the Unity engine: cameras, renderers, materials and texts. Nothing is drawn; the
// player loop prints what would be.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Camera : Behaviour {
    /// <summary>
    /// The first camera of the loaded scene.
    /// </summary>
    public static Camera main { get; internal set; }

    public Color backgroundColor;
    public float fieldOfView = 60f;
    public float orthographicSize = 5f;
  }

  public class MeshRenderer : Behaviour {
    public Material sharedMaterial;

    bool hasOwnMaterial;

    /// <summary>
    /// The first use gives this renderer its own copy of its shared material.
    /// </summary>
    public Material material {
      get {
        if (!hasOwnMaterial) {
          sharedMaterial = new Material(sharedMaterial);
          hasOwnMaterial = true;
        }
        return sharedMaterial;
      }
    }
  }

  public class Material {
    public string name;

    readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public Material(string name) {
      this.name = name;
    }

    public Material(Material source) {
      name = source.name;
      values = new Dictionary<string, object>(source.values);
    }

    public void SetColor(string name, Color value) {
      values[name] = value;
    }

    public void SetVector(string name, Vector4 value) {
      values[name] = value;
    }

    public void SetTextureOffset(string name, Vector2 value) {
      values[name] = value;
    }

    public override string ToString() => name + string.Concat(values.Select(v => $" {v.Key}={v.Value}"));
  }

  public class TextMesh : Component {
    public string text;
  }
}
