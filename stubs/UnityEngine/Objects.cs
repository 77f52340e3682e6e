// Stand-in for the Unity engine's object model: objects, game objects, components, transforms and
// behaviours with their coroutines. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;
    public virtual string name { get; set; }

    public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
    /// <summary>As in the engine, a destroyed object equals null.</summary>
    public static bool operator ==(Object a, Object b) {
      bool aNull = !a, bNull = !b;
      return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object other ? this == other : false;
    public override int GetHashCode() => base.GetHashCode();
    /// <summary>
    /// Gives the bare name, unlike Unity, which adds the type in parentheses after the name.
    /// </summary>
    public override string ToString() => name;

    public static Object Instantiate(Object original) {
      if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
      var sourceGo = original as GameObject ?? ((Component) original).gameObject;
      var map = new Dictionary<Object, Object>();
      var clone = sourceGo.clone(null, map);
      clone.name = sourceGo.name + "(Clone)";
      // References inside the copied tree point at the copies, as the engine's clone does.
      foreach (var c in map.Values.OfType<Component>())
        foreach (var f in Engine.fields(c.GetType()))
          if (f.GetValue(c) is Object o && map.TryGetValue(o, out var copy)) f.SetValue(c, copy);
      Engine.awake(clone);
      return map[original];
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      var o = Instantiate(original);
      var t = o is GameObject go ? go.transform : ((Component) o).transform;
      t.position = position;
      t.rotation = rotation;
      return o;
    }

    /// <summary>Destroys at once: a game object with its children, or one component.</summary>
    public static void Destroy(Object o) {
      // Unity waits until after the current Update loop to destroy the object, while here it reads
      // as null right away. Destroying a Transform is silently ignored here, whereas Unity logs an
      // error.
      if (!o) return;
      if (o is GameObject go) go.destroy();
      else if (o is Component c && !(c is Transform)) {
        c.gameObject.components.Remove(c);
        c.destroyed = true;
      }
    }

    public static void DontDestroyOnLoad(Object o) {
      var go = o as GameObject ?? (o as Component)?.gameObject;
      if (go) go.transform.root.gameObject.keepOnLoad = true;
    }

    public static T FindObjectOfType<T>() where T : Object =>
      Engine.world.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
  }

  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool keepOnLoad, inWorld;
    bool active = true;
    public string tag = "Untagged";
    public override string name { get; set; }
    public Transform transform { get; }

    public GameObject() : this("New Game Object") {}
    public GameObject(string name) : this(name, true) {}

    internal GameObject(string name, bool inWorld) {
      this.name = name;
      transform = new Transform { gameObject = this };
      components.Add(transform);
      this.inWorld = inWorld;
      if (inWorld) Engine.world.Add(this);
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      active = value;
      if (value) Engine.awake(this);
    }

    public T AddComponent<T>() where T : Component, new() {
      var c = new T { gameObject = this };
      components.Add(c);
      Engine.awake(this);
      return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => tree(false).SelectMany(g => g.components).OfType<T>().ToArray();

    /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
    internal IEnumerable<GameObject> tree(bool includeInactive) {
      if (!includeInactive && !activeSelf) yield break;
      yield return this;
      foreach (var child in transform.children.ToList())
        foreach (var g in child.gameObject.tree(includeInactive)) yield return g;
    }

    /// <summary>
    /// Compares whole names only, while Unity's GameObject.Find also reads a name containing '/' as
    /// a path through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) =>
      Engine.world.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    public static GameObject FindGameObjectWithTag(string tag) =>
      Engine.world.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

    internal GameObject clone(Transform parent, Dictionary<Object, Object> map) {
      var copy = new GameObject(name, true) { tag = tag, active = active };
      map[this] = copy;
      map[transform] = copy.transform;
      copy.transform.copyFrom(transform);
      foreach (var c in components.Where(c => !(c is Transform))) {
        var cc = c.copy();
        cc.gameObject = copy;
        copy.components.Add(cc);
        map[c] = cc;
      }
      foreach (var child in transform.children) child.gameObject.clone(copy.transform, map);
      if (parent != null) copy.transform.setParent(parent);
      return copy;
    }

    internal void destroy() {
      foreach (var g in tree(true).ToList()) {
        g.destroyed = true;
        foreach (var c in g.components) c.destroyed = true;
        Engine.world.Remove(g);
      }
      transform.setParent(null);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag => gameObject.tag;
    public Rigidbody rigidbody => GetComponent<Rigidbody>();
    public Renderer renderer => GetComponent<Renderer>();
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

    /// <summary>A copy for Instantiate: the same field values, but no event handlers and no engine state.</summary>
    internal virtual Component copy() {
      var c = (Component) MemberwiseClone();
      foreach (var f in Engine.fields(GetType()))
        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(c, null);
      return c;
    }
  }

  public class Transform : Component {
    internal readonly List<Transform> children = new List<Transform>();
    Transform _parent;
    public Vector3 localPosition = Vector3.zero;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    /// <summary>Setting the parent keeps the world position and rotation, as the engine does.</summary>
    public Transform parent {
      get => _parent;
      set {
        var p = position;
        var r = rotation;
        setParent(value);
        position = p;
        rotation = r;
      }
    }

    internal void setParent(Transform value) {
      _parent?.children.Remove(this);
      _parent = value;
      value?.children.Add(this);
    }

    internal void copyFrom(Transform t) {
      localPosition = t.localPosition;
      localRotation = t.localRotation;
      localScale = t.localScale;
    }

    public Transform root => _parent == null ? this : _parent.root;

    public Vector3 position {
      get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
      set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation {
      get => _parent == null ? localRotation : _parent.rotation * localRotation;
      set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Vector3 right => rotation * Vector3.right;
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

    public Vector3 InverseTransformPoint(Vector3 p) {
      var s = lossyScale;
      var local = Quaternion.Inverse(rotation) * (p - position);
      return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
    }

    /// <summary>Moves in the transform's own space.</summary>
    public void Translate(Vector3 v) { position += rotation * v; }

    /// <summary>A child by name, or a path of child names separated by '/'.</summary>
    public Transform Find(string name) {
      var t = this;
      foreach (var part in name.Split('/')) {
        t = t.children.FirstOrDefault(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }

    internal override Component copy() => throw new InvalidOperationException();
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool awoken, started;
    internal List<Coroutine> coroutines = new List<Coroutine>();

    /// <summary>Runs the routine up to its first yield at once, then goes on in later frames.</summary>
    public Coroutine StartCoroutine(IEnumerator routine) {
      var c = new Coroutine(routine);
      coroutines.Add(c);
      c.step();
      if (c.done) coroutines.Remove(c);
      return c;
    }

    public void StopAllCoroutines() {
      foreach (var c in coroutines) c.done = true;
      coroutines.Clear();
    }

    internal override Component copy() {
      var c = (MonoBehaviour) base.copy();
      c.coroutines = new List<Coroutine>();
      c.awoken = c.started = false;
      return c;
    }
  }

  public class YieldInstruction {}

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class Coroutine : YieldInstruction {
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    int resumeFrame;
    float resumeTime;
    object waitingFor;

    internal Coroutine(IEnumerator routine) { stack.Push(routine); }

    /// <summary>A routine waits for a frame (null or anything else), some game seconds, or another routine.</summary>
    internal bool ready => Time.frameCount >= resumeFrame && Time.time >= resumeTime &&
                           !(waitingFor is Coroutine other && !other.done);

    internal void step() {
      while (!done) {
        var top = stack.Peek();
        if (!top.MoveNext()) {
          stack.Pop();
          if (stack.Count == 0) done = true;
          continue;
        }
        if (done) return;
        var y = top.Current;
        if (y is IEnumerator nested) { stack.Push(nested); continue; }
        waitingFor = y;
        resumeFrame = Time.frameCount + 1;
        resumeTime = y is WaitForSeconds w ? Time.time + w.seconds : 0;
        return;
      }
    }
  }
}
