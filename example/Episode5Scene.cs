/*
 * Builds the Episode 5 scene in code: a camera, an event system, a canvas holding the dialogue
 * prompt and the Donder speaker, a script player, and a game master whose seven scene prefabs come
 * from the private builders below. Kluis, Computer and IP each fill one scene-manager component
 * with shots, orbs, poses and two-line scripts made by Talk, while Plain and Win hold only a
 * button calling the game master. Every prefab also gets an ActionOnEvent that hands Donder its
 * own line. The scenes array, the donderLines array and the field names given to the game master
 * all depend on one fixed order of the seven scenes.
 */
using System.Collections.Generic;
using IxneRiaEP5;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Kit;
using Actor = ZenroVio.ScriptLine.ScriptActor;
using DialogueScript = ZenroVio.DialogueScript;

/// <summary>
/// Episode 5: the game master with seven scene prefabs, the dialogue prompt, the dialogue player,
/// Donder, the action orbs of the vault and computer scenes and the IP keypad.
/// </summary>
public static class Episode5Scene
{
    public const string Name = "Episode5";

    /// <summary>The address the keypad wants.</summary>
    public const string RequiredIP = "10.0.4.5";

    /// <summary>
    /// Wraps Episode4Scene.Script for a two-line exchange: it passes a length of 2 and two entries
    /// tagged 0 and 1, so both the Kluis and Computer scripts and the IP keypad scripts share one
    /// timing.
    /// </summary>
    private static DialogueScript Talk(string name, Actor first, string line1, Actor second, string line2) =>
        Episode4Scene.Script(name, 2f, (0f, first, line1), (1f, second, line2));

