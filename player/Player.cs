/*
 * Drives the UI from text commands: Main loads the scene through Start, prints ready, then hands
 * each input line to Run, which passes it to Command and runs one frame after it, printing any
 * answer. Command splits a line into a verb, an object path under the UI root and trailing
 * arguments, and turns it into pointer, key, toggle or text events on the Engine. The static
 * fields ui and hovered are shared by every command: ui anchors each path lookup, and hovered
 * keeps enter and exit events paired across commands. Start must run before any command, since
 * Find reads ui.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene, runs a frame, then reads one command a line from standard input
/// and runs a frame after each, until quit, the end of the input or Application.Quit. The same
/// commands drive the tests.
/// </summary>
public static class Player
{
    static Transform ui;

    /// <summary>
    /// Object that last got a pointer enter without an exit; null when nothing is hovered.
    /// </summary>
    static GameObject hovered;

    public static int Main(string[] args)
    {
        // UTF-8 without a byte-order mark in both directions, so the first output line begins with
        // its own text and non-ASCII text round-trips.
        Console.OutputEncoding = new UTF8Encoding(false);
        Console.InputEncoding = new UTF8Encoding(false);
        Start();
        Console.WriteLine("ready");
        string line;
        // QuitRequested is checked before each read, so a command that asks to quit ends the loop
        // without waiting for more input; a null line means the input has ended.
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            string answer = Run(line);
            if (answer != null)
            {
                Console.WriteLine(answer);
            }
        }
        Console.WriteLine("bye");
        return 0;
    }

    /// <summary>
    /// Loads the scene and runs its first frame.
    /// </summary>
    public static Transform Start()
    {
        // Reset comes first and hovered is cleared, so a second Start begins from a fresh engine
        // and sends no exit event to an object of the old scene.
        Engine.Reset();
        hovered = null;
        ui = Scene.Load();
        Engine.Frame();
        return ui;
    }

    public static GameObject Find(string path)
    {
        // Slash-separated path relative to the UI root, such as Panel/MainPage/Top/userBtn; null
        // when no such object exists.
        Transform found = ui.Find(path);
        return found == null ? null : found.gameObject;
    }

    /// <summary>
    /// Runs one command and the frame after it; returns what it prints, or null.
    /// </summary>
    public static string Run(string line)
    {
        // Splitting on spaces with empty entries dropped collapses runs of spaces; a blank line or
        // one starting with # is ignored and runs no frame.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return null;
        }
        string answer;
        try
        {
            // Any exception, such as a failed number parse or a missing argument, becomes a
            // refused answer instead of ending the loop, and the frame below still runs.
            answer = Command(words[0], words.Skip(1).ToArray(), line.Trim());
        }
        catch (Exception ex)
        {
            answer = "refused: " + ex.Message;
        }
        Engine.Frame();
        return answer;
    }

    static string Command(string verb, string[] args, string line)
    {
        switch (verb)
        {
            case "wait":
                Wait(double.Parse(args[0], CultureInfo.InvariantCulture));
                return null;
            case "answer":
                // The text is everything after the verb and one space, kept verbatim: answer yes
                // please queues "yes please", and a bare answer queues an empty string.
                DllScript.Answers.Enqueue(line.Length > 6 ? line.Substring(7) : string.Empty);
                return null;
            case "key":
                Engine.Press(args.Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                return null;
        }
        // The path is everything after the verb, less the trailing words the verb takes.
        int tail = verb == "toggle" || verb == "scroll" ? 1 : verb == "select" || verb == "drag" ? 2 : 0;
        string path;
        string[] rest;
        if (verb == "type")
        {
            // type works on the raw text after its verb and one space, because the typed text may
            // hold spaces that splitting would lose; a literal \n in it becomes a newline.
            int split = FindTypedPath(line.Substring(5));
            path = line.Substring(5, split);
            rest = new[] { line.Substring(5 + split).TrimStart(' ').Replace("\\n", "\n") };
        }
        else
        {
            // Path words are joined back with single spaces: drag Panel/A B 10 20 gives the path
            // Panel/A B and the rest 10 and 20.
            path = string.Join(" ", args.Take(args.Length - tail));
            rest = args.Skip(args.Length - tail).ToArray();
        }
        GameObject target = Find(path);
        if (target == null)
        {
            return "refused: " + path + " not found";
        }
        switch (verb)
        {
            case "click":
                Hover(target);
                if (target.GetComponent<Button>() == null)
                {
                    Engine.MouseDown(0);
                    return null;
                }
                return Refused(Engine.Click(target));
            case "toggle":
                // Any word but on turns the toggle off.
                return Refused(Engine.SetToggle(target, rest[0] == "on"));
            case "type":
                target.GetComponent<InputField>().text = rest[0];
                return null;
            case "select":
                InputField field = target.GetComponent<InputField>();
                field.selectionAnchorPosition = int.Parse(rest[0]);
                field.selectionFocusPosition = int.Parse(rest[1]);
                return null;
            case "hover":
                Hover(target);
                return null;
            case "leave":
                Engine.Pointer(target, "exit", Vector2.zero);
                hovered = null;
                return null;
            case "scroll":
                Hover(target);
                // up scrolls by 0.1; any other word scrolls by -0.1.
                Engine.Scroll(rest[0] == "up" ? 0.1f : -0.1f);
                return null;
            case "rightclick":
                Hover(target);
                Engine.PointerTarget = target;
                Engine.MouseDown(1);
                return null;
            case "drag":
                Vector2 to = new Vector2(float.Parse(rest[0], CultureInfo.InvariantCulture), float.Parse(rest[1], CultureInfo.InvariantCulture));
                Engine.Pointer(target, "down", Vector2.zero);
                Engine.Pointer(target, "drag", to);
                Engine.Pointer(target, "up", to);
                Engine.Pointer(target, "enddrag", to);
                return null;
            case "show":
                return Show(target);
        }
        return "refused: unknown command " + verb;
    }

    /// <summary>
    /// The longest prefix of the words that names an object is the path; the rest is the text.
    /// </summary>
    static int FindTypedPath(string text)
    {
        // Tries the whole text first, then drops one trailing word at a time: for Panel/In field
        // hello world it tries the whole text, then Panel/In field hello, then Panel/In field, and
        // stops at the first that is found.
        for (int end = text.Length; end > 0; end = text.LastIndexOf(' ', end - 1))
        {
            if (ui.Find(text.Substring(0, end)) != null)
            {
                return end;
            }
        }
        // When nothing matches, the whole text becomes the path and the typed text is empty, so
        // Command reports the path as not found.
        return text.Length;
    }

    static void Hover(GameObject target)
    {
        // Events are sent only when the target changes: the old object gets exit before the new
        // one gets enter, and hovering the same object twice sends nothing.
        if (hovered != target)
        {
            if (hovered != null)
            {
                Engine.Pointer(hovered, "exit", Vector2.zero);
            }
            Engine.Pointer(target, "enter", Vector2.zero);
            hovered = target;
        }
    }

    static string Refused(string reason)
    {
        return reason == null ? null : "refused: " + reason;
    }

    /// <summary>
    /// Runs frames for that many seconds.
    /// </summary>
    public static void Wait(double seconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // A frame roughly every 10 ms until the time has passed or a quit is requested; zero
        // seconds runs none here, though Run still runs its own frame afterwards.
        while (watch.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested)
        {
            Thread.Sleep(10);
            Engine.Frame();
        }
    }

    static string Show(GameObject target)
    {
        // One line of state: the active flags, whichever UI components are present, the x scale,
        // the position, any text and the child names; newlines are written as \n so each answer
        // stays on one line.
        StringBuilder text = new StringBuilder(target.name);
        text.Append(" active=" + target.activeSelf + " inHierarchy=" + target.activeInHierarchy);
        Selectable selectable = target.GetComponent<Selectable>();
        if (selectable != null)
        {
            text.Append(" interactable=" + selectable.interactable);
        }
        Toggle toggle = target.GetComponent<Toggle>();
        if (toggle != null)
        {
            text.Append(" isOn=" + toggle.isOn);
        }
        Slider slider = target.GetComponent<Slider>();
        if (slider != null)
        {
            text.Append(" value=" + slider.value.ToString(CultureInfo.InvariantCulture));
        }
        Scrollbar scrollbar = target.GetComponent<Scrollbar>();
        if (scrollbar != null)
        {
            text.Append(" value=" + scrollbar.value.ToString(CultureInfo.InvariantCulture));
        }
        Image image = target.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            text.Append(" sprite=" + image.sprite.texture.width + "x" + image.sprite.texture.height);
        }
        RectTransform rect = target.GetComponent<RectTransform>();
        text.Append(" scale=" + rect.localScale.x.ToString(CultureInfo.InvariantCulture) + " position=" + rect.anchoredPosition);
        Text label = target.GetComponent<Text>();
        if (label != null)
        {
            text.Append(" text=\"" + label.text.Replace("\n", "\\n") + "\"");
        }
        InputField field = target.GetComponent<InputField>();
        if (field != null)
        {
            text.Append(" text=\"" + field.text.Replace("\n", "\\n") + "\"");
        }
        text.Append(" children=[" + string.Join(", ", target.transform.Cast<Transform>().Select(t => t.name)) + "]");
        return text.ToString();
    }
}
