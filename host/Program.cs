// The start: builds the main scene, runs the frames (30 a second) and turns typed commands into
// input, one command a line from standard input (shared/DESIGN.md, "The start").
// Standard output holds only what the commands print; the engine logs go to standard error.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program
{
    const int FramesPerSecond = 30;

    public static int Main(string[] args)
    {
        Scene.Build();
        Frames(FramesPerSecond);

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (!Run(line))
                break;
        }
        if (EngineHost.QuitRequested)
            Console.WriteLine("quit: the game called Application.Quit");
        return 0;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            EngineHost.Frame();
    }

    // One command; false ends the input.
    public static bool Run(string line)
    {
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        switch (command)
        {
            case "wait":
                float seconds = 1f;
                if (words.Length > 0 && !float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Console.WriteLine("usage: wait [SECONDS]");
                    break;
                }
                Frames((int)Math.Round(seconds * FramesPerSecond));
                break;
            case "tap":
                {
                    GameObject go = Show.Find(rest);
                    if (go == null)
                    {
                        Console.WriteLine("not found: " + rest);
                        break;
                    }
                    go.SendMessage("OnClick");
                    Frames(1);
                }
                break;
            case "call":
                if (words.Length < 2)
                {
                    Console.WriteLine("usage: call PATH METHOD [ARG]");
                    break;
                }
                Call(words[0], words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : null);
                Frames(1);
                break;
            case "press":
            case "move":
                {
                    float x, y;
                    if (words.Length < 2 || !float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    {
                        Console.WriteLine("usage: " + command + " X Y");
                        break;
                    }
                    if (command == "press")
                        UICamera.Press(new Vector2(x, y));
                    else
                        UICamera.Move(new Vector2(x, y));
                    Frames(1);
                }
                break;
            case "release":
                UICamera.Release();
                Frames(1);
                break;
            case "type":
                {
                    UIInput input = FindInput();
                    if (input == null)
                    {
                        Console.WriteLine("not found: an active text input");
                        break;
                    }
                    input.value = rest;
                }
                break;
            case "back":
                EngineHost.PressKey(KeyCode.Escape);
                Frames(1);
                break;
            case "pause":
            case "resume":
                EngineHost.SendApplicationPause(command == "pause");
                Frames(1);
                break;
            case "show":
                Show.Print(rest);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    // A public method of a component of the object, as a scene-wired button calls it; an
    // IEnumerator result runs as a coroutine of that component.
    static void Call(string path, string method, string arg)
    {
        GameObject go = Show.Find(path);
        if (go == null)
        {
            Console.WriteLine("not found: " + path);
            return;
        }
        foreach (Component c in go.GetComponentsInChildren<Component>(true))
        {
            if (c.gameObject != go)
                continue;
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != method)
                    continue;
                object[] args;
                if (!Arguments(m, arg, out args))
                    continue;
                object result;
                try
                {
                    result = m.Invoke(c, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                    return;
                }
                IEnumerator routine = result as IEnumerator;
                if (routine != null && c is MonoBehaviour)
                    ((MonoBehaviour)c).StartCoroutine(routine);
                else if (m.ReturnType != typeof(void) && routine == null)
                    Console.WriteLine("=> " + (result == null ? "null" : result.ToString()));
                return;
            }
        }
        Console.WriteLine("no method: " + method + (arg == null ? "()" : "(" + arg + ")") + " on " + path);
    }

    // The argument for a method of no parameter (no ARG) or one parameter (ARG converted).
    static bool Arguments(MethodInfo m, string arg, out object[] args)
    {
        ParameterInfo[] ps = m.GetParameters();
        args = null;
        if (arg == null)
            return ps.Length == 0;
        if (ps.Length != 1)
            return false;
        Type type = ps[0].ParameterType;
        try
        {
            object value;
            if (type == typeof(string))
                value = arg;
            else if (type.IsEnum)
                value = Enum.Parse(type, arg, true);
            else if (type == typeof(int) || type == typeof(float) || type == typeof(bool))
                value = Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            else
                return false;
            args = new[] { value };
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    static UIInput FindInput()
    {
        foreach (GameObject root in EngineHost.Roots)
        {
            foreach (UIInput input in root.GetComponentsInChildren<UIInput>(false))
                return input;
        }
        return null;
    }
}
