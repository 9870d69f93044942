/*
 * Stand-in for the engine's player on a device. It builds the start scene (the main camera, the
 * UI event system and the object with the game's start behaviour), runs the player loop at about
 * 30 frames a second in real time, and reads the device's input from standard input, one command
 * a line:
 *   click PATH       a touch on the UI object at PATH (a path from a root, or its unique end)
 *   type PATH TEXT   text typed into the input field at PATH
 *   key back         the back key
 *   screen           prints the active UI tree with its texts and pictures (sprite and texture
 *                    names), in place of drawing it, and the sounds playing and the clipboard's text
 *   wait SECONDS     lets the game run before the next command
 *   pause SECONDS    the app goes to the background (it loses focus and is paused) for that time,
 *                    with no frames run, then comes back
 *   quit             ends the player (so does the end of the input)
 * The game log goes to standard output.
 * Options: --assets DIR (the Assets folder), --streaming DIR (the streaming assets, default
 * Assets/StreamingAssets), --data DIR (the device's data folder). The screen is 1280x720.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;

    static readonly BlockingCollection<string> s_Lines = new BlockingCollection<string>();

    public static int Main(string[] args)
    {
        string assets = "Assets", streaming = null, data = Path.Combine(Path.GetTempPath(), "player_data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--assets") assets = args[i + 1];
            else if (args[i] == "--streaming") streaming = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
        }
        assets = Path.GetFullPath(assets);
        data = Path.GetFullPath(data);
        streaming = Path.GetFullPath(streaming ?? Path.Combine(assets, "StreamingAssets"));
        Application.Configure(assets, streaming, data, Path.Combine(data, "cache"));

        // The start scene.
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("App").AddComponent<AppMain>();

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) s_Lines.Add(line);
            s_Lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        var watch = Stopwatch.StartNew();
        double last = 0, wait_until = 0;
        PlayerLoop.SendFocus(true);
        while (true)
        {
            double now = watch.Elapsed.TotalSeconds;
            PlayerLoop.Step((float)(now - last));
            last = now;
            if (PlayerLoop.QuitRequested) break;

            if (now >= wait_until)
            {
                string line;
                if (s_Lines.TryTake(out line))
                {
                    var wait = Run(line.Trim());
                    if (wait < 0) break;
                    wait_until = now + wait;
                }
                else if (s_Lines.IsCompleted) break;
            }
            var sleep = FrameTime - (watch.Elapsed.TotalSeconds - now);
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        PlayerLoop.SendQuit();
        Console.Out.Flush();
        // The app's process ends with it, worker threads included, as on a device.
        Environment.Exit(0);
        return 0;
    }

    /// <summary>Runs one input line; returns the seconds to wait, or -1 to quit.</summary>
    static double Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        Console.WriteLine("> " + line);
        var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "quit":
                return -1;
            case "wait":
                return double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            case "pause":
                PlayerLoop.SendFocus(false);
                PlayerLoop.SendPause(true);
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
                PlayerLoop.SendPause(false);
                PlayerLoop.SendFocus(true);
                return 0;
            case "key":
                if (parts.Length > 1 && parts[1] == "back") Input.PressKey(KeyCode.Escape);
                else Console.WriteLine("unknown key: " + line);
                return 0;
            case "screen":
                Console.Write(DumpScreen());
                return 0;
            case "click":
            case "type":
            {
                if (parts.Length < 2) break;
                var go = FindPath(parts[1]);
                if (go == null) return 0;
                if (parts[0] == "click")
                {
                    EventSystem.Click(go);
                }
                else
                {
                    var input = go.GetComponent<InputField>();
                    if (input == null) Console.WriteLine("no input field at " + parts[1]);
                    else
                    {
                        input.text = parts.Length > 2 ? parts[2] : "";
                        input.DeactivateInputField();
                    }
                }
                return 0;
            }
        }
        Console.WriteLine("unknown command: " + line);
        return 0;
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>The active object at a full path, or the only active one whose path ends with it.</summary>
    static GameObject FindPath(string path)
    {
        var found = new List<GameObject>();
        foreach (var root in PlayerLoop.SceneRoots()) Collect(root.transform, path, found);
        foreach (var go in found)
            if (PathOf(go.transform) == path) return go;
        if (found.Count == 1) return found[0];
        Console.WriteLine(found.Count == 0 ? "nothing at " + path : "more than one object at " + path);
        return null;
    }

    static void Collect(Transform t, string path, List<GameObject> found)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var p = PathOf(t);
        if (p == path || p.EndsWith("/" + path)) found.Add(t.gameObject);
        foreach (Transform c in t) Collect(c, path, found);
    }

    /// <summary>The active UI objects, one a line, indented by depth, with what they show.</summary>
    static string DumpScreen()
    {
        var sb = new StringBuilder("---- screen ----\n");
        foreach (var root in PlayerLoop.SceneRoots())
        {
            if (root.activeInHierarchy && root.transform is RectTransform) Dump(root.transform, 0, sb);
        }
        foreach (var label in GUI.drawn) sb.Append("[GUI] ").Append(label).Append('\n');
        foreach (var root in PlayerLoop.SceneRoots())
            foreach (var a in root.GetComponentsInChildren<AudioSource>())
                if (a.isPlaying) sb.AppendFormat("[audio] {0}: {1}, volume {2:0.00}{3}{4}\n", a.name, a.clip.name, a.volume, a.loop ? ", loop" : "", a.mute ? ", muted" : "");
        if (GUIUtility.systemCopyBuffer != "") sb.Append("[clipboard] ").Append(GUIUtility.systemCopyBuffer.Replace("\n", "\\n")).Append('\n');
        sb.Append("----------------\n");
        return sb.ToString();
    }

    static void Dump(Transform t, int depth, StringBuilder sb)
    {
        var go = t.gameObject;
        if (!go.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(go.name);
        var text = go.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        var image = go.GetComponent<Image>();
        if (image != null && image.sprite != null) sb.Append(" [sprite ").Append(image.sprite.name).Append(']');
        var raw = go.GetComponent<RawImage>();
        if (raw != null && raw.texture != null) sb.Append(" [texture ").Append(raw.texture.name).Append(']');
        var input = go.GetComponent<InputField>();
        if (input != null) sb.Append(" [input \"").Append(input.text).Append("\"]");
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
        var sel = go.GetComponent<Selectable>();
        if (sel != null && !sel.interactable) sb.Append(" [disabled]");
        sb.Append('\n');
        foreach (Transform c in t) Dump(c, depth + 1, sb);
    }
}
