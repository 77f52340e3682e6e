// Stand-in for the engine's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy):
// Java class names map to small C# stand-ins (stubs/Android), calls are dispatched by name.
using System;
using System.Linq;
using System.Reflection;
using StandIns.Java;

namespace UnityEngine {
  public class AndroidJavaObject {
    /// <summary>The C# stand-in behind this Java object or class.</summary>
    internal object peer;

    private protected AndroidJavaObject() {}

    public AndroidJavaObject(string className, params object[] args) {
      peer = JavaSide.New(className, args ?? new object[0]);
    }

    internal static AndroidJavaObject Wrap(object peer) => new AndroidJavaObject { peer = peer };

    public void Call(string methodName, params object[] args) => JavaBridge.Invoke(peer, methodName, args, false);
    public T Call<T>(string methodName, params object[] args) => JavaBridge.As<T>(JavaBridge.Invoke(peer, methodName, args, false));
    public T Get<T>(string fieldName) => JavaBridge.As<T>(JavaBridge.Field(peer, fieldName));

    public override string ToString() => $"AndroidJavaObject({peer})";
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) { peer = JavaSide.Class(className); }

    public T GetStatic<T>(string fieldName) => JavaBridge.As<T>(JavaBridge.Field(peer, fieldName));
    public T CallStatic<T>(string methodName, params object[] args) => JavaBridge.As<T>(JavaBridge.Invoke(peer, methodName, args, false));
  }

  public class AndroidJavaProxy {
    readonly string javaInterface;

    public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

    /// <summary>Java calling the interface: runs this object's method of that name.</summary>
    public virtual object Invoke(string methodName, object[] args) => JavaBridge.Invoke(this, methodName, args, true);

    public override string ToString() => $"AndroidJavaProxy({javaInterface})";
  }

  /// <summary>Dispatch by name, with Java-ish conversions of arguments and results.</summary>
  static class JavaBridge {
    internal static object Invoke(object target, string name, object[] args, bool nonPublic) {
      args = args ?? new object[0];
      var flags = BindingFlags.Instance | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0);
      // Only the name and the number of arguments choose the method, and the first match wins.
      // Unity matches a Java signature built from the argument types, so it tells apart overloads
      // with the same count, but this code does not.
      var method = target.GetType().GetMethods(flags)
        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
        ?? throw new MissingMethodException($"java.lang.NoSuchMethodError: {name} with {args.Length} arguments on {target}");
      var ps = method.GetParameters();
      var converted = args.Select((a, i) => coerce(a, ps[i].ParameterType)).ToArray();
      return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, converted, null);
    }

    internal static object Field(object target, string name) {
      var type = target.GetType();
      var field = type.GetField(name);
      if (field != null) return field.GetValue(target);
      var property = type.GetProperty(name)
        ?? throw new MissingFieldException($"java.lang.NoSuchFieldError: {name} on {target}");
      return property.GetValue(target);
    }

    internal static T As<T>(object value) {
      if (value == null) return default;
      if (value is T t) return t;
      if (typeof(T) == typeof(AndroidJavaObject)) return (T) (object) AndroidJavaObject.Wrap(value);
      return (T) Convert.ChangeType(value, typeof(T));
    }

    static object coerce(object arg, Type type) {
      if (arg == null || type.IsInstanceOfType(arg)) return arg;
      if (arg is AndroidJavaObject o && type.IsInstanceOfType(o.peer)) return o.peer;
      return Convert.ChangeType(arg, type);
    }
  }
}
