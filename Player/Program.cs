// Does Unity's part for this game: starts it, runs the frames, feeds the input and prints what the screen holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Runs two 0.02 s frames before the first print, then runs one command per input line and
    /// reprints after each one until input ends; blank lines are skipped.
    /// </summary>
    public static void Main(string[] args)
    {
        int width = 1280, height = 720;
        // The bound i + 1 < args.Length skips a trailing flag that has no value; a non-numeric
        // value makes int.Parse throw, and nothing here catches it.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "-screen-width") width = int.Parse(args[i + 1]);
            if (args[i] == "-screen-height") height = int.Parse(args[i + 1]);
        }
        Screen.SetResolution(width, height, false);
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "mutyaburi-quiz", "prefs.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(prefs));
        PlayerPrefs.Open(prefs);
        Scenes.Register();
        SceneManager.LoadScene("TitleScene");
        Engine.Run(0.04f);
        Console.Write(Print());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // A missing word gives IndexOutOfRangeException, a bad number FormatException, and an
            // unknown command or key name ArgumentException; each prints the usage line and skips
            // the reprint.
            try { Command(words); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("commands: click X Y | key NAME | axis NAME VALUE | wait SECONDS");
                continue;
            }
            Console.Write(Print());
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Command(string[] words)
    {
        switch (words[0])
        {
            case "click":
                // Print gives y counted from the top of the window, while mouse positions count
                // from the bottom, so y is flipped: on a 720-pixel screen, click 640 100 presses
                // at (640, 620).
                var at = new Vector3(Number(words[1]), Screen.height - Number(words[2]), 0);
                // Down and up fall in separate frames because Input.EndFrame clears both flags
                // after each frame.
                Input.MouseButton(true, at);
                Engine.Frame();
                Input.MouseButton(false, at);
                Engine.Frame();
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                break;
            case "axis":
                // The value holds after this frame until it is set again.
                Input.SetAxis(words[1], Number(words[2]));
                Engine.Frame();
                break;
            case "wait":
                // Math.Round rounds halves to even, so wait 1 runs 50 frames and wait 0.01 (half a
                // frame) runs none.
                Engine.Run(Number(words[1]));
                break;
            default:
                throw new ArgumentException(words[0]);
        }
        // One more frame, so that a scene loaded by the command has started.
        Engine.Frame();
    }

    class Item
    {
        public float Left, Top, Right, Bottom;
        public string Text, Sprite;
    }

    // The loaded scenes, every visible text and sprite top to bottom with the window pixel to click, and the sounds played.
    public static string Print()
    {
        var screen = new StringBuilder();
        screen.AppendLine("scenes: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
        Camera camera = Camera.main;
        var items = new List<Item>();
        foreach (GameObject g in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            Renderer renderer = g.GetComponent<Renderer>();
            TextMesh text = g.GetComponent<TextMesh>();
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            // Without a main camera nothing can be placed on screen, so every object is skipped.
            if (renderer == null || renderer.material.color.a <= 0 || camera == null) continue;
            if (text != null && (string.IsNullOrWhiteSpace(text.text) || text.color.a <= 0 || g.transform.parent != null && g.transform.parent.GetComponent<TextMesh>() != null)) continue;
            if (text == null && (sprite == null || sprite.sprite == null)) continue;
            Bounds b = renderer.bounds;
            Vector3 min = camera.WorldToScreenPoint(b.min), max = camera.WorldToScreenPoint(b.max);
            var item = new Item { Left = min.x, Right = max.x, Top = Screen.height - max.y, Bottom = Screen.height - min.y, Text = text == null ? null : text.text, Sprite = text == null ? sprite.sprite.name : null };
            // A text that starts within 1 pixel of where an earlier text on the same row ends is
            // joined onto that earlier item, so a line built from adjacent text meshes prints as
            // one.
            Item before = item.Text == null ? null : items.FirstOrDefault(o => o.Text != null && Math.Abs(o.Top - item.Top) < 1 && Math.Abs(o.Right - item.Left) < 1);
            if (before == null) items.Add(item);
            else { before.Text += item.Text; before.Right = item.Right; }
        }
        // Items are sorted by Top rounded to a pixel, then by Left. The printed point is the
        // rectangle's centre, in the same top-down pixels that click takes.
        foreach (Item i in items.OrderBy(i => Math.Round(i.Top)).ThenBy(i => i.Left))
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0} at {1:0} {2:0}", i.Text != null ? "\"" + i.Text.Replace("\n", "\\n") + "\"" : "[" + i.Sprite + "]", (i.Left + i.Right) / 2, (i.Top + i.Bottom) / 2));
        if (Engine.Sounds.Count > 0) screen.AppendLine("sounds: " + string.Join(", ", Engine.Sounds));
        // Cleared here, so each listing shows only the sounds played since the previous one.
        Engine.Sounds.Clear();
        return screen.ToString();
    }
}
