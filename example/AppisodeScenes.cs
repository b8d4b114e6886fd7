/*
 * Builds the scenes of appisodes 1 to 3 in code and registers each builder with Host under its
 * Unity scene name. Register pairs every name from Names with a call to Build. Build first adds a
 * camera, the GUI canvas and a SceneInfo tied to a per-appisode SceneDatabase. It then branches on
 * the scene index: 0 gets a title, Experiment is handed to ExperimentScene, Success and Failure
 * get an ending, and 1 and 2 get frames, two actors and an item. Gui also builds the dialogue
 * manager and the Donder speaker, whose sheet rows come from the Lines and Tips tables through Row
 * and Sheet, with one row type per appisode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorsaRa.AvaAndTrix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// Appisodes 1-3: per appisode an intro scene and two playable scenes, each holding the scene's
/// SceneInfo, frames, actors and item, and the GUI canvas that is kept across loads (dialogue
/// manager, Donder, player, inventory, sounds, quit panel). Sheets hold made-up rows.
/// </summary>
public static class AppisodeScenes
{
    /// <summary>The Unity names of an appisode's scenes, in SceneDatabase order; XML names are 10 N + index.</summary>
    public static string[] Names(int appisode) =>
        new[] { "intro", "1", "2", "experiment", "succes", "fail1" }.Select(s => "A" + appisode + "_" + s).ToArray();

    /// <summary>
    /// These are indexes into the Names array: A1_experiment is Names(1)[3], A1_succes is [4] and
    /// A1_fail1 is [5]. Build picks a scene's content by comparing its index with these values.
    /// </summary>
    public const int Experiment = 3, Success = 4, Failure = 5;

    /// <summary>
    /// The appisode goes in the tens and the index in the ones, so Xml(2, 3) is "23". For the
    /// indexes 0 to 5 that Names yields, no two pairs collide.
    /// </summary>
    public static string Xml(int appisode, int index) => (appisode * 10 + index).ToString();

    public static void Register()
    {
        for (int appisode = 1; appisode <= 3; appisode++)
        {
            // n and i copy the loop variables so that each lambda keeps its own appisode and
            // index. A C# for-loop variable is a single variable shared by all iterations, so
            // capturing it directly would make every builder see the final values 4 and 6.
            int n = appisode;
            var names = Names(n);
            for (int index = 0; index < names.Length; index++)
            {
                int i = index;
                Host.RegisterScene(names[i], () => Build(n, i));
            }
        }
    }

    /// <summary>A sheet row as Unity deserializes it: every text cell at least empty.</summary>
    public static T Row<T>(params object[] cells) where T : new()
    {
        // Creates T with its parameterless constructor, blanks each non-public instance string
        // field, then reads cells as property-name/value pairs. For example, Row<X>("Actor",
        // "Ava", "Text", "Hi") sets Actor to "Ava" and Text to "Hi". Each value must match its
        // property's type, which is why the appisode 3 dialogue row passes Scene as an int. An odd
        // cell count indexes past the end. An unknown name makes GetProperty return null, and the
        // SetValue call then throws.
        var row = new T();
        foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            if (f.FieldType == typeof(string)) f.SetValue(row, string.Empty);
        for (int i = 0; i < cells.Length; i += 2) typeof(T).GetProperty((string)cells[i]).SetValue(row, cells[i + 1]);
        return row;
    }

    private static void Build(int appisode, int index)
    {
        var camera = Obj("Main Camera").Add<Camera>();
        camera.transform.position = new Vector3(0, 0, -15);
        Gui(appisode);

        // Both lists hold the same six scenes in matching order, so for appisode 1 XML name "10"
        // sits beside "A1_intro" and "15" beside "A1_fail1".
        var db = Asset<SceneDatabase>("Scenes" + appisode, "_XMLNames", Enumerable.Range(0, Names(appisode).Length).Select(i => Xml(appisode, i)).ToList(),
            "_unityNames", Names(appisode).ToList());
        var scene = Obj("SceneInfo");
        scene.Add<SceneInfo>("AmbientClip", Silence("ambient " + Names(appisode)[index], 60), "SceneDB", db, "Appisode", appisode);

        // Appisode 1's intro loads A1_1 through Exception_A1_Intro. The others use a Start button
        // that calls LoadScene.Load with the appisode's first playable scene.
        if (index == 0)
        {
            if (appisode == 1)
                scene.Add<Exception_A1_Intro>("_sceneToLoad", Names(1)[1]);
            else
                Host.Wire(Button("Intro.Start", scene.transform, null).onClick, scene.Add<NorsaRa.AvaAndTrix.LoadScene>(), "Load", Names(appisode)[1]);
            Decorations.Title(appisode);
            return;
        }
        if (index == Experiment)
        {
            ExperimentScene.Build(appisode);
            return;
        }
        if (index >= Success)
        {
            Decorations.Ending(appisode, index == Success);
            return;
        }
        Decorations.Scene(appisode, index);

        // Frame2 gets false as Obj's third argument, the active flag as in Decorations.Sprite, so
        // only Frame1 starts active.
        var frames = new List<GameObject> { Obj("Frame1"), Obj("Frame2", null, false) };
        Obj("Frames").Add<FrameManager>("_frames", frames);
        Actor("Ava", new Vector3(-3, 0, 0));
        Actor("Trix", new Vector3(3, 0, 0));
        var item = Obj("Item");
        item.transform.position = new Vector3(1, -1, 0);
        item.Add<SpriteRenderer>().sprite = Host.Sprite("item " + Names(appisode)[index]);
        item.Add<Item>();
        // The resource path is keyed by appisode and index, e.g. "Drag States/app2/1" for A2_1,
        // while the sprite name uses only the index.
        Host.AddResource("Drag States/app" + appisode + "/" + index, Host.Sprite("dragged item " + index));
    }

    private static void Actor(string name, Vector3 position)
    {
        var go = Obj(name);
        go.transform.position = position;
        go.Add<NorsaRa.AvaAndTrix.Actor>("_actorName", name, "DialogueBackground", Host.Sprite(name + " bubble"));
        Obj(name + ".Text", go.transform).transform.localPosition = new Vector3(0, 2, 0);
    }

    /// <summary>The canvas every scene holds; the first one is kept across loads and later copies remove themselves.</summary>
    private static void Gui(int appisode)
    {
        var canvas = Ui("GUI");
        canvas.Add<Canvas>();
        var gui = canvas.Add<GUIFunctions>("_mainCanvas", canvas, "_dialogueCuttoff", true);
        Obj("EventSystem", canvas.transform).Add<EventSystem>();

        var bubble = Ui("DialogueBubble");
        bubble.Add<DialogueText>("_background", bubble.Add<Image>(), "_text", Text<Text>("DialogueBubble.Text", bubble.transform));
        var unlock = Obj("UnlockHint");
        unlock.Add<SpriteRenderer>();
        var input = Obj("InputParticle");
        input.Add<ParticleSystem>();
        // The bubble, unlock hint and input particle objects built above become prefabs held by
        // GUIFunctions.
        gui.Set("_dialoguePrefab", Host.MakePrefab(bubble), "_unlockParticle", Host.MakePrefab(unlock));
        gui.InputParticle = Host.MakePrefab(input);

        var panel = Ui("Inventory", canvas.transform);
        Animate(panel, Clip("SlideIn", 0.3f), Clip("SlideOut", 0.3f));
        var toggle = Button("Inventory.Toggle", canvas.transform, null);
        canvas.Add<InventoryAnimation>("_inventoryPanel", panel, "_arrowUp", Ui("Inventory.ArrowUp", toggle.transform).Add<Image>().gameObject,
            "_arrowDown", Ui("Inventory.ArrowDown", toggle.transform).Add<Image>().gameObject);
        // Slide is taken from the InventoryAnimation component just added to the canvas, so this
        // wiring must come after that Add.
        Host.Wire(toggle.onClick, InventoryAnimation(canvas).Slide);
        for (int i = 1; i <= 3; i++)
        {
            var button = Button("Inventory." + i, panel.transform, null);
            // The buttons sit at x = -2, 0 and 2 for i = 1, 2, 3. Each opens scene Xml(appisode,
            // i), so in appisode 2 they lead to "21", "22" and the experiment "23".
            button.transform.localPosition = new Vector3(-4 + 2 * i, -4, 0);
            Host.Wire(button.onClick, gui, "GoToScene", Xml(appisode, i));
            // Buttons and location icons are appended in step, so entry i-1 of each list belongs
            // to scene i.
            gui._inventoryButtons.Add(button);
            gui._locationIcons.Add(Ui("Inventory.Location" + i, panel.transform).Add<Image>());
        }
        // There are two object icons, each under its own holder named "0" or "1", and all start
        // disabled.
        for (int i = 0; i < 2; i++) gui._objectIcons.Add(Ui("Inventory.Object" + i, Ui(i.ToString(), panel.transform).transform).Add<Image>());
        foreach (var icon in gui._objectIcons) icon.enabled = false;
        Host.AddResource("Inventory/circle-visited-screen", Host.Sprite("circle-visited-screen"));
        Host.AddResource("Inventory/circle-unlocked", Host.Sprite("circle-unlocked"));
        gui._solidLine = Ui("Inventory.Line", panel.transform).Add<Image>();
        gui._solidLine.fillAmount = 0;
        // Unlike the numbered buttons, this one calls GoToSceneLiteral with the Unity intro name
        // rather than an XML number.
        Host.Wire(Button("Inventory.Intro", panel.transform, null).onClick, gui, "GoToSceneLiteral", Names(appisode)[0]);

        canvas.Add<Player>();
        var sounds = Obj("SoundManager", canvas.transform);
        sounds.Add<SoundManager>("_names", List("button1", "button2", "button3"),
            "_clips", List(Silence("button1", 0.2f), Silence("button2", 0.2f), Silence("button3", 0.3f)),
            "_source", sounds.Add<AudioSource>(), "_ambientSource", Obj("Ambient", sounds.transform).Add<AudioSource>());

        Dialogue(canvas, appisode);
        Donder(canvas, appisode);

        // The quit panel starts inactive. Quit.Open toggles it, Quit.Resume hides it and Quit.Quit
        // calls QuitPanel.Quit.
        var quitPanel = Ui("QuitPanel", canvas.transform, false);
        var quit = canvas.Add<QuitPanel>("_panel", quitPanel);
        Button("Quit.Open", canvas.transform, quit.Toggle);
        Button("Quit.Resume", quitPanel.transform, quit.Hide);
        Button("Quit.Quit", quitPanel.transform, quit.Quit);
    }

    public static InventoryAnimation InventoryAnimation(GameObject canvas) => canvas.GetComponent<InventoryAnimation>();

    /// <summary>
    /// This is the template Dialogue copies for each playable scene. The "wait" row has no frame or
    /// text, and Dialogue gives it an empty Filename instead of the scene's clip name.
    /// </summary>
    private static readonly (string actor, string trigger, string frame, string stamp, string text)[] Lines =
    {
        ("Ava", "direct", "1", "0:00.0", "Kijk daar eens!"),
        ("Trix", "Input", "2", "0:03.0", "Tik op mij."),
        ("Ava", "wait", "", "0:01.0", ""),
        ("Ava", "direct", "", "0:05.0", "Zoek het voorwerp."),
    };

    /// <summary>
    /// Fills one sheet with rows for both playable scenes. For index 1 and 2 it adds a 7-second
    /// silent clip named e.g. "dialogue 21" plus the four template rows tagged with that scene,
    /// giving eight rows. The row, sheet and manager types change with the appisode, and any value
    /// other than 1 or 2 takes the appisode 3 types.
    /// </summary>
    private static void Dialogue(GameObject canvas, int appisode)
    {
        var go = Obj("DialogueManager", canvas.transform);
        var names = new List<string>();
        var clips = new List<AudioClip>();
        var rows = new List<object>();
        for (int index = 1; index <= 2; index++)
        {
            var file = "dialogue " + Xml(appisode, index);
            names.Add(file);
            clips.Add(Silence(file, 7));
            foreach (var (actor, trigger, frame, stamp, text) in Lines)
            {
                object[] cells = { "Actor", actor, "Trigger", trigger, "Frame", frame, "Timestamp", stamp,
                    "Filename", trigger == "wait" ? "" : file, "Text", text };
                switch (appisode)
                {
                    case 1: rows.Add(Row<Dialogen_1Data>(cells.Concat(new object[] { "Scene", Xml(1, index) }).ToArray())); break;
                    case 2: rows.Add(Row<Dialogen_2Data>(cells.Concat(new object[] { "Scene", Xml(2, index) }).ToArray())); break;
                    // The appisode 3 row type takes Scene as an int, so the XML name is parsed,
                    // e.g. "31" becomes 31.
                    default: rows.Add(Row<DialogenData>(cells.Concat(new object[] { "Scene", int.Parse(Xml(3, index)) }).ToArray())); break;
                }
            }
        }
        var audio = Asset<DialogueDatabase>("DialogueAudio" + appisode, "_names", names, "_clips", clips);
        var source = go.Add<AudioSource>();
        switch (appisode)
        {
            case 1: go.Add<DialogueManager_1>("_file", Sheet<Dialogen_1, Dialogen_1Data>(rows), "_audioSource", source, "_audioDB", audio); break;
            case 2: go.Add<DialogueManager_2>("_file", Sheet<Dialogen_2, Dialogen_2Data>(rows), "_audioSource", source, "_audioDB", audio); break;
            default: go.Add<DialogueManager_3>("_file", Sheet<Dialogen, DialogenData>(rows), "_audioSource", source, "_audioDB", audio); break;
        }
    }

    /// <summary>
    /// Casts every row to TRow, so rows of another appisode's type would throw InvalidCastException
    /// here. The asset is named after the sheet type.
    /// </summary>
    private static TSheet Sheet<TSheet, TRow>(IEnumerable<object> rows) where TSheet : ScriptableObject =>
        Asset<TSheet>(typeof(TSheet).Name, "dataArray", rows.Cast<TRow>().ToArray());

    /// <summary>Donder's lines per scene: tips before the item is found, one after, and the praise for finding it.</summary>
    private static readonly (string when, string text)[] Tips =
    {
        ("tips", "Kijk goed rond."), ("tips", "Tik op Trix."), ("na succes", "Ga naar de volgende plek."), ("Succes", "Super, gevonden!")
    };

    private static void Donder(GameObject canvas, int appisode)
    {
        var go = Ui("Donder", canvas.transform);
        go.Add<AudioSource>();
        var bubble = Ui("Donder.Panel", go.transform);
        bubble.Add<Image>();
        var names = new List<string>();
        var rows = new List<object>();
        // Rows are built for scene "0" and both playable scenes, four tips each: 3 × 4 = 12 rows
        // with file names like "donder 21 3". ExperimentScene.CombineClip is then added to the
        // names, giving 13 clip names, each with a one-second silent clip.
        foreach (var scene in new[] { "0", Xml(appisode, 1), Xml(appisode, 2) })
            for (int t = 0; t < Tips.Length; t++)
            {
                var file = "donder " + scene + " " + t;
                names.Add(file);
                object[] cells = { "Scene", scene, "Wanneer", Tips[t].when, "Filename", file, "Text", Tips[t].text };
                // The object cast gives the nested conditional one type, since its branches return
                // different row types.
                rows.Add(appisode == 1 ? Row<Donder_1Data>(cells) : appisode == 2 ? (object)Row<Donder_2Data>(cells) : Row<DonderData>(cells));
            }
        names.Add(ExperimentScene.CombineClip);
        var library = Asset<DonderAudioLibrary>("DonderAudio" + appisode, "_names", names, "_clips", names.Select(n => Silence(n, 1)).ToList());
        // The same three fields go to whichever speaker type is chosen. The sheet is set
        // afterwards because its type differs per appisode.
        object[] fields = { "_speachPanel", bubble, "_text", Text<Text>("Donder.Text", bubble.transform), "_donderAudioLibrary", library };
        switch (appisode)
        {
            case 1: go.Add<DonderSpeaker_1>(fields).Set("_donder", Sheet<Donder_1, Donder_1Data>(rows)); break;
            case 2: go.Add<DonderSpeaker_2>(fields).Set("_donder", Sheet<Donder_2, Donder_2Data>(rows)); break;
            default: go.Add<DonderSpeaker_3>(fields).Set("_donder", Sheet<Donder, DonderData>(rows)); break;
        }
    }
}
