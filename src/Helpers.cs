/*
 * Static helpers for GUI layout, transforms and analytics. ConfigPosition and GUIConfig wait for
 * the game configuration to load, then pass each matching sub-config to RectConfig. RectConfig
 * applies optional flags, anchor, size and position to a dfControl. The file also provides loft
 * rebuild flags, per-axis position setters, a child lookup that logs misses, a generic Clamp, and
 * click tracking that sends the clicked control's hierarchy path to analytics.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Configuration;
using UnityEngine;

public static class Helpers
{
    /// <summary>
    /// Applies to every MegaShapeLoft on the object and its children. Each one is switched off
    /// realtime updating and flagged to rebuild.
    /// </summary>
    public static void RebuildLofts(GameObject go)
    {
        MegaShapeLoft[] componentsInChildren = go.GetComponentsInChildren<MegaShapeLoft>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            MegaShapeLoft megaShapeLoft = componentsInChildren[i];
            megaShapeLoft.realtime = false;
            megaShapeLoft.rebuild = true;
        }
    }

    /// <summary>
    /// Nothing happens until the configuration loads, and nothing happens if "game." + name is
    /// absent.
    /// </summary>
    public static void ConfigPosition(string name, dfControl control)
    {
        LORVARELGame.instance.configuration.onSuccess(delegate (LORVARELConfig cfg)
        {
            cfg.underlying.optSubConfig("game." + name)
                .each(delegate (IConfig subcfg)
                {
                    RectConfig(control, subcfg);
                });
        });
    }

    /// <summary>
    /// Each key is optional, and an absent key leaves that property as it is. Width and height are
    /// applied before the position keys because "right" and "bottom" read the new size.
    /// </summary>
    private static void RectConfig(dfControl control, IConfig subcfg)
    {
        subcfg.optBool("interactive").each(delegate (bool a)
        {
            control.IsInteractive = a;
        });

        subcfg.optBool("enabled").each(delegate (bool a)
        {
            control.IsEnabled = a;
        });

        subcfg.optBool("visible").each(delegate (bool a)
        {
            control.IsVisible = a;
        });

        subcfg.optBool("can-focus").each(delegate (bool a)
        {
            control.CanFocus = a;
        });

        subcfg.optBool("auto-focus").each(delegate (bool a)
        {
            control.AutoFocus = a;
        });

        subcfg.optBool("clip-children").each(delegate (bool a)
        {
            control.ClipChildren = a;
        });

        subcfg.optInt("zindex").each(delegate (int a)
        {
            control.zindex = a;
        });

        subcfg.optString("anchor").each(delegate (string s)
                {
                    AnchorConfig(control, s);
                });

        subcfg.optInt("width").each(delegate (int a)
        {
            control.Width = a;
        });

        subcfg.optInt("height").each(delegate (int a)
        {
            control.Height = a;
        });

        // Parent size comes from the parent control, or from the screen when there is no parent.
        Vector2 parentSize = getParentSize(control);
        float left = control.RelativePosition.x;
        float top = control.RelativePosition.y;

        subcfg.optInt("left").each(delegate (int a)
        {
            left = a;
        });

        subcfg.optInt("top").each(delegate (int a)
        {
            top = a;
        });

        // "right" is applied after "left", so it wins when both are set. Example: parent width
        // 800, width 200, right 10 gives left = 590.
        subcfg.optInt("right").each(delegate (int a)
        {
            left = parentSize.x - control.Width - a;
        });

        subcfg.optInt("bottom").each(delegate (int a)
        {
            top = parentSize.y - control.Height - a;
        });

        control.RelativePosition = new Vector3(left, top);
    }

    /// <summary>
    /// The anchor string is a list of names separated by '|', such as "top|left", matched
    /// case-insensitively. Unknown names are ignored. Spaces are not trimmed, so " left" does not
    /// match.
    /// </summary>
    private static void AnchorConfig(dfControl control, string anchor)
    {
        string[] anchors = anchor.Split(new[] { '|' });
        dfAnchorStyle style = dfAnchorStyle.None;

        for(int i = 0 ; i < anchors.Length; i++) {
            string a = anchors[i];
            switch(a.ToLower()) {
            case "top" : 
                style |= dfAnchorStyle.Top;
                break;
            case "bottom" : 
                style |= dfAnchorStyle.Bottom;
                break;
            case "left" : 
                style |= dfAnchorStyle.Left;
                break;
            case "right" : 
                style |= dfAnchorStyle.Right;
                break;
            case "all" : 
                style |= dfAnchorStyle.All;
                break;
            case "centerhorizontal" : 
                style |= dfAnchorStyle.CenterHorizontal;
                break;
            case "centervertical" : 
                style |= dfAnchorStyle.CenterVertical;
                break;
            case "proportional" : 
                style |= dfAnchorStyle.Proportional;
                break;
            // OR-ing None adds nothing. If every name is "none" or unknown, the anchor ends as
            // None.
            case "none" : 
                style |= dfAnchorStyle.None;
                break;
            }
        }

        control.Anchor = style;
    }

    public static Vector2 getParentSize(dfControl owner)
    {
        dfControl parentContainer = owner.Parent;
        
        if (parentContainer != null) {
            return parentContainer.Size;
        }
        
        dfGUIManager manager = owner.GetManager();
        Vector2 screenSize = manager.GetScreenSize();

        return screenSize;
    }
    
    /// <summary>
    /// Vector3 is a struct, so the whole position must be reassigned; changing one component of
    /// transform.position would have no effect.
    /// </summary>
    public static void SetX(this Transform transform, float x)
    {
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    public static void SetY(this Transform transform, float y)
    {
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }

    public static void SetZ(this Transform transform, float z)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }
    
    public static void SetLocalX(this Transform transform, float x)
    {
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
    }

    public static void SetLocalY(this Transform transform, float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
    }

    public static void SetLocalZ(this Transform transform, float z)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
    }

    /// <summary>
    /// A missing child is logged as an error, but null is still returned, so callers must check the
    /// result.
    /// </summary>
    public static Transform FindSafe(this Transform t, string name)
    {
        Transform result = t.Find(name);
        if (result == null)
        {
            Debug.LogError("Expected to find child object '" + name + "' in '" + t.name + "' but found none");
        }
        return result;
    }

    /// <summary>
    /// Example: 15.Clamp(0, 10) gives 10, and -3.Clamp(0, 10) gives 0.
    /// </summary>
    public static T Clamp<T>(this T val, T min, T max) where T : System.IComparable<T>
    {
        if (val.CompareTo(min) < 0) return min;
        else if (val.CompareTo(max) > 0) return max;
        else return val;
    }


    /// <summary>
    /// Each entry in "game.GUI" must have a "path" and a "rect" sub-config. Entries whose path does
    /// not resolve under root are skipped silently.
    /// </summary>
    public static void GUIConfig(dfControl root)
    {
        LORVARELGame.instance.configuration.onSuccess(delegate (LORVARELConfig cfg)
        {
            cfg.underlying.optSubConfigList("game.GUI").each(delegate (IList<IConfig> c)
            {
                for (int i = 0; i < c.Count; i++)
                {
                    IConfig s = c[i];
                    string path = s.getString("path");
                    dfControl ctrl = GetControlByPath(root, path);
                    if (ctrl == null) continue;

                    IConfig rectSubCfg = s.getSubConfig("rect");

                    RectConfig(ctrl, rectSubCfg);
                }
            });
        });
    }

    /// <summary>
    /// Each dot-separated name is looked up beneath the previous result, so the path does not
    /// include root itself. Example: "Panel.Button" resolves as root.Find("Panel").Find("Button").
    /// The lookup stops with null at the first missing step.
    /// </summary>
    private static dfControl GetControlByPath(dfControl root, string path)
    {
        string[] split = path.Split(new[] { '.' });
        for (int i = 0; i < split.Length; i++)
        {
            root = root.Find(split[i]);
            if (root == null) return null;
        }
        return root;
    }

    public static void trackGuiClick(dfControl control)
    {
        // The lambda parameter named dfControl is the control that was clicked.
        control.Click += (dfControl dfControl, dfMouseEventArgs @event) => 
        {
            string guiName = string.Empty;
            // Walks from the control up to the scene root, adding each name in front. Button under
            // Panel under Root gives "Root.Panel.Button.", which ends with a trailing dot.
            for (Transform t = dfControl.transform; t != null; t = t.transform.parent) guiName = t.name + "." + guiName;
            string currentScreen = Main.sm.currentScreen.GetFullName();
            LORVARELGame.instance.analytics.Event("GUI Click", guiName, currentScreen);
        };
    }
}
