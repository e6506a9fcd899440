// The start: builds the scene, runs its frames in real time and turns typed commands into touches
// and button presses (see README.md for the commands).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Filled by the console reader thread and drained by Main one line per loop pass, so it has to
    /// be a concurrent queue.
    /// </summary>
    static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
    /// <summary>
    /// Set by the reader thread once Console.ReadLine returns null; volatile so the main loop sees
    /// the change without a lock.
    /// </summary>
    static volatile bool inputEnded;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Wall-clock second at which the next frame is due, measured on clock.
    /// </summary>
    static double nextFrame;
    static bool quit;
    /// <summary>
    /// Step sleeps only while this is true; Main switches it on after the scene has been built.
    /// </summary>
    static bool realTime;

    /// <summary>
    /// Parses only the value that follows "--data", and a later pair overrides an earlier one; a
    /// trailing "--data" with no value is ignored because the loop stops one short of the end.
    /// </summary>
    public static void Main(string[] args)
    {
        string data = "save";
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i] == "--data") data = args[i + 1];
        Directory.CreateDirectory(data);
        Application.persistentDataPath = Path.GetFullPath(data);
        Engine.Reset();
        Scene.Build();
        realTime = true;

        // A background thread, so a ReadLine that is still blocked does not keep the process alive
        // after the main loop ends.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            inputEnded = true;
        }) { IsBackground = true }.Start();

        // Due now, so the first frame runs at once, before any command is read.
        nextFrame = clock.Elapsed.TotalSeconds;
        Step();
        // Each pass does exactly one thing. It runs one queued command, or ends the run once input
        // is closed and drained, or steps one frame. Queued commands therefore run back to back
        // with no frames between them. The IsEmpty re-check covers a final line enqueued after
        // TryDequeue failed but before inputEnded was set.
        while (!quit && !Engine.QuitRequested)
        {
            if (lines.TryDequeue(out string line)) Run(line.Trim());
            else if (inputEnded && lines.IsEmpty) quit = true;
            else Step();
        }
        // Reached on a quit command, on end of input or on an engine quit request.
        Engine.Quit();
    }

    // One frame at its time on the wall clock (the tests run frames as fast as they go).
    static void Step()
    {
        // A negative wait means the frame is late, and it runs without sleeping.
        double wait = nextFrame - clock.Elapsed.TotalSeconds;
        if (wait > 0 && realTime) Thread.Sleep(TimeSpan.FromSeconds(wait));
        // A frame that throws is reported on stderr, and the loop goes on with the next frame.
        try { Engine.Frame(); }
        catch (Exception e) { Console.Error.WriteLine("exception: " + e); }
        // Frames stay on a fixed schedule but never fall more than 0.2 s behind. Take a FrameStep
        // of 1/60 s and a 1 s stall: nextFrame becomes now - 0.2, so about 12 frames then run
        // without sleeping instead of 60.
        nextFrame = Math.Max(nextFrame + Engine.FrameStep, clock.Elapsed.TotalSeconds - 0.2);
    }

    static void Frames(float seconds)
    {
        // Runs about seconds / FrameStep frames; the 0.0001 slack keeps float rounding from adding
        // an extra frame. With seconds 1 and FrameStep 0.25, t takes the values 0, 0.25, 0.5 and
        // 0.75, giving 4 frames.
        for (float t = 0; t < seconds - 0.0001f && !Engine.QuitRequested; t += Engine.FrameStep) Step();
    }

    public static void Run(string line)
    {
        if (line.Length == 0) return;
        // The line splits into at most four words, so a click argument keeps any spaces after the
        // third word. A missing word throws IndexOutOfRangeException, which is reported as a bad
        // command.
        string[] w = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        try
        {
            switch (w[0])
            {
                case "click": Click(w[1], w[2], w.Length > 3 ? w[3] : null); break;
                case "set": Set(Get(w[1]), w[2], w[3]); break;
                // Re-split into three parts so the text keeps its spaces: "type BioNameInput Tom
                // Cat" types "Tom Cat", and no text at all types "".
                case "type": Type(Get(w[1]), line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ElementAtOrDefault(2) ?? ""); break;
                // With frames 1, Touch runs two frames: one after finger down and one after finger
                // up.
                case "tap": Touch(Get(w[1]), 0, 0, 0, 1); break;
                // Hold length in frames: 0.5 s at a FrameStep of 0.1 gives 5, so the finger is
                // down for five frames before the up frame.
                case "hold": Touch(Get(w[1]), 0, 0, 0, Secs(w[2]) / Engine.FrameStep); break;
                // A drag moves over 10 frames, so the whole touch takes 12 frames.
                case "drag": Touch(Get(w[1]), Num(w[2]), Num(w[3]), 10, 1); break;
                // Each of these commands steps one frame afterwards so its effect is processed
                // before the next command; pause does not.
                case "back": Engine.Back(); Step(); break;
                case "answer": AndroidDialog.Answer(w[1] == "yes"); Step(); break;
                case "wait": Frames(Secs(w[1])); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); Step(); break;
                case "screen": PrintScreen(); break;
                case "quit": quit = true; break;
                default: Console.WriteLine("error: unknown command " + w[0]); break;
            }
        }
        catch (TargetInvocationException e) { Console.Error.WriteLine("exception in " + line + ": " + e.InnerException); }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { Console.WriteLine("error: bad command: " + line); }
        catch (ArgumentException e) { Console.WriteLine("error: " + e.Message); }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale; bad text throws
    /// FormatException.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// Never shorter than one frame, so "wait 0" still runs a frame.
    /// </summary>
    static float Secs(string s) => Math.Max(Engine.FrameStep, Num(s));

    static GameObject Get(string name) => Scene.Find(name) ?? throw new ArgumentException("no object " + name);

    /// <summary>
    /// UI objects carry a RectTransform, and their position is used as a screen point directly;
    /// world objects are projected through Camera.main.
    /// </summary>
    static Vector2 ScreenPoint(GameObject g)
    {
        if (g.GetComponent<RectTransform>() != null) return g.transform.position;
        return Camera.main.WorldToScreenPoint(g.transform.position);
    }

    static bool OnUI(GameObject g) => g.GetComponent<RectTransform>() != null;

    // Finger down on the object, optional move by (dx, dy) over `moves` frames, held for `frames` frames, then up.
    static void Touch(GameObject g, float dx, float dy, int moves, float frames)
    {
        Vector2 at = ScreenPoint(g);
        Engine.FingerDown(at, OnUI(g));
        Step();
        // Move i lands at i/moves of the offset, so the last move is exactly (dx, dy): a drag of
        // 100 0 moves to +10, +20 and so on up to +100.
        for (int i = 1; i <= moves; i++)
        {
            Engine.FingerMove(new Vector2(at.x + dx * i / moves, at.y + dy * i / moves));
            Step();
        }
        // Frames may be fractional; 5.5 gives i = 1..5, five extra steps.
        for (int i = 1; i < frames; i++) Step();
        Engine.FingerUp();
        Step();
    }

    static void Type(GameObject g, string text)
    {
        InputField field = g.GetComponent<InputField>() ?? throw new ArgumentException(g.name + " has no input field");
        // Text is assigned directly, with no key events.
        field.text = text;
    }

    static void Click(string objectName, string method, string arg)
    {
        GameObject g = Get(objectName);
        Button button = g.GetComponent<Button>();
        // Only objects with a Button are checked: an inactive or non-interactable button reports
        // why and nothing is called. Objects without a Button skip this check.
        if (button != null && (!g.activeInHierarchy || !button.interactable))
        {
            Console.WriteLine(objectName + " is " + (g.activeInHierarchy ? "not interactable" : "not shown"));
            return;
        }
        // The argument is refused only when it names an object whose Graphic has raycastTarget
        // off; if no object or no Graphic is found, the click goes ahead.
        if (arg != null && Scene.Find(arg)?.GetComponent<Graphic>() is Graphic pressed && !pressed.raycastTarget)
        {
            Console.WriteLine(arg + " is not pressable");
            return;
        }
        // Game components are searched before the GameObject itself, and the first public instance
        // method matching both name and argument count wins.
        var targets = new List<object>(Components(g)) { g };
        foreach (object target in targets)
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
                // When the argument cannot be converted to this overload's parameter type, that
                // overload is skipped so another can match: "5" fits an int parameter, "five" only
                // a string one.
                object[] values = arg == null ? new object[0] : new[] { Convert(arg, ps[0].ParameterType) };
                if (values.Length == 1 && values[0] == null) continue;
                // The touch frames around the call mimic a real press. The finally block lifts the
                // finger and steps even when the method throws; the exception still reaches Run.
                Engine.FingerDown(ScreenPoint(g), true);
                Step();
                try { m.Invoke(target, values); }
                finally { Engine.FingerUp(); Step(); }
                return;
            }
        Console.WriteLine("error: no method " + method + (arg == null ? "()" : "(" + arg + ")") + " on " + objectName);
    }

    static List<Component> Components(GameObject g)
    {
        var found = new List<Component>();
        // Looks up every Component type defined in the assembly that holds Cat, taking the first
        // component of each type. The Contains check stops one component from being added twice
        // when both its own type and a base type match it.
        foreach (System.Type t in typeof(Cat).Assembly.GetTypes())
            if (typeof(Component).IsAssignableFrom(t) && g.GetComponent(t) is Component c && !found.Contains(c)) found.Add(c);
        return found;
    }

    // Sets a public field of a component on the object, as the inspector does.
    static void Set(GameObject g, string field, string value)
    {
        // The first component with a public field of that name takes the value; a value that fails
        // to convert is reported as "bad value".
        foreach (Component c in Components(g))
            if (c.GetType().GetField(field) is FieldInfo f)
            {
                f.SetValue(c, Convert(value, f.FieldType) ?? throw new ArgumentException("bad value " + value + " for " + field));
                return;
            }
        Console.WriteLine("error: no field " + field + " on " + g.name);
    }

    /// <summary>
    /// Returns null for anything it cannot convert, and callers treat null as failure. int and bool
    /// parse in the current culture, while float uses the invariant one. Enums ignore case, so
    /// "HAT" gives eSlotDressType.hat. Any other type is looked up as an object name and resolves
    /// to the object or to a component on it.
    /// </summary>
    static object Convert(string arg, System.Type type)
    {
        if (type == typeof(string)) return arg;
        if (type == typeof(int)) return int.TryParse(arg, out int i) ? i : null;
        if (type == typeof(float)) return float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : null;
        if (type == typeof(bool)) return bool.TryParse(arg, out bool b) ? b : null;
        if (type.IsEnum) return Enum.TryParse(type, arg, true, out object e) ? e : null;
        GameObject g = Scene.Find(arg);
        if (g == null) return null;
        if (type == typeof(GameObject)) return g;
        // Unity's overloaded == treats a missing component as null, so a real null is returned for
        // the "?? throw" and "== null" checks of the callers.
        if (typeof(Component).IsAssignableFrom(type)) { Component c = g.GetComponent(type); return c == null ? null : c; }
        return null;
    }

    // Every active object in hierarchy order, with what it shows.
    static void PrintScreen()
    {
        var sb = new StringBuilder();
        // Only root objects start a walk; children are reached through Describe. Null entries are
        // skipped.
        foreach (GameObject g in Engine.Objects)
            if (g != null && g.transform.parent == null) Describe(g.transform, 0, sb);
        Console.Write(sb.ToString());
    }

    static void Describe(Transform t, int depth, StringBuilder sb)
    {
        GameObject g = t.gameObject;
        // An inactive object's whole subtree is skipped, since its children cannot be active in
        // hierarchy either.
        if (!g.activeInHierarchy) return;
        // One space of indent per level, for example " Coins \"0\"" for the coin counter under
        // GameUI.
        sb.Append(' ', depth).Append(g.name);
        Text text = g.GetComponent<Text>();
        InputField field = g.GetComponent<InputField>();
        // Newlines are escaped so each object stays on one output line.
        if (text != null && text.enabled) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        if (field != null) sb.Append(" input \"").Append(field.text).Append('"');
        SpriteRenderer sr = g.GetComponent<SpriteRenderer>();
        Image img = g.GetComponent<Image>();
        if (sr != null) Graphic(sb, sr.sprite, sr.color, sr.enabled);
        if (img != null) Graphic(sb, img.sprite, img.color, img.enabled);
        else if (text != null && text.color.a < 0.999f) sb.Append(" alpha ").Append(text.color.a.ToString("0.##", CultureInfo.InvariantCulture));
        Animator animator = g.GetComponent<Animator>();
        if (animator != null && animator.GetBool("isHidden")) sb.Append(" hidden");
        Button button = g.GetComponent<Button>();
        if (button != null) sb.Append(button.interactable ? " interactable" : " not interactable");
        // Only the x scale is checked, and it is printed when it is more than 0.001 away from 1.
        if (Math.Abs(t.localScale.x - 1) > 0.001f) sb.Append(" scale ").Append(t.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
        // Only cameras print a position, and only x and y.
        if (g.GetComponent<Camera>() != null) sb.Append(" at ").Append(Pos(t.position));
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), depth + 1, sb);
    }

    /// <summary>
    /// A disabled renderer prints only "(off)". Colour is printed when any channel is below 0.999:
    /// 0.6 becomes 153, so (0.6, 0.6, 0.6) prints "#999999".
    /// </summary>
    static void Graphic(StringBuilder sb, Sprite sprite, Color c, bool enabled)
    {
        if (!enabled) { sb.Append(" (off)"); return; }
        if (sprite != null) sb.Append(" [").Append(sprite.name).Append(']');
        if (c.r < 0.999f || c.g < 0.999f || c.b < 0.999f) sb.Append(" #").Append(Hex(c.r)).Append(Hex(c.g)).Append(Hex(c.b));
        if (c.a < 0.999f) sb.Append(" alpha ").Append(c.a.ToString("0.##", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Clamps to 0..1, scales to 0..255 and writes two uppercase hex digits.
    /// </summary>
    static string Hex(float f) => ((int)Math.Round(Math.Clamp(f, 0, 1) * 255)).ToString("X2");

    /// <summary>
    /// Shows x and y with up to two decimals: the main camera at (0, 0, -10) prints "(0, 0)".
    /// </summary>
    static string Pos(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y);
}