    public static void Build()
    {
        // Moves the camera to z = -10 so the objects placed around z = 0 are in front of it.
        Obj("Main Camera").Add<Camera>().transform.position = new Vector3(0, 0, -10);
        Obj("EventSystem").Add<EventSystem>();
        var ui = Ui("UI");
        ui.Add<Canvas>();

        var promptGo = Ui("DialoguePrompt", ui.transform);
        var panel = Ui("Prompt.Panel", promptGo.transform);
        // The FadeOut clip is 0.3 s long and its one event is at 0.3 s, its last frame, named
        // FadeOutComplete; FadeIn has no event. The five background sprites are set by field name,
        // one for each speaker kind.
        promptGo.Add<DialoguePrompt>("BackgroundSPRen", panel.Add<Image>(), "TextField", Text<TextMeshProUGUI>("Prompt.Text", panel.transform),
            "Panel", panel.GetComponent<RectTransform>(),
            "FadeAnimator", Animate(promptGo, Clip("FadeIn", 0.3f), Clip("FadeOut", 0.3f, (0.3f, "FadeOutComplete"))),
            "DonderBg", Host.Sprite("DonderBg"), "AvaBg", Host.Sprite("AvaBg"), "TrixBg", Host.Sprite("TrixBg"),
            "NinoBg", Host.Sprite("NinoBg"), "MiscBg", Host.Sprite("MiscBg"));

        var playerGo = Obj("ScriptPlayer");
        // The AudioSource is added first and then passed as the VOSource field of the player on
        // the same object.
        playerGo.Add<ScriptPlayer>("VOSource", playerGo.Add<AudioSource>());

        var donderGo = Ui("DonderSpeaker", ui.transform);
        var bubble = Ui("Donder.Bubble", donderGo.transform);
        // The bubble child carries the slide animator and the text, while the AudioSource sits on
        // the speaker object itself. ShhScript and OrbScript are fixed one-line scripts, and the
        // per-scene line comes later through SetDonderScriptLine.
        var donder = donderGo.Add<DonderSpeaker>(
            "BubbleAnimator", Animate(bubble, Clip("SlideIn", 0.2f), Clip("SlideOut", 0.2f)),
            "Textfield", Text<TextMeshProUGUI>("Donder.Text", bubble.transform), "VOSource", donderGo.Add<AudioSource>(),
            "ShhScript", Episode4Scene.Line("EP5.Shh", "Ssst! Luister!"), "OrbScript", Episode4Scene.Line("EP5.Orb", "Tik op de lichtende bol!"));
        // Clicking the Donder button calls DonderClick on the speaker built just above.
        Button("Donder", donderGo.transform, donder.DonderClick);

        var master = Obj("GameMaster");
        // TransitionColor has alpha 0, so it is fully transparent black.
        var gm = master.Add<GameMaster>("SceneContainer", Obj("SceneContainer", master.transform).transform,
            "ScreenClear", Ui("ScreenClear", ui.transform).Add<Image>(), "TransitionColor", new Color(0, 0, 0, 0));
        // The order here fixes the indexes: 0 Title, 1 Kluis, 2 Computer, 3 Internet, 4 Spel, 5
        // IP, 6 Win. The loop below and the gm.Set call rely on it. Plain and Win take gm so that
        // their buttons call NextScene and StopPlaying.
        var scenes = new[] { Episode4Scene.Title<Scene0Manager>("EP5.begintune"), Kluis(), Computer(), Plain("Internet", gm), Plain("Spel", gm), IP(), Win(gm) };
        // Seven lines, one per scene by index; fewer entries would throw IndexOutOfRangeException
        // in the loop.
        var donderLines = new[] { "Hallo! Ik ben Donder.", "Zoek de code$van de kluis.", "Kijk goed naar$het scherm.", "Surf veilig!",
            "Speel het spel.", "Typ het IP-adres.", "Goed gedaan!" };
        // Each scene sets the line Donder says on a click when it shows, as its scene file does.
        for (int i = 0; i < scenes.Length; i++)
            Host.Wire(scenes[i].Add<ActionOnEvent>().OnEnableEvent, donder, "SetDonderScriptLine", Episode4Scene.Line("EP5.Donder." + scenes[i].name, donderLines[i]));
        // The pairs map each index of scenes to the game master field of the same scene.
        gm.Set("SceneTitle", scenes[0], "SceneKluis", scenes[1], "SceneComputer", scenes[2], "SceneInternet", scenes[3],
            "SceneSpel", scenes[4], "SceneIP", scenes[5], "SceneWin", scenes[6]);
        // This StopPlaying button lives on the shared canvas, so it is not part of any scene
        // prefab.
        Button("StopPlaying", ui.transform, gm.StopPlaying);
    }

    /// <summary>
    /// A prefab root is created inactive with no parent, so Unity defers Awake and OnEnable of the
    /// components added under it until an active copy exists.
    /// </summary>
    private static GameObject Prefab(string name) => Obj(name, null, false);

    /// <summary>A character of a shot that the dialogue prompt points at.</summary>
    private static GameObject Speaker(string name, Transform shot, Actor actor, ScriptActor.PivotDirection direction, bool active = true)
    {
        // The speaker object is parented to its shot, so it appears only when that shot is active.
        var go = Obj(name, shot, active);
        var speaker = go.Add<ScriptActor>();
        speaker.Actor = actor;
        speaker.Direction = direction;
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Orbs are spread along x by the caller's offset. In Kluis, i - 4 over 9 orbs gives -4 to 4;
    /// in Computer, i - 3 over 6 orbs gives -3 to 2.
    /// </summary>
    private static ActieBol Orb(string name, Transform parent, float x)
    {
        var go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, 0, 0);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<BoxCollider>();
        // ActieBol is added last, after its ParticleSystem and BoxCollider already exist on the
        // object.
        return go.Add<ActieBol>();
    }

