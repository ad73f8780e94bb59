// The host: plays the engine's part. It makes the boot object, runs frames on the simulated clock, prints
// the game's log, and reads typed lines from a script file or standard input:
//   press <object> <method> [argument]   what a button's click does: the method runs on that object's components
//                                        (an argument "x,y" is a screen point, as `show` prints for objects the pointer can hit)
//   wait <seconds>                       runs that much game time
//   show [object]                        prints the active objects under it, with their texts
//   quit                                 ends the run (the game hears OnApplicationQuit)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

static class Program
{
    const float SettleSeconds = 0.5f;

    static int Main(string[] args)
    {
        // The machine's locale as the game expects it (money as dollars).
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        var boot = new GameObject("Boot").AddComponent<Boot>();
        for (int frame = 0; frame < 3000 && !boot.isComplete && !PlayerLoop.QuitRequested; frame++) PlayerLoop.RunFrame();
        PlayerLoop.RunFor(SettleSeconds);

        string line;
        while (!PlayerLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "press" when words.Length >= 3:
                    Press(words[1], words[2], words.Length > 3 ? words[3] : null);
                    PlayerLoop.RunFor(SettleSeconds);
                    break;
                case "wait" when words.Length == 2:
                    PlayerLoop.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
                    break;
                case "quit":
                    PlayerLoop.Shutdown();
                    break;
                default:
                    Console.WriteLine("host: unknown line (press <object> <method> [argument], wait <seconds>, show [object], quit)");
                    break;
            }
        }
        if (!PlayerLoop.QuitRequested) PlayerLoop.Shutdown();
        return 0;
    }

    static void Press(string objectName, string method, string argument)
    {
        var target = GameObject.Find(objectName);
        if (target == null) { Console.WriteLine("host: no active object " + objectName); return; }
        // A press at a screen point has the pointer there, as a player's would be.
        if (argument != null && argument.Contains(',')) Input.mousePosition = (Vector3)Messages.Convert(argument, typeof(Vector3));
        bool any = false;
        foreach (var c in target.GetComponents<MonoBehaviour>())
            any |= Messages.Call(c, method, argument);
        if (!any) Console.WriteLine("host: no method " + method + " on " + objectName);
    }

    static void Show(string objectName)
    {
        var roots = objectName == null
            ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray()
            : new[] { GameObject.Find(objectName) };
        if (roots[0] == null) { Console.WriteLine("host: no active object " + objectName); return; }
        var sb = new StringBuilder();
        foreach (var root in roots) Print(root, 0, sb);
        Console.Write(sb.ToString());
    }

    static bool InView(Camera camera, Vector3 world)
    {
        var v = camera.WorldToViewportPoint(world);
        return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z > 0;
    }

    /// <summary>An object's line: its name, then what its components show (texts, values, whether a control can be used).</summary>
    static void Print(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeInHierarchy) return;
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        foreach (var c in go.GetComponents<Component>())
        {
            var t = c.GetType();
            var text = t.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
            if (text != null && text.PropertyType == typeof(string) && text.GetValue(c) is string s && s.Length > 0)
                sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
            var interactable = t.GetProperty("interactable", BindingFlags.Public | BindingFlags.Instance);
            if (interactable != null && interactable.PropertyType == typeof(bool) && c is Behaviour)
                sb.Append((bool)interactable.GetValue(c) ? " [" + t.Name + "]" : " [" + t.Name + ", off]");
        }
        var collider = go.GetComponent<Collider>();
        var cameras = collider == null ? new Camera[0] : Camera.allCameras.Where(c => InView(c, go.transform.position)).ToArray();
        // The camera whose ray from that point hits the object itself, else the first that sees it.
        var camera = cameras.FirstOrDefault(c => Physics.Raycast(c.ScreenPointToRay(c.WorldToScreenPoint(go.transform.position)), out var hit) && hit.collider == collider) ?? cameras.FirstOrDefault();
        if (camera != null)
        {
            var p = camera.WorldToScreenPoint(go.transform.position);
            sb.Append(" @").Append(((int)p.x).ToString(CultureInfo.InvariantCulture)).Append(',').Append(((int)p.y).ToString(CultureInfo.InvariantCulture));
        }
        sb.Append('\n');
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
    }
}
