using System;
using System.Globalization;
using System.IO;
using System.Linq;
using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: starts the server stand-in, registers the scenes, loads the first one (MainMenu, or
/// the scene named as the argument) and runs frames, one typed command a line:
/// click NAME, type NAME TEXT, scan TEXT, tilt X Y Z, wait SECONDS, quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        using var server = GameServer.Start(0, Path.Combine(Application.persistentDataPath, "registrations.txt"));
        Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", "https://app-portal.example=" + server.Url);
        Console.WriteLine("Server stand-in on " + server.Url + "; data in " + Application.persistentDataPath);

        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene(MainMenuScene.Name);
        Host.Run(1f);
        if (args.Length > 0)
        {
            // Opening an episode's scene directly, as in the editor, with the launcher's manager kept.
            SceneManager.LoadScene(args[0]);
            Host.Run(1f);
        }
        Report();

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            try
            {
                if (!Run(parts)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
            Report();
        }
        return 0;
    }

    private static bool Run(string[] parts)
    {
        switch (parts[0])
        {
            case "quit":
                return false;
            case "wait":
                Host.Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
                return true;
            case "click":
                Click(parts[1], parts.Length > 2 ? parts[2] : null);
                break;
            case "scan":
                // The card is held up for one frame, then taken away.
                Host.CameraFrame(QrFrame(parts.Length > 2 ? parts[1] + " " + parts[2] : parts[1], out int width, out int height), width, height);
                Host.Step();
                Host.CameraFrame(new Color32[16 * 16], 16, 16);
                break;
            case "tilt":
                var tilt = Numbers(parts[1] + " " + parts[2]);
                Host.Acceleration(new Vector3(tilt[0], tilt[1], tilt[2]));
                break;
            case "type":
                var field = Find(parts[1])?.GetComponent<InputField>();
                if (field != null) field.text = parts.Length > 2 ? parts[2] : string.Empty;
                break;
            default:
                Console.WriteLine("? commands: click NAME, type NAME TEXT, scan TEXT, tilt X Y Z, wait SECONDS, quit");
                return true;
        }
        Host.Run(0.5f);
        return true;
    }

    /// <summary>A camera frame showing a QR code of the text.</summary>
    public static Color32[] QrFrame(string text, out int width, out int height)
    {
        var writer = new ZXing.BarcodeWriterPixelData
        {
            Format = ZXing.BarcodeFormat.QR_CODE,
            Options = new ZXing.Common.EncodingOptions { Width = 240, Height = 240, Margin = 2 }
        };
        var image = writer.Write(text);
        width = image.Width;
        height = image.Height;
        var pixels = new Color32[width * height];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color32(image.Pixels[i * 4 + 2], image.Pixels[i * 4 + 1], image.Pixels[i * 4], image.Pixels[i * 4 + 3]);
        return pixels;
    }

    private static GameObject Find(string name)
    {
        var go = GameObject.Find(name);
        if (go == null) Console.WriteLine("? nothing active is called " + name);
        return go;
    }

    /// <summary>Presses a button, or presses and releases a clickable object, dragging the pointer "DX DY" pixels if given.</summary>
    private static void Click(string name, string drag)
    {
        var go = Find(name);
        if (go == null) return;
        var button = go.GetComponent<Button>();
        bool taken = button != null ? Host.Click(button) : Host.Press(go);
        if (!taken) Console.WriteLine("? " + name + " takes no input now");
        if (button != null || !taken) return;
        var by = Numbers(drag ?? "0 0");
        var start = Input.mousePosition;
        for (int i = 1; i <= 10; i++)
        {
            Host.Pointer(start + new Vector3(by[0], by[1], 0) * (i / 10f));
            Host.Step();
        }
        Host.Release();
    }

    private static float[] Numbers(string text) => text.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();

    /// <summary>Prints the scene, the views shown and the texts on screen.</summary>
    private static void Report()
    {
        var views = UnityEngine.Object.FindObjectsOfType<UIView>().Select(v => v.name).ToList();
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + "]" + (views.Count > 0 ? " views: " + string.Join(", ", views) : string.Empty));
        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => (t.name, t.text))
            .Concat(UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Select(t => (t.name, t.text)));
        foreach (var (name, text) in texts.Where(t => t.text.Length > 0))
            Console.WriteLine("  " + name + ": " + text.Replace("\n", " / "));
        var tappable = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled).Select(c => c.name).ToList();
        if (tappable.Count > 0) Console.WriteLine("  tappable: " + string.Join(", ", tappable));
    }
}