    private static GameObject Kluis()
    {
        var root = Prefab("Kluis");
        var scene = root.Add<Scene1Manager>();
        var shots = new Dictionary<string, GameObject>();
        // Only shot A starts active; B to F are created inactive.
        foreach (var shot in new[] { "A", "B", "C", "D", "E", "F" }) shots[shot] = Obj("Kluis.Scene" + shot, root.transform, shot == "A");
        Speaker("Kluis.Ava", shots["A"].transform, Actor.Ava, ScriptActor.PivotDirection.right);
        Speaker("Kluis.Nino", shots["A"].transform, Actor.Niño, ScriptActor.PivotDirection.left);
        Speaker("Kluis.Trix", shots["B"].transform, Actor.Trix, ScriptActor.PivotDirection.centre);
        Speaker("Kluis.Donder", shots["C"].transform, Actor.Donder, ScriptActor.PivotDirection.centre);
        Speaker("Kluis.DonderD", shots["D"].transform, Actor.Donder, ScriptActor.PivotDirection.left);
        // Only this speaker is kept, because the scene manager needs it as its Ava1 field.
        var ava1 = Speaker("Kluis.Ava1", shots["D"].transform, Actor.Ava, ScriptActor.PivotDirection.right);
        Speaker("Kluis.AvaE", shots["E"].transform, Actor.Ava, ScriptActor.PivotDirection.right);
        Speaker("Kluis.TrixF", shots["F"].transform, Actor.Trix, ScriptActor.PivotDirection.left);

        var vault = Obj("Kluis.Vault", root.transform);
        Animate(vault, Clip("SluitKluis", 1f, (1f, "AnimationComplete")));
        // Each entry becomes the field name "_" plus the entry, for example "_7_Kluis", and the
        // object "Kluis.Orb7_Kluis".
        var orbs = new[] { "0_Donder", "1_Ava", "2_Nino", "3_Trix", "4_Donder", "5_Donder", "6_Donder", "7_Kluis", "8_Computer" };
        for (int i = 0; i < orbs.Length; i++) scene.Set("_" + orbs[i], Orb("Kluis.Orb" + orbs[i], root.transform, i - 4));
        // The field name keeps a leading underscore, but the object name drops it: "_Donder1"
        // fills field _Donder1 with object "Kluis.Donder1". Poses ending in 1, plus Trix3, start
        // active: AvaHoofd1, Trix1, Nino1, Trix3 and _Donder1.
        foreach (var pose in new[] { "AvaHoofd1", "AvaHoofd2", "Trix1", "Trix2", "Nino1", "Nino2", "Trix3", "Trix4", "_Donder1", "_Donder2", "_Donder3", "Ava2" })
            scene.Set(pose, Obj("Kluis." + pose.TrimStart('_'), root.transform, pose.EndsWith("1") || pose == "Trix3"));
        var ambient = root.Add<AudioSource>();
        // The ambient track is a 120-second silent clip built by Silence.
        ambient.clip = Silence("EP5.ambient", 120);
        // Each field name is "A05_" followed by the Talk name, for example A05_S01_SH04_D02 holds
        // script S01_SH04_D02.
        scene.Set("SceneA", shots["A"], "SceneB", shots["B"], "SceneC", shots["C"], "SceneD", shots["D"], "SceneE", shots["E"], "SceneF", shots["F"],
            "A05_S01_SH01_D01", Talk("S01_SH01_D01", Actor.Ava, "Wat is dat voor kist?", Actor.Niño, "Een kluis!"),
            "A05_S01_SH01_D02", Talk("S01_SH01_D02", Actor.Niño, "Hij zit op slot.", Actor.Ava, "Hoe gaat hij open?"),
            "A05_S01_SH02_D01", Talk("S01_SH02_D01", Actor.Trix, "Met een code.", Actor.Trix, "Die moeten we vinden."),
            "A05_S01_SH03_D01", Talk("S01_SH03_D01", Actor.Donder, "Ik help jullie.", Actor.Donder, "Kijk goed rond."),
            "A05_S01_SH04_D01", Talk("S01_SH04_D01", Actor.Donder, "De kluis gaat dicht!", Actor.Ava, "Oei."),
            "A05_S01_SH04_D02", Talk("S01_SH04_D02", Actor.Ava, "Wat nu?", Actor.Donder, "Naar de computer."),
            "A05_S01_SH05_D01", Talk("S01_SH05_D01", Actor.Ava, "Daar staat de kluis.", Actor.Ava, "Tik erop."),
            "A05_S01_SH06_D01", Talk("S01_SH06_D01", Actor.Trix, "De computer!", Actor.Trix, "Zet hem aan."),
            "KluisAnimatie", vault.Add<PlayAnimationAndNotify>(),
            "UIAnimator", Animate(Ui("Kluis.UI", root.transform), Clip("FadeIn", 0.3f)),
            "KluisReactieAnimator", Animate(Obj("Kluis.Reactie", root.transform), Clip("reactie", 0.5f)),
            "Computerhoofddraai", Animate(Obj("Kluis.Hoofd", root.transform), Clip("draai", 0.5f)),
            "Ava1", ava1, "Donder1", Episode4Scene.Line("EP5.Donder1", "Welkom bij de kluis."), "Ambient", ambient);
        return Host.MakePrefab(root);
    }

