using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// The player's side of a job test: starts the host's scene, types host commands, reads the screen.
public static class Play
{
    public static readonly List<string> Errors = new List<string>();
    public static readonly List<string> Logs = new List<string>();

    // The scene as the program starts it, with a second of frames; script exceptions and all logs are kept.
    public static void Start()
    {
        Application.logMessageReceived += (text, trace, type) => { Logs.Add(text); if (type == LogType.Exception) Errors.Add(text); };
        Scene.Build();
        Program.Frames(30);
    }

    public static void ToStage1()
    {
        Do("tap Button_Play", "wait 1", "tap 0/Chapter0", "wait 1", "tap StageGrid/0/StageButton(Clone)[0]", "wait 1");
    }

    // Runs host commands; returns what they print.
    public static string Do(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
                Program.Run(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Text(string path)
    {
        GameObject go = Show.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    public static bool Shown(string path)
    {
        return Show.Find(path) != null;
    }

    public static string Saved(string key)
    {
        return PlayerPrefs.GetString(key, null);
    }

    // Drags the first `count` pieces of the board onto their cells: press the piece in the field,
    // move it over its place, release (the cells of each piece from the stage data).
    public static void Solve(int count = 99)
    {
        StageInfo stage = GameInfo.CurrentMapData;
        List<KeyValuePair<int, int>> cells = stage.MapInfo.Keys.ToList();
        Transform map = Show.Find("Board/Map").transform.GetChild(0);
        List<int> keys = stage.PieceInfo.Keys.ToList();
        for (int i = 0; i < keys.Count && i < count; i++)
        {
            List<Vector3> place = Enumerable.Range(0, cells.Count).Where(c => stage.MapInfo[cells[c]] == keys[i]).Select(c => map.GetChild(c).position).ToList();
            if (place.Count == 0)
                continue;
            Vector3 at = Drag(i, Vector3.zero);
            Do(Pointer("move", at + Mean(place) - Mean(Blocks(Show.Find("MovingPiece").transform.GetChild(0)))), "release");
        }
    }

    // Presses piece i in the field (and moves it by `by` when not zero); returns the press point.
    public static Vector3 Drag(int piece, Vector3 by)
    {
        Transform field = Show.Find("Field").transform;
        Transform controller = Enumerable.Range(0, field.childCount).Select(field.GetChild)
            .First(t => t.gameObject.activeSelf && t.GetComponent<BlockController>().id == piece);
        Vector3 at = Blocks(controller)[0];
        Do(Pointer("press", at));
        if (by != Vector3.zero)
            Do(Pointer("move", at + by));
        return at;
    }

    static List<Vector3> Blocks(Transform controller)
    {
        return Enumerable.Range(0, controller.childCount).Select(controller.GetChild)
            .Where(t => t.gameObject.activeSelf && t.GetComponent<BlockObject>() != null).Select(t => t.position).ToList();
    }

    static Vector3 Mean(List<Vector3> points)
    {
        return points.Aggregate(Vector3.zero, (a, b) => a + b) / points.Count;
    }

    static string Pointer(string command, Vector3 world)
    {
        return command + " " + (int)Math.Round(world.x + 360) + " " + (int)Math.Round(world.y + 640);
    }
}
