// Stand-in for the Unity engine: game objects, their components and transforms.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Component {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    /// <summary>
    /// This object's and its active children's components, as Unity leaves out inactive ones.
    /// </summary>
    public T[] GetComponentsInChildren<T>() {
      if (!gameObject.activeSelf) {
        return new T[0];
      }
      return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    internal Component CloneFor(GameObject owner) {
      Component copy = (Component)MemberwiseClone();
      copy.gameObject = owner;
      return copy;
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool awoken;
    internal bool started;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
      return PlayerLoop.Instantiate(original, position, rotation);
    }

    /// <summary>
    /// The object goes at the end of the frame, or of the first frame after t seconds.
    /// </summary>
    public static void Destroy(GameObject obj, float t = 0f) {
      PlayerLoop.destroyed.Add((obj, Time.time + t));
    }

    public void StartCoroutine(string methodName) {
      PlayerLoop.StartCoroutine(this, methodName);
    }

    public void StopCoroutine(string methodName) {
      PlayerLoop.coroutines.RemoveAll(c => c.behaviour == this && c.name == methodName);
    }

    public void Invoke(string methodName, float time) {
      PlayerLoop.invokes.Add((this, methodName, Time.time + time));
    }
  }

  public class GameObject {
    public string name;
    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;

    internal readonly List<Component> components = new List<Component>();

    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

    /// <summary>
    /// A new object enters the loaded scene.
    /// </summary>
    public GameObject(string name) {
      this.name = name;
      transform = new Transform { gameObject = this };
      components.Add(transform);
      PlayerLoop.objects.Add(this);
    }

    /// <summary>
    /// The first active object in the scene with this name.
    /// </summary>
    public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

    public void SetActive(bool value) {
      activeSelf = value;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new() {
      T component = new T { gameObject = this };
      components.Add(component);
      PlayerLoop.Wake(this);
      return component;
    }
  }

  /// <summary>
  /// Position, rotation and scale; a child keeps its offset to its parent (translation only).
  /// </summary>
  public class Transform : Component {
    public Quaternion rotation;
    public Vector3 localScale = new Vector3(1f, 1f, 1f);

    internal Vector3 localPosition;
    internal readonly List<Transform> children = new List<Transform>();

    Transform parentTransform;

    public Vector3 position {
      get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
      set => localPosition = parentTransform == null ? value : value - parentTransform.position;
    }

    public Transform parent {
      get => parentTransform;
      set {
        Vector3 worldPosition = position;
        parentTransform?.children.Remove(this);
        parentTransform = value;
        value?.children.Add(this);
        position = worldPosition;
      }
    }
  }
}
