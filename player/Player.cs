/*
 * Parses one line of a command script into simulated input on the engine, advancing frames so the
 * game reacts before the next line is read. Commands resolve their object by name or path through
 * Find, which walks the active hierarchy depth first. The object's world position is then turned
 * into a screen point, and points off the screen are refused. Tap and Drag ask the UI raycast what
 * lies under that point and send the UI events to whatever was hit, so a covering object receives
 * them instead. Pinch only sets raw touches. Bad input raises ArgumentException, which Run prints.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Runs one typed command: wait, tap, drag, pinch, key, prefs, tree.
public class Player
{
    /// <summary>
    /// A drag moves over 8 frames, and a pinch over 9 frames, since i runs from 0 to 8.
    /// </summary>
    const int MoveFrames = 8;

    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        Engine.Print("> " + line);
        // A null separator splits on any whitespace, and dropping empty entries means repeated
        // spaces never create arguments.
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Only ArgumentException is caught and printed; other exceptions leave Run.
        try
        {
            // The key combines the command name and the argument count. For example, "drag btnPlay
            // 100,200 0.5" selects drag/4, and a wrong count falls to default as an unknown
            // command.
            switch (a[0] + "/" + a.Length)
            {
                case "wait/2": Engine.Run(Num(a[1])); break;
                case "tap/2": Tap(Need(a[1])); break;
                case "drag/3": Drag(Need(a[1]), a[2], 0); break;
                case "drag/4": Drag(Need(a[1]), a[2], Num(a[3])); break;
                case "pinch/2": Pinch(Need(a[1])); break;
                case "key/2":
                    if (a[1] != "escape") throw new ArgumentException("unknown key: " + a[1]);
                    Engine.KeyDown(KeyCode.Escape);
                    // One frame lets the game see the key press.
                    Engine.Frame();
                    break;
                case "prefs/1":
                    foreach (KeyValuePair<string, object> kv in Engine.Prefs()) Engine.Print("  " + kv.Key + " = " + kv.Value);
                    break;
                case "tree/1":
                    foreach (GameObject go in Engine.Roots()) Tree(go.transform, 1);
                    break;
                default: throw new ArgumentException("unknown command: " + line);
            }
        }
        catch (ArgumentException e) { Engine.Print(e.Message); }
    }

    static float Num(string s)
    {
        float f;
        // Invariant culture makes "0.5" parse the same way on every locale.
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) throw new ArgumentException("not a number: " + s);
        return f;
    }

    static GameObject Need(string name)
    {
        GameObject go = Find(name);
        if (go == null) throw new ArgumentException("no active object: " + name);
        return go;
    }

    // The first active object, in hierarchy order, named name or ending in the path a/b/c.
    public static GameObject Find(string name)
    {
        // Roots are searched in the order Engine.Roots gives them, and the first match wins.
        foreach (GameObject root in Engine.Roots())
        {
            Transform t = Find(root.transform, name);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    static Transform Find(Transform t, string name)
    {
        // An inactive object hides its whole subtree, so nothing below it is searched.
        if (!t.gameObject.activeInHierarchy) return null;
        // The parent is checked before its children, so a matching object wins over any match
        // inside it.
        if (PathMatches(t, name)) return t;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform r = Find(t.GetChild(i), name);
            if (r != null) return r;
        }
        return null;
    }

    public static bool PathMatches(Transform t, string path)
    {
        string[] parts = path.Split('/');
        // The path is walked from its last part up through the parents. "popBox/text" matches an
        // object named text whose parent is popBox, whatever lies above them. A path longer than
        // the chain to the root fails on a null parent.
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null || t.name != parts[i]) return false;
        }
        return true;
    }

    public static Vector2 ScreenPoint(GameObject go)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
        return OnScreen(new Vector2(p.x, p.y), go.name);
    }

    // A device has no pixel off the screen: a command there is refused.
    static Vector2 OnScreen(Vector2 p, string name)
    {
        // Valid x values run from 0 to Screen.width - 1, and valid y values likewise up to the
        // height.
        if (p.x < 0 || p.y < 0 || p.x >= Screen.width || p.y >= Screen.height) throw new ArgumentException("(" + name + " is off the screen)");
        return p;
    }

    // What the EventSystem's raycast hits at NAME's point; said when it is not NAME (covered, or
    // not a raycast target). Null: no UI object gets the events.
    static GameObject Hit(GameObject go, Vector2 p)
    {
        GameObject hit = Engine.RaycastUI(p);
        // A hit on go or any of its descendants counts as hitting go.
        if (hit != null && hit.transform.IsChildOf(go.transform)) return hit;
        // A note is printed only when go has a Graphic on itself or below it, or when something
        // else was hit. The hit is returned either way, so the events still go to the covering
        // object.
        if (go.GetComponentInChildren<UnityEngine.UI.Graphic>() != null || hit != null)
            Engine.Print("(" + go.name + " " + (hit == null ? "takes no taps now" : "is covered by " + hit.name) + ")");
        return hit;
    }

    void Tap(GameObject go)
    {
        Vector2 p = ScreenPoint(go);
        GameObject ui = Hit(go, p);
        // Down is sent, then one frame passes; up and click follow, then a second frame lets the
        // handlers' effects run.
        Engine.PointerDown(p);
        if (ui != null) Engine.UIPointerDown(ui, p);
        Engine.Frame();
        Engine.PointerUp();
        if (ui != null)
        {
            Engine.UIPointerUp(ui, p);
            Engine.UIClick(ui, p);
        }
        Engine.Frame();
    }

    void Drag(GameObject go, string target, float hold)
    {
        Vector2 from = ScreenPoint(go), to;
        // The target is either a screen point written "x,y" in invariant-culture numbers, or an
        // object's name or path looked up through Need.
        string[] xy = target.Split(',');
        float x, y;
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) to = OnScreen(new Vector2(x, y), target);
        else to = ScreenPoint(Need(target));
        GameObject ui = Hit(go, from);
        Engine.PointerDown(from);
        if (ui != null) Engine.UIPointerDown(ui, from);
        Engine.Frame();
        // BeginDrag comes one frame after the press, before any movement.
        if (ui != null) Engine.UIBeginDrag(ui, from);
        for (int i = 1; i <= MoveFrames; i++)
        {
            // i starts at 1, so the first move already covers 1/8 of the way. From (0,0) to
            // (80,0), the pointer visits x 10, 20 and so on up to 80, ending exactly on the
            // target.
            Vector2 p = Vector2.Lerp(from, to, (float)i / MoveFrames);
            Engine.PointerMove(p);
            // UI drag events keep going to the object hit at the start, even after the pointer
            // leaves it.
            if (ui != null) Engine.UIDrag(ui, p);
            Engine.Frame();
        }
        // The pointer stays on the target for hold seconds before release; drag/3 passes 0.
        Engine.Run(hold);
        Engine.PointerUp();
        if (ui != null)
        {
            Engine.UIPointerUp(ui, to);
            Engine.UIEndDrag(ui, to);
        }
        Engine.Frame();
    }

    void Pinch(GameObject go)
    {
        Vector2 c = ScreenPoint(go);
        for (int i = 0; i <= MoveFrames; i++)
        {
            // Two touches are mirrored around the centre, and the half-gap shrinks by 150 -
            // 120*i/8 from 150 to 30 pixels. The fingers therefore move from 300 to 60 pixels
            // apart.
            Vector2 d = new Vector2(150 - 120f * i / MoveFrames, 0);
            Engine.SetTouches(c - d, c + d);
            Engine.Frame();
        }
        // Setting no touches lifts both fingers.
        Engine.SetTouches();
        Engine.Frame();
    }

    static void Tree(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        // Transform is left out of the list, and RectTransform is left out too because it derives
        // from Transform.
        string comps = string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
        // The indent is two spaces per depth level, so roots, called at depth 1, get two spaces.
        Engine.Print(new string(' ', 2 * depth) + t.name + (comps.Length > 0 ? " [" + comps + "]" : ""));
        for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), depth + 1);
    }
}
