// Stand-in for the Daikon Forge GUI plug-in: controls, panels, labels, buttons, sprites and the GUI
// manager. The renderer's part is text: dfGUIManager.Render tells what the GUI shows, and
// dfGUIManager.Click clicks a visible, enabled control by name or dotted path, as a real click would.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

[Flags]
public enum dfAnchorStyle {
  None = 0, Top = 1, Bottom = 2, Left = 4, Right = 8, All = 15,
  CenterHorizontal = 64, CenterVertical = 128, Proportional = 256
}

public class dfMouseEventArgs {
  public readonly dfControl Source;
  public dfMouseEventArgs(dfControl source) { Source = source; }
}

public class dfControl : MonoBehaviour {
#pragma warning disable CS0067 // a double click is only a real user's
  public event MouseEventHandler Click, DoubleClick;
#pragma warning restore CS0067
  public event PropertyChangedEventHandler<Vector2> SizeChanged;

  Vector2 size;
  public Vector3 RelativePosition;
  public bool IsVisible = true, IsEnabled = true, IsInteractive = true, CanFocus, AutoFocus, ClipChildren;
  public int zindex;
  public dfAnchorStyle Anchor = dfAnchorStyle.Top | dfAnchorStyle.Left;
  public float Opacity = 1;

  /// <summary>Relative to the parent, with y pointing up.</summary>
  public Vector3 Position {
    get => new Vector3(RelativePosition.x, -RelativePosition.y, RelativePosition.z);
    set => RelativePosition = new Vector3(value.x, -value.y, value.z);
  }

  public Vector2 Size {
    get => size;
    set {
      if (size.x == value.x && size.y == value.y) return;
      size = value;
      SizeChanged?.Invoke(this, value);
    }
  }

  public float Width { get => size.x; set => Size = new Vector2(value, size.y); }
  public float Height { get => size.y; set => Size = new Vector2(size.x, value); }

  public void OnClick(dfMouseEventArgs args) => Click?.Invoke(this, args);

  /// <summary>The first control of that name among the descendants, depth first.</summary>
  public dfControl Find(string name) {
    foreach (var child in controls) {
      if (child.name == name) return child;
      var found = child.Find(name);
      if (found != null) return found;
    }
    return null;
  }

  public T Find<T>(string name) where T : dfControl => Find(name) as T;

  public dfControl AddControl(dfControl child) {
    child.transform.parent = transform;
    return child;
  }

  public dfControl Parent => transform.parent == null ? null : transform.parent.GetComponent<dfControl>();

  public dfGUIManager GetManager() {
    for (var t = transform; t != null; t = t.parent)
      if (t.GetComponent<dfGUIManager>() is dfGUIManager m) return m;
    return null;
  }

  internal System.Collections.Generic.IEnumerable<dfControl> controls =>
    transform.children.Select(c => c.GetComponent<dfControl>()).Where(c => c != null);

  internal bool shown => enabled && IsVisible && gameObject.activeInHierarchy;

  internal virtual string describe() => "";
}

public class dfPanel : dfControl {
  public string BackgroundSprite;
  public Color32 BackgroundColor = new Color32(255, 255, 255, 255);
  internal override string describe() => (string.IsNullOrEmpty(BackgroundSprite) ? "" : $" [{BackgroundSprite}]") +
    (BackgroundColor.ToString() == "#FFFFFF" ? "" : " " + BackgroundColor);
}

public class dfLabel : dfControl {
  public string Text;
  public Color32 Color = new Color32(255, 255, 255, 255);
  internal override string describe() => $" \"{Text?.Replace('\n', ' ')}\"" + (Color.ToString() == "#FFFFFF" ? "" : " " + Color);
}

public class dfButton : dfControl {
  public string Text;
  internal override string describe() => $" \"{Text}\"";
}

public class dfSprite : dfControl {
  public string SpriteName;
  public float FillAmount = 1;

  /// <summary>The art is missing: every sprite is a blank placeholder of one size.</summary>
  public ItemInfo SpriteInfo => new ItemInfo();
  public class ItemInfo { public Vector2 sizeInPixels = new Vector2(64, 64); }

  internal override string describe() => string.IsNullOrEmpty(SpriteName) ? "" : $" [{SpriteName}]";
}

public class dfGUIManager : MonoBehaviour {
  public static System.Collections.Generic.IEnumerable<dfGUIManager> ActiveManagers =>
    Engine.world.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<dfGUIManager>())
      .Where(m => m != null && m.enabled).ToList();

  public Vector2 GetScreenSize() => new Vector2(Screen.width, Screen.height);

  /// <summary>Each visible control under the GUI roots, indented by depth.</summary>
  public static string Render() {
    var sb = new StringBuilder();
    void write(dfControl c, int depth) {
      sb.Append(' ', depth * 2).Append(c.name).Append(c.describe());
      if (c.Opacity < 1) sb.Append($" (opacity {c.Opacity:0.##})");
      sb.AppendLine();
      foreach (var child in c.controls.Where(x => x.shown)) write(child, depth + 1);
    }
    foreach (var root in roots) write(root, 0);
    return sb.ToString();
  }

  /// <summary>Clicks the visible, enabled control at a name or dotted path; false when none is there.</summary>
  public static bool Click(string path) {
    dfControl find(dfControl under, string name) {
      foreach (var c in under.controls.Where(x => x.shown)) {
        if (c.name == name) return c;
        if (find(c, name) is dfControl found) return found;
      }
      return null;
    }
    // A real click hits the topmost control under the pointer, but this one goes by names. Each
    // dotted part is searched depth first, at any depth, among the shown controls below the
    // previous match, so "Menu.Play" finds Play anywhere inside Menu. The first root whose path
    // ends on an enabled control gets the click, and a disabled match lets the next root be tried.
    foreach (var root in roots) {
      var control = path.Split('.').Aggregate(root, (c, name) => c == null ? null : find(c, name));
      if (control != null && control.IsEnabled) {
        control.OnClick(new dfMouseEventArgs(control));
        return true;
      }
    }
    return false;
  }

  static System.Collections.Generic.IEnumerable<dfControl> roots =>
    ActiveManagers.Select(m => m.GetComponent<dfControl>()).Where(c => c != null && c.shown);
}
