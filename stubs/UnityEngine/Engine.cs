// Stand-in for the Unity engine's player loop and its services: frames, time, input, screen,
// application, player preferences, logging, WWW and resources. A host (the example program or a
// test) drives it through Engine: Reset, Frame, Press, Release and Tap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
  public static class Engine {
    internal static readonly List<GameObject> world = new List<GameObject>();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
    public const float FRAME = 1 / 30f;

    /// <summary>An empty world: every object is gone, time starts again, no input is pending.</summary>
    public static void Reset() {
      foreach (var g in world.ToList()) g.destroy();
      Time.reset();
      Input.reset();
      Application.quitRequested = false;
    }

    /// <summary>Runs one frame of the given length: Start, FixedUpdate, Update, coroutines, LateUpdate.</summary>
    public static void Frame(float seconds = FRAME) {
      Time.advance(seconds);
      Input.nextFrame();
      var behaviours = world.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
        .OfType<MonoBehaviour>().ToList();
      foreach (var b in behaviours)
        if (live(b) && !b.started) { b.started = true; send(b, "Start"); }
      // FixedUpdate runs exactly once per frame, whatever the frame's length, where Unity runs it
      // zero or more times so that it keeps its fixed step.
      foreach (var b in behaviours) if (live(b)) send(b, "FixedUpdate");
      foreach (var b in behaviours) if (live(b)) send(b, "Update");
      foreach (var b in behaviours.Where(b => b.coroutines.Count > 0)) {
        if (!b || !b.gameObject.activeInHierarchy) { b.StopAllCoroutines(); continue; }
        foreach (var c in b.coroutines.ToList().Where(c => !c.done && c.ready)) {
          try { c.step(); }
          catch (Exception e) { c.done = true; Debug.LogError(e); }
        }
        b.coroutines.RemoveAll(c => c.done);
      }
      foreach (var b in behaviours) if (live(b)) send(b, "LateUpdate");
    }

    /// <summary>Frames of 1/30 s for the given game seconds.</summary>
    public static void Run(float seconds) {
      for (var i = 0; i < Math.Round(seconds / FRAME); i++) Frame();
    }

    /// <summary>Host input; each takes effect on the next frame.</summary>
    public static void Press(KeyCode key) => Input.queue(() => { Input.held.Add(key); Input.down.Add(key); });
    public static void Release(KeyCode key) => Input.queue(() => { Input.held.Remove(key); Input.up.Add(key); });
    public static void Tap(float x, float y) => Input.queue(() => { Input.mousePosition = new Vector3(x, y); Input.tapped = true; });

    public static bool quitRequested => Application.quitRequested;

    static bool live(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

    /// <summary>Awake for the active behaviours in the tree that have not had it.</summary>
    internal static void awake(GameObject go) {
      if (!go.inWorld || !go.activeInHierarchy) return;
      foreach (var b in go.tree(false).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
        if (!b.awoken) { b.awoken = true; send(b, "Awake"); }
    }

    static void send(MonoBehaviour b, string message) {
      var key = (b.GetType(), message);
      if (!messages.TryGetValue(key, out var method)) {
        for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
          method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                        BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        messages[key] = method;
      }
      try { method?.Invoke(b, null); }
      catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }

    /// <summary>Every instance field of a type, those of its base types included.</summary>
    internal static IEnumerable<FieldInfo> fields(Type type) {
      for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          yield return f;
    }

    internal static string dataPath(string path) => Path.Combine(AppContext.BaseDirectory, path);

    /// <summary>
    /// Builds objects from a JSON tree: {"name", "tag", "active", "components": {"TypeName": {member: value}},
    /// "children": [...]}, or an array of such roots. A string given for an object reference names an
    /// object of the same file.
    /// </summary>
    internal static List<GameObject> load(string file, bool inWorld) {
      using var doc = JsonDocument.Parse(File.ReadAllText(file));
      var root = doc.RootElement;
      var loader = new Loader { inWorld = inWorld };
      var roots = (root.ValueKind == JsonValueKind.Array ? root.EnumerateArray().ToList() : new List<JsonElement> { root })
        .Select(r => loader.build(r, null)).ToList();
      foreach (var resolve in loader.references) resolve();
      return roots;
    }

    class Loader {
      internal bool inWorld;
      internal readonly List<Action> references = new List<Action>();
      readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
      static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

      internal GameObject build(JsonElement e, Transform parent) {
        var go = new GameObject(e.GetProperty("name").GetString(), inWorld);
        built[go.name] = go;
        if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
        if (e.TryGetProperty("active", out var active) && !active.GetBoolean()) go.SetActive(false);
        go.transform.setParent(parent);
        if (e.TryGetProperty("components", out var components))
          foreach (var c in components.EnumerateObject()) {
            var type = findType(c.Name);
            var component = type == typeof(Transform) ? go.transform : (Component) Activator.CreateInstance(type);
            if (component.gameObject == null) { component.gameObject = go; go.components.Add(component); }
            setMembers(component, c.Value);
          }
        if (e.TryGetProperty("children", out var children))
          foreach (var child in children.EnumerateArray()) build(child, go.transform);
        return go;
      }

      static Type findType(string name) {
        if (!types.TryGetValue(name, out var type))
          types[name] = type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
            ?? throw new ArgumentException("No component type " + name);
        return type;
      }

      void setMembers(object target, JsonElement values) {
        foreach (var m in values.EnumerateObject()) {
          var type = target.GetType();
          var field = type.GetField(m.Name);
          var property = field == null ? type.GetProperty(m.Name) : null;
          if (field == null && property == null) throw new ArgumentException($"{type.Name} has no member {m.Name}");
          var memberType = field?.FieldType ?? property.PropertyType;
          Action<object> set = v => { if (field != null) field.SetValue(target, v); else property.SetValue(target, v); };
          if (typeof(Object).IsAssignableFrom(memberType)) {
            var name = m.Value.GetString();
            references.Add(() => {
              var go = built[name];
              set(memberType == typeof(GameObject) ? go : (object) go.components.FirstOrDefault(memberType.IsInstanceOfType));
            });
          }
          else set(convert(m.Value, memberType));
        }
      }

      object convert(JsonElement v, Type t) {
        float[] f() => v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
        if (t == typeof(string)) return v.GetString();
        if (t == typeof(bool)) return v.GetBoolean();
        if (t == typeof(int)) return v.GetInt32();
        if (t == typeof(float)) return v.GetSingle();
        if (t.IsEnum) return Enum.Parse(t, v.GetString(), true);
        if (t == typeof(Vector2)) { var a = f(); return new Vector2(a[0], a[1]); }
        if (t == typeof(Vector3)) { var a = f(); return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0); }
        if (t == typeof(Quaternion)) { var a = f(); return Quaternion.Euler(a[0], a[1], a[2]); }
        if (t == typeof(Color) || t == typeof(Color32)) {
          var a = f();
          var c = new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1);
          return t == typeof(Color) ? c : (object) (Color32) c;
        }
        if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
          var elementType = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
          var items = v.EnumerateArray().Select(x => convert(x, elementType)).ToArray();
          var array = Array.CreateInstance(elementType, items.Length);
          Array.Copy(items, array, items.Length);
          return t.IsArray ? array : Activator.CreateInstance(t, array);
        }
        var o = Activator.CreateInstance(t);
        setMembers(o, v);
        return o;
      }
    }
  }

  public static class Time {
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float realtimeSinceStartup { get; private set; }
    public static float timeScale { get; set; } = 1;
    public static int frameCount { get; private set; }

    internal static void advance(float seconds) {
      frameCount++;
      deltaTime = seconds * timeScale;
      time += deltaTime;
      realtimeSinceStartup += seconds;
    }

    internal static void reset() {
      time = deltaTime = realtimeSinceStartup = 0;
      timeScale = 1;
    }
  }

  /// <summary>
  /// Only these keys exist, numbered from zero, unlike Unity's KeyCode, where for example Space is
  /// 32.
  /// </summary>
  public enum KeyCode {
    None, Escape, Space, Return, A, D, E, Q, S, W,
    LeftShift, RightShift, LeftControl, RightControl, F10, F12
  }

  public static class Input {
    internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
    static readonly List<Action> pending = new List<Action>();
    internal static bool tapped;

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    /// <summary>
    /// Only button 0 can be down, and only on the frame after a host Tap, where Unity reports each
    /// real mouse button.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && tapped;
    public static Vector3 mousePosition { get; internal set; }
    public static bool compensateSensors { get; set; }

    internal static void queue(Action a) => pending.Add(a);

    internal static void nextFrame() {
      down.Clear();
      up.Clear();
      tapped = false;
      foreach (var a in pending) a();
      pending.Clear();
    }

    internal static void reset() {
      nextFrame();
      held.Clear();
      pending.Clear();
    }
  }

  public static class Screen {
    /// <summary>
    /// These three are settable here, with fixed starting values, where in Unity they are read-only
    /// and come from the device.
    /// </summary>
    public static int width { get; set; } = 800;
    public static int height { get; set; } = 480;
    public static float dpi { get; set; } = 160;
  }

  public static class Application {
    internal static bool quitRequested;
    /// <summary>
    /// Fixed false, as in a player build, where Unity gives true inside the editor.
    /// </summary>
    public static bool isEditor => false;
    public static string loadedLevelName { get; private set; }

    /// <summary>Destroys every object not kept with DontDestroyOnLoad, then builds Scenes/name.json.</summary>
    public static void LoadLevel(string name) {
      var file = Engine.dataPath(Path.Combine("Scenes", name + ".json"));
      if (!File.Exists(file)) { Debug.LogError($"Level '{name}' couldn't be loaded"); return; }
      foreach (var g in Engine.world.ToList())
        if (g && g.transform.parent == null && !g.keepOnLoad) g.destroy();
      loadedLevelName = name;
      foreach (var root in Engine.load(file, true)) Engine.awake(root);
    }

    /// <summary>The browser's stand-in: prints the address.</summary>
    public static void OpenURL(string url) => Debug.Log("Browser opens " + url);

    public static void Quit() {
      Debug.Log("Application quits");
      // Only sets a flag that the host reads through Engine.quitRequested, and frames keep
      // running, where Unity closes the player.
      quitRequested = true;
    }
  }

  /// <summary>Kept in a JSON file beside the program, so that a second start reads them.</summary>
  public static class PlayerPrefs {
    static string file;
    static Dictionary<string, double> values;

    /// <summary>Points the preferences at a file, read if it is there.</summary>
    public static void UseFile(string path) {
      file = path;
      values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, double>>(File.ReadAllText(path))
                                 : new Dictionary<string, double>();
    }

    static Dictionary<string, double> prefs {
      get {
        if (values == null) UseFile(Engine.dataPath("PlayerPrefs.json"));
        return values;
      }
    }

    static void set(string key, double value) {
      prefs[key] = value;
      // The whole file is rewritten on every SetInt or SetFloat, where Unity keeps changes in
      // memory until PlayerPrefs.Save or until the application quits.
      File.WriteAllText(file, JsonSerializer.Serialize(values));
    }

    public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) ? (int) v : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out var v) ? (float) v : defaultValue;
    public static void SetInt(string key, int value) => set(key, value);
    public static void SetFloat(string key, float value) => set(key, value);
  }

  public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
  }

  /// <summary>Reads the text at a file:// address at once; other addresses give an error.</summary>
  public class WWW {
    public readonly string url, text, error;
    /// <summary>
    /// Fixed true because the constructor has already read the file, where Unity's WWW loads in the
    /// background, also from http addresses, and isDone turns true when it finishes.
    /// </summary>
    public bool isDone => true;

    public WWW(string url) {
      this.url = url;
      try {
        if (!url.StartsWith("file://")) throw new IOException("only file:// addresses can be read here");
        text = File.ReadAllText(new Uri(url).LocalPath);
      }
      catch (Exception e) { error = e.Message; }
    }
  }

  public class WWWForm {
    public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
    public void AddField(string fieldName, string value) => fields[fieldName] = value;
  }

  public static class Resources {
    /// <summary>
    /// A prefab from Resources/path.json (the object for GameObject, else its root's component), or
    /// an AudioClip from a blank placeholder file Resources/path.*; null when there is none.
    /// </summary>
    public static T Load<T>(string path) where T : Object {
      var file = Engine.dataPath(Path.Combine("Resources", path));
      if (typeof(T) == typeof(AudioClip)) {
        var dir = Path.GetDirectoryName(file);
        var found = Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Any();
        return found ? (T) (Object) new AudioClip { name = Path.GetFileName(path) } : null;
      }
      if (!File.Exists(file + ".json")) return null;
      var go = Engine.load(file + ".json", false)[0];
      return go as T ?? go.GetComponent<T>();
    }
  }
}