    private static GameObject Computer()
    {
        var root = Prefab("Computer");
        var scene = root.Add<Scene2Manager>();
        var shots = new Dictionary<string, GameObject>();
        // Eight shots including Close; as in Kluis, only A starts active.
        foreach (var shot in new[] { "A", "B", "C", "D", "E", "F", "G", "Close" }) shots[shot] = Obj("Computer.Scene" + shot, root.transform, shot == "A");
        // The speaker names use the actor enum name, for example "Computer.C.Ava". Shots C, D and
        // Close get two speakers each, and all speakers face centre.
        foreach (var (shot, actor) in new[] { ("A", Actor.Trix), ("B", Actor.Niño), ("C", Actor.Ava), ("C", Actor.Niño), ("D", Actor.Niño),
                     ("D", Actor.Ava), ("E", Actor.Trix), ("F", Actor.Ava), ("G", Actor.Niño), ("Close", Actor.Ava), ("Close", Actor.Trix) })
            Speaker("Computer." + shot + "." + actor, shots[shot].transform, actor, ScriptActor.PivotDirection.centre);
        var orbs = new[] { "1_Computer", "2_Toetsenbord", "3_Computer", "4_Trix", "5_Trix", "6_Nino" };
        for (int i = 0; i < orbs.Length; i++) scene.Set("_" + orbs[i], Orb("Computer.Orb" + orbs[i], root.transform, i - 3));
        // A pose starts active if its name ends in 1, for example B_Nino1 or Close_Trix1, or if it
        // is AvaArmen.
        foreach (var pose in new[] { "B_Nino1", "B_Nino2", "B_Nino3", "B_Nino4", "Trix1", "Trix2", "Ava1", "Ava2", "AvaArmen", "D_Nino1", "D_Nino2",
                     "D_Nino3", "D_Nino4", "Close_Ava1", "Close_Ava2", "Close_Trix1", "Close_Trix2", "G_Nino1", "G_Nino2" })
            scene.Set(pose, Obj("Computer." + pose, root.transform, pose.EndsWith("1") || pose == "AvaArmen"));
        scene.Set("SceneA", shots["A"], "SceneB", shots["B"], "SceneC", shots["C"], "SceneD", shots["D"], "SceneE", shots["E"],
            "SceneF", shots["F"], "SceneG", shots["G"], "SceneClose", shots["Close"],
            "A05_S02_SH01_D01", Talk("S02_SH01_D01", Actor.Trix, "Hier is de computer.", Actor.Trix, "Tik erop."),
            "A05_S02_SH02_D01", Talk("S02_SH02_D01", Actor.Niño, "Hij vraagt een wachtwoord.", Actor.Niño, "Welk dan?"),
            "A05_S02_SH03_D01", Talk("S02_SH03_D01", Actor.Ava, "Typ op het toetsenbord.", Actor.Niño, "Gelukt!"),
            "A05_S02_SH04_D01", Talk("S02_SH04_D01", Actor.Niño, "Nu het internet op.", Actor.Niño, "Klik nog eens."),
            "A05_S02_SH04_D02", Talk("S02_SH04_D02", Actor.Ava, "Wat een sites.", Actor.Trix, "Pas op!"),
            "A05_S02_SH04_D03", Talk("S02_SH04_D03", Actor.Ava, "Veilig surfen.", Actor.Ava, "Dat leren we."));
        return Host.MakePrefab(root);
    }

