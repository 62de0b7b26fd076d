/*
 * Drives the game headless from scripted text input. It starts a local stub server unless
 * PROGRAM_SERVER is set, registers the scenes, then takes one of two paths. In the dev-tools path
 * it steps frames until the driver reports finished. Otherwise it boots into the game scene and
 * passes each standard-input line to Run. Run echoes the line, dispatches on the command word and
 * its word count, and ends with at least one Engine.Step so the command's effects land before the
 * next line. Find, Send and SceneObject resolve object names, Screen prints the open dialogs, and
 * both exit paths call Application.Quit and then step once more.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: builds the scenes, runs the frame loop and delivers the input lines read from standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // An unset or empty PROGRAM_SERVER starts the local stub server, before the scenes are
        // registered or loaded.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROGRAM_SERVER")))
        {
            Stubs.LocalServer.Start();
        }
        // Scenes must be registered before LoadScene can build them by name.
        Scenes.Register();
        if (Environment.GetEnvironmentVariable("PROGRAM_SCENE") == Scenes.DevTools)
        {
            // The makers' dev-tools scene: frames run until both tools have finished; no input is read.
            SceneManager.LoadScene(Scenes.DevTools);
            // The driver is looked up right after LoadScene returns. The loop below has no frame
            // cap and ends only when the driver sets finished.
            DevToolsDriver tools = UnityEngine.Object.FindObjectOfType<DevToolsDriver>();
            while (!tools.finished)
            {
                Engine.Step();
            }
            Application.Quit();
            Engine.Step();
            return 0;
        }
        SceneManager.LoadScene(Scenes.Boot);
        // Steps at most 600 frames waiting for the active scene to become LoadingScene; input is
        // read even if that never happens. The extra step after the loop runs one more frame
        // before the first command.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != Scenes.Game; i++)
        {
            Engine.Step();
        }
        Engine.Step();
        string line;
        // Reading stops at end of input or when Run returns false for quit, and each line is
        // trimmed first.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line.Trim()))
            {
                break;
            }
        }
        // The app quits: OnApplicationQuit, then the engine writes PlayerPrefs, as Unity does on quit.
        Application.Quit();
        Engine.Step();
        return 0;
    }

    // Runs one input line; false on quit.
    public static bool Run(string line)
    {
        // Blank lines and lines starting with # are skipped with no echo and no frame step.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        // Every other line is echoed with a '> ' prefix before it runs, so each command's output
        // follows its echo.
        Console.WriteLine("> " + line);
        string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // point is handled before the switch because its name is taken from the raw line after
            // the 6 characters of 'point ', so the name may contain spaces. Coordinates are
            // printed rounded to whole pixels.
            if (a[0] == "point" && a.Length > 1)
            {
                // point NAME: where the named object shows on the screen (NAME may hold spaces, e.g. a voxel).
                GameObject target = Find(line.Substring(6).Trim());
                if (target != null)
                {
                    Vector3 p = Scenes.ScreenPoint(target);
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "point {0:0} {1:0}", p.x, p.y));
                }
                Engine.Step();
                return true;
            }
            // Commands are keyed on the word plus the word count, e.g. 'tap 100 200' becomes
            // tap/3, so a wrong number of arguments falls through to the unknown-command error.
            switch (a[0] + "/" + a.Length)
            {
                case "quit/1":
                    return false;
                case "wait/2":
                    // The wait amount is parsed as a float, and one more frame is stepped after
                    // it.
                    Engine.Run(Num(a[1]));
                    Engine.Step();
                    return true;
                case "send/3":
                // send takes an object name, a method name and an optional argument.
                case "send/4":
                    Send(a[1], a[2], a.Length > 3 ? a[3] : null);
                    break;
                case "tap/3":
                    FingerGestures.SimulateTap(new Vector2(Num(a[1]), Num(a[2])));
                    // Gesture commands step three frames and return here, skipping the single step
                    // at the end of Run.
                    Frames(3);
                    return true;
                case "longpress/3":
                    FingerGestures.SimulateLongPress(new Vector2(Num(a[1]), Num(a[2])));
                    Frames(3);
                    return true;
                case "drag/5":
                    FingerGestures.SimulateDrag(new Vector2(Num(a[1]), Num(a[2])), new Vector2(Num(a[3]), Num(a[4])));
                    Frames(3);
                    return true;
                case "key/2":
                    if (a[1] != "escape")
                    {
                        Console.WriteLine("error: unknown key " + a[1]);
                    }
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "pause/1":
                    Engine.Pause(true);
                    break;
                case "resume/1":
                    Engine.Pause(false);
                    break;
                case "screen/1":
                    Console.Write(Screen());
                    break;
                default:
                    Console.WriteLine("error: unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            // A parse or lookup failure is printed and the line still counts as handled: the frame
            // steps below and reading continues.
            Console.WriteLine("error: " + line + ": " + e.Message);
        }
        // Commands that break out of the switch, and failed ones, end with a single frame step.
        Engine.Step();
        return true;
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Step();
        }
    }

    static float Num(string s)
    {
        // The invariant culture makes '1.5' parse the same on any locale; a bad number throws and
        // is reported by Run's catch.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // OBJECT is a name or name#k (the k-th active object of that name).
    public static GameObject Find(string name)
    {
        int k = 1;
        int hash = name.LastIndexOf('#');
        // Only a '#' after the first character, followed by an integer, splits off k. For 'Cube#2'
        // k is 2, while '#3' or 'a#b' keep the whole text as the name with k = 1.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k))
        {
            name = name.Substring(0, hash);
        }
        else
        {
            // A failed TryParse leaves k at 0, so it is set back to 1.
            k = 1;
        }
        GameObject go = Engine.FindActive(name, k);
        // A miss prints an error but still returns null, so each caller decides what to skip.
        if (go == null)
        {
            Console.WriteLine("error: no active object " + name + (k > 1 ? "#" + k : ""));
        }
        return go;
    }

    // What a button, toggle or slider wired in a view does: SendMessage, the argument converted to the method's parameter.
    public static void Send(string objectName, string method, string arg)
    {
        GameObject go = Find(objectName);
        if (go == null)
        {
            return;
        }
        if (arg == null)
        {
            // With no argument the method is called without one.
            go.SendMessage(method);
            return;
        }
        // The parameter type comes from the first method of that name with at least one parameter,
        // searching component by component and up each class hierarchy. It stays null if no such
        // method exists.
        Type type = null;
        foreach (Component c in go.GetComponents<Component>())
        {
            for (Type t = c.GetType(); t != null && type == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.GetParameters().Length >= 1)
                    {
                        type = m.GetParameters()[0].ParameterType;
                        break;
                    }
                }
            }
        }
        object value;
        // A literal 'true' or 'false' becomes a bool whatever the parameter type; any other text
        // for a bool parameter becomes false.
        if (type == typeof(bool) || arg == "true" || arg == "false")
        {
            value = arg == "true";
        }
        else if (type == typeof(int))
        {
            // An int parameter gets the float parse truncated, so '2.7' becomes 2.
            value = (int)Num(arg);
        }
        else if (type == typeof(float) || type == typeof(double) || type == null && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
        {
            value = Num(arg);
        }
        else if (type == typeof(string))
        {
            value = arg;
        }
        else
        {
            // Any other argument is taken as an object name. The lookup tries Engine.FindActive,
            // then an object under the Canvas even if inactive, then Find with its #k form, which
            // prints an error if all three fail.
            GameObject other = Engine.FindActive(arg) ?? SceneObject(arg) ?? Find(arg);
            value = other;
            // For a Component-typed parameter the matching component of that object is sent;
            // otherwise the GameObject itself, or null.
            if (other != null && type != null && typeof(Component).IsAssignableFrom(type))
            {
                value = other.GetComponent(type);
            }
        }
        go.SendMessage(method, value);
    }

    // A scene reference may point at an inactive object (e.g. a closed dialog): the first of that name under the Canvas.
    static GameObject SceneObject(string name)
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas == null)
        {
            return null;
        }
        // Inactive objects are included, and the first name match in hierarchy order wins. The
        // result is null when there is no Canvas or no match.
        foreach (Transform t in canvas.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    // The open dialogs, top first, each with the visible texts and pictures under it.
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder("screen:\n");
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas == null)
        {
            return sb.Append("  (no canvas)\n").ToString();
        }
        List<UIDialog> dialogs = new List<UIDialog>(canvas.GetComponentsInChildren<UIDialog>());
        // Reversing the hierarchy order puts the dialogs drawn later first.
        dialogs.Reverse();
        foreach (UIDialog d in dialogs)
        {
            sb.Append("  [").Append(d.gameObject.name).Append("]\n");
            // A new picture group starts whenever an item's parent differs from the previous
            // item's parent, so consecutive items under one parent share a line.
            var pages = new List<KeyValuePair<Transform, List<string>>>();
            foreach (UIPaintImageItem item in d.GetComponentsInChildren<UIPaintImageItem>())
            {
                // Items and texts that belong to a nested dialog are skipped here and printed
                // under that dialog instead.
                if (item.GetComponentInParent<UIDialog>() != d)
                {
                    continue;
                }
                if (pages.Count == 0 || pages[pages.Count - 1].Key != item.transform.parent)
                {
                    pages.Add(new KeyValuePair<Transform, List<string>>(item.transform.parent, new List<string>()));
                }
                pages[pages.Count - 1].Value.Add(item.mDataLevelName + Badges(item));
            }
            foreach (Text t in d.GetComponentsInChildren<Text>())
            {
                if (t.enabled && !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<UIDialog>() == d)
                {
                    // Newlines are flattened so each text stays on one output line.
                    sb.Append("    ").Append(t.text.Replace("\n", " ")).Append('\n');
                }
            }
            foreach (var page in pages)
            {
                sb.Append("    pictures: ").Append(string.Join(", ", page.Value)).Append('\n');
            }
        }
        return sb.ToString();
    }

    static string Badges(UIPaintImageItem item)
    {
        string s = "";
        // A hidden image means the picture is still loading, and that replaces every other badge.
        if (item.mImage != null && !item.mImage.gameObject.activeSelf) return " (loading)";
        if (item.mNew != null && item.mNew.activeSelf) s += " new";
        if (item.mVideo != null && item.mVideo.activeSelf) s += " video";
        if (item.mPay != null && item.mPay.activeSelf) s += " pay";
        if (item.mDone != null && item.mDone.activeSelf) s += " done";
        // Badges follow a fixed order, e.g. new and done active give ' (new done)'; with none
        // active the result is an empty string.
        return s.Length > 0 ? " (" + s.Trim() + ")" : "";
    }
}
