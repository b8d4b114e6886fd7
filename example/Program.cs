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
/// click NAME, type NAME TEXT, scan TEXT, wait SECONDS, quit.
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
        SceneManager.LoadScene(args.Length > 0 ? args[0] : MainMenuScene.Name);
        Host.Run(1f);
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
                Click(string.Join(" ", parts.Skip(1)));
                break;
            case "scan":
                // The card is held up for one frame, then taken away.
                Host.CameraFrame(QrFrame(parts.Length > 2 ? parts[1] + " " + parts[2] : parts[1], out int width, out int height), width, height);
                Host.Step();
                Host.CameraFrame(new Color32[16 * 16], 16, 16);
                break;
            case "type":
                var field = Find(parts[1])?.GetComponent<InputField>();
                if (field != null) field.text = parts.Length > 2 ? parts[2] : string.Empty;
                break;
            default:
                Console.WriteLine("? commands: click NAME, type NAME TEXT, scan TEXT, wait SECONDS, quit");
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

    private static void Click(string name)
    {
        var go = Find(name);
        if (go == null) return;
        var button = go.GetComponent<Button>();
        if (button != null && !Host.Click(button)) Console.WriteLine("? " + name + " takes no input now");
    }

    /// <summary>Prints the scene, the views shown and the texts on screen.</summary>
    private static void Report()
    {
        var views = UnityEngine.Object.FindObjectsOfType<UIView>().Where(v => v.gameObject.activeInHierarchy).Select(v => v.name);
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + "] views: " + string.Join(", ", views));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy && t.text.Length > 0))
            Console.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
    }
}