    /// <summary>A scene without a manager: one button moves on.</summary>
    private static GameObject Plain(string name, GameMaster gm)
    {
        // The Next button calls gm.NextScene, so this scene only advances.
        var root = Prefab(name);
        Button(name + ".Next", root.transform, gm.NextScene);
        return Host.MakePrefab(root);
    }

    /// <summary>
    /// Builds a group of count silent 0.3 s clips named "name 0", "name 1" and so on; a count of 0
    /// gives an empty list.
    /// </summary>
    private static AudioClipGroup Sounds(string name, int count)
    {
        var group = new AudioClipGroup { Clips = new List<AudioClip>() };
        for (int i = 0; i < count; i++) group.Clips.Add(Silence(name + " " + i, 0.3f));
        return group;
    }

    private static GameObject IP()
    {
        var root = Prefab("IP");
        var scene = root.Add<Scene5Manager>();
        var keypad = Obj("IP.Keypad", root.transform);
        // Of the three status objects, NonkelSad starts active, while BadIPObj and NonkelHappy
        // start inactive. The scene reference lets the keypad reach its Scene5Manager.
        var ip = keypad.Add<IPAdress>("IPField", Obj("IP.Field", keypad.transform).Add<TextMeshPro>(), "RequiredIP", RequiredIP, "scene", scene,
            "BadIPObj", Obj("IP.Bad", root.transform, false), "Audio", keypad.Add<AudioSource>(), "Go", Sounds("go", 2),
            "Error", Silence("error", 0.5f), "Oei", Sounds("oei", 2),
            "NonkelSad", Obj("IP.NonkelSad", root.transform), "NonkelHappy", Obj("IP.NonkelHappy", root.transform, false));
        // Groups line up with the 11 keys by index: groups[0] belongs to "0" and groups[10] to
        // ".".
        var groups = new List<AudioClipGroup>();
        foreach (var key in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "." })
        {
            groups.Add(Sounds("key " + key, 1));
            // The button is made with no default listener, and Host.Wire then adds Input with the
            // key string as its argument, so each key sends its own character.
            Host.Wire(Button("IP.Key" + key, keypad.transform, null).onClick, ip, "Input", key);
        }
        // The Nrs list is set only after the loop, once all 11 groups exist.
        ip.Set("Nrs", groups);
        Button("IP.Enter", keypad.transform, ip.Enter);
        Speaker("IP.Nonkel", root.transform, Actor.Donder, ScriptActor.PivotDirection.left);
        // The manager gets the keypad plus the two scripts that follow a wrong or a right entry.
        scene.Set("Keypad", ip, "IncorrectScript", Talk("IP.Incorrect", Actor.Donder, "Dat adres klopt niet.", Actor.Donder, "Kijk op het briefje."),
            "CorrectScript", Talk("IP.Correct", Actor.Donder, "Juist!", Actor.Donder, "De kluis is open."));
        return Host.MakePrefab(root);
    }

    private static GameObject Win(GameMaster gm)
    {
        var root = Prefab("Win");
        // The win scene's only button calls StopPlaying, the same handler as the button on the
        // shared canvas.
        Button("Win.Menu", root.transform, gm.StopPlaying);
        return Host.MakePrefab(root);
    }
}
