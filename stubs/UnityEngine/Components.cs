// Stand-in for the Unity engine's built-in components: camera, physics body, renderer, collider
// and audio. Audio prints what plays and how loud.
using System;
using System.Linq;

namespace UnityEngine {
  public class Camera : Behaviour {
    /// <summary>The enabled camera tagged MainCamera.</summary>
    public static Camera main => Engine.world.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
      .SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.enabled);
  }

  public class Rigidbody : Component {
    public bool isKinematic;
    /// <summary>
    /// Moves the transform at once, with no physics, where Unity's MovePosition moves the body
    /// during the next physics step.
    /// </summary>
    public void MovePosition(Vector3 position) { transform.position = position; }
  }

  public class Renderer : Component {
    public bool enabled = true;
  }

  public class MeshCollider : Component {}

  public class AudioClip : Object {}

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public bool loop;
    public float volume = 1;

    public void Play() {
      Debug.Log($"Audio: playing {clip?.name}{(loop ? " (looping)" : "")} at volume {volume}");
    }

    public void Stop() {
      Debug.Log($"Audio: stopped {clip?.name}");
    }

    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) =>
      Debug.Log($"Audio: playing {clip?.name} once at volume {volume}{(Time.timeScale < 1 ? " (game paused)" : "")}");
  }

  public static class AudioListener {
    static bool paused;
    public static bool pause {
      get => paused;
      set {
        if (paused != value) Debug.Log(value ? "Audio: paused" : "Audio: resumed");
        paused = value;
      }
    }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExecuteInEditMode : Attribute {}
}
