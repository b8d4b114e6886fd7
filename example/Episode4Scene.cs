/*
 * Builds the episode 4 scene: a camera, an event system and a UI canvas holding Donder's speaker,
 * the script player with its mute and skip buttons, and a pause menu, plus a GameMaster given
 * eight scene prefabs. Each scene builder makes an inactive root through Prefab, fills it and
 * returns Host.MakePrefab of it. Most builders add a manager and hand it references through Set.
 * Voice lines are DonderScript assets from Line and two-line DialogueScript assets from Talk, all
 * with silent clips. Wires, Items and Parts fix the names and the order that slots, buttons and
 * animation clips rely on.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenroVio;
using static Kit;
using Actor = ZenroVio.ScriptLine.ScriptActor;

/// <summary>
/// Episode 4: the game master swapping eight scene prefabs, Donder the narrator, the dialogue
/// player and its bubble prefab, with made-up lines and silent voice-overs.
/// </summary>
public static class Episode4Scene
{
    public const string Name = "Episode4";

    /// <summary>
    /// These four names are reused as the first slot's options in Parts and as the suffixes of the
    /// feedback clips, e.g. "MidFailSlap".
    /// </summary>
    public static readonly string[] Wires = { "Recht", "Beneden", "Slap", "Boven" };

    /// <summary>
    /// A seconds value of zero or less gives a line with text and a null VO. Otherwise the VO is a
    /// silent clip named after the line.
    /// </summary>
    public static DonderScript Line(string name, string text, float seconds = 1f) =>
        Asset<DonderScript>(name, "Line", text, "VO", seconds > 0 ? Silence(name, seconds) : null);

    /// <summary>
    /// Each tuple is (start time, speaker, text) and is appended to ScriptLines in the order given.
    /// seconds sets only the VO clip's length.
    /// </summary>
    public static DialogueScript Script(string name, float seconds, params (float, Actor, string)[] lines)
    {
        var script = Asset<DialogueScript>(name, "VO", Silence(name, seconds));
        foreach (var (time, actor, line) in lines) script.ScriptLines.Add(new ScriptLine(time, actor, line));
        return script;
    }

    /// <summary>
    /// Every Talk is a two-second script in which Ava speaks at 0 s and Trix at 1 s.
    /// </summary>
    private static DialogueScript Talk(string name, string first, string second) =>
        Script(name, 2f, (0f, Actor.Ava, first), (1f, Actor.Trix, second));

    public static void Build()
    {
        Obj("Main Camera").Add<Camera>().transform.position = new Vector3(0, 0, -10);
        Obj("EventSystem").Add<EventSystem>();
        var ui = Ui("UI");
        ui.Add<Canvas>();

        var donderGo = Ui("DonderSpeaker", ui.transform);
        var bubble = Ui("Donder.Bubble", donderGo.transform);
        // Donder is built first because the script player and the Donder button both need this
        // DonderSpeaker.
        var donder = donderGo.Add<DonderSpeaker>(
            "BubbleAnimator", Animate(bubble, Clip("SlideIn", 0.2f), Clip("SlideOut", 0.2f)),
            "Textfield", Text<TextMeshProUGUI>("Donder.Text", bubble.transform),
            "VOSource", donderGo.Add<AudioSource>(),
            "ShhScript", Line("DonderShh", "Ssst! Luister!"));
        Button("Donder", donderGo.transform, donder.DonderClick);

        var playerGo = Ui("ScriptPlayer", ui.transform);
        // The mute button is made without a handler because MuteToggle and EndDialogue belong to
        // the player created on the next line. The skip button and the mute wiring follow it.
        var mute = Button("Mute", playerGo.transform, null);
        var player = playerGo.Add<ScriptPlayer>("VOSource", playerGo.Add<AudioSource>(), "DialogueBubblePrefab", BubblePrefab(),
            "DialogueParent", Ui("Dialogue.Bubbles", playerGo.transform).transform, "Donder", donder, "ToggleImage", mute.image,
            "MuteSprite", Host.Sprite("mute"), "UnmuteSprite", Host.Sprite("unmute"));
        player.Set("SkipDialogueBtn", Button("Dialogue.Skip", playerGo.transform, player.EndDialogue).gameObject);
        Host.Wire(mute.onClick, player.MuteToggle);

        var master = Obj("GameMaster");
        // GameMaster must exist before the scene prefabs, because Experiment, Feedback, Win and
        // Fail wire buttons to its methods. TransitionColor is black with alpha 0, i.e. fully
        // transparent.
        var gm = master.Add<GameMaster>("SceneContainer", Obj("SceneContainer", master.transform).transform,
            "ScreenClear", Ui("ScreenClear", ui.transform).Add<Image>(), "TransitionColor", new Color(0, 0, 0, 0));
        gm.Set("SceneTitle", Title<Scene0Manager>("begintune"), "ScenePicknick", Picknick(), "SceneNest", Nest(), "ScenePanorama", Panorama(),
            "SceneExperiment", Experiment(gm), "SceneFeedback", Feedback(gm), "SceneWin", Win(gm), "SceneFail", Fail(gm));

        var menu = Ui("Menu", ui.transform);
        var toggle = menu.Add<AnimationToggle>("ToggledAnimator", Animate(menu, Clip("SlideIn", 0.2f), Clip("SlideOut", 0.2f)));
        // Pause sets the menu toggle to true and pauses the script; Resume sets it to false and
        // unpauses, so menu and player change together.
        Button("Menu.Pause", ui.transform, () => { toggle.SetValue(true); player.PauseScript(true); });
        Button("Menu.Resume", menu.transform, () => { toggle.SetValue(false); player.PauseScript(false); });
        Button("Menu.Quit", menu.transform, gm.QuitToMenu);
    }

    /// <summary>
    /// Scene roots start inactive; the third argument of Obj is the active flag.
    /// </summary>
    private static GameObject Prefab(string name) => Obj(name, null, false);

    private static GameObject BubblePrefab()
    {
        var go = Ui("DialogueBubble");
        var container = go.Add<DialogueContainer>("AvatarAva", Ui("Avatar.Ava", go.transform), "AvatarTrix", Ui("Avatar.Trix", go.transform),
            "AvatarDonder", Ui("Avatar.Donder", go.transform), "AvatarVogel", Ui("Avatar.Vogel", go.transform),
            "AvatarSamen", Ui("Avatar.Samen", go.transform), "text", Text<TextMeshProUGUI>("Bubble.Text", go.transform));
        // Only the two slide-out clips carry a "Destroy" entry, each at its 0.3-second end.
        container.Set("anim", Animate(go, Clip("SlideIn", 0.3f), Clip("ToSecondary", 0.3f),
            Clip("SlideOut", 0.3f, (0.3f, "Destroy")), Clip("SlideOutFromPrimary", 0.3f, (0.3f, "Destroy"))));
        return Host.MakePrefab(go);
    }

    /// <summary>An orb to tap: particles and a collider, off until the scene primes it.</summary>
    private static GameObject Orb(string name, Transform parent, UnityEngine.Events.UnityAction onClick, Vector3 position)
    {
        // Disabling the BoxCollider that PointerTrigger.Clickable provides is what keeps the orb
        // off. Each scene receives that collider and the particle system as separate references to
        // turn on.
        var go = PointerTrigger.Clickable(name, parent, onClick, position);
        go.AddComponent<ParticleSystem>();
        go.GetComponent<BoxCollider>().enabled = false;
        return go;
    }

    private static Animator Navigation(string name, Transform parent, UnityEngine.Events.UnityAction next)
    {
        var go = Ui(name + ".Navigation", parent);
        Button(name + ".Next", go.transform, next);
        // Returns the navigation's Animator, whose only clip is SlideIn, for a manager's
        // SceneNavigation field.
        return Animate(go, Clip("SlideIn", 0.3f));
    }

    /// <summary>A title prefab: its tune playing and the episode's Scene0Manager fading it.</summary>
    public static GameObject Title<TManager>(string tune) where TManager : MonoBehaviour
    {
        // The tune is a six-second silent clip set to play on awake, and TManager's begintune gets
        // that source.
        var root = Prefab("Title");
        var source = root.Add<AudioSource>();
        source.clip = Silence(tune, 6);
        source.playOnAwake = true;
        root.Add<TManager>("begintune", source);
        return Host.MakePrefab(root);
    }

    private static GameObject Picknick()
    {
        var root = Prefab("Picknick");
        var scene = root.Add<Scene1Manager>();
        // The orb sits at (2, 1) relative to the picknick root and calls DonderOrbClicked. Its
        // particles and collider go to the manager as DonderClickOrb and DonderClickCollider.
        var orb = Orb("Picknick.Orb", root.transform, scene.DonderOrbClicked, new Vector3(2, 1, 0));
        // SceneB and DonderA2 start inactive, while SceneA and DonderA1 start active.
        scene.Set("SceneA", Obj("Picknick.SceneA", root.transform), "SceneB", Obj("Picknick.SceneB", root.transform, false),
            "Donder1", Line("Picknick.Donder1", "Hallo! Ik ben Donder."), "Donder2", Line("Picknick.Donder2", "Tik op de bol!"),
            "Donder3", Line("Picknick.Donder3", "Zie je de lichtende bol?"), "Donder4", Line("Picknick.Donder4", "Klik op de pijl."),
            "DonderAnimator", Animate(Obj("Picknick.Donder", root.transform), Clip("empty", 0.1f)),
            "Script1", Talk("Picknick.Script1", "Wat een mooie dag.", "Kijk, een vogel!"),
            "Script2", Talk("Picknick.Script2", "Waar vliegt hij heen?", "Naar zijn nest."),
            "DonderA1", Obj("Picknick.DonderA1", root.transform), "DonderA2", Obj("Picknick.DonderA2", root.transform, false),
            "DonderClickOrb", orb.GetComponent<ParticleSystem>(), "DonderClickCollider", orb.GetComponent<BoxCollider>(),
            "SceneNavigation", Navigation("Picknick", root.transform, scene.UIArrowClicked),
            "UIAnimator", Animate(Ui("Picknick.UI", root.transform), Clip("FadeIn", 0.3f)));
        return Host.MakePrefab(root);
    }

    private static GameObject Nest()
    {
        var root = Prefab("Nest");
        var scene = root.Add<Scene2Manager>();
        // The two bird orbs sit at x = -2 and x = 2. Each reports to its own click method and has
        // its own particle and collider pair.
        var bird1 = Orb("Nest.Bird1", root.transform, scene.Bird1Clicked, new Vector3(-2, 1, 0));
        var bird2 = Orb("Nest.Bird2", root.transform, scene.Bird2Clicked, new Vector3(2, 1, 0));
        scene.Set("Donder1", Line("Nest.Donder1", "Tik op de eerste vogel."), "Donder2", Line("Nest.Donder2", "Tik nu op de tweede vogel."),
            "Donder3", Line("Nest.Donder3", "Verder met de pijl!"),
            "DonderAnimator", Animate(Obj("Nest.Donder", root.transform), Clip("empty", 0.1f)),
            "Script1", Talk("Nest.Script1", "Een nest vol takjes.", "En zacht mos."),
            "Script2", Talk("Nest.Script2", "Deze vogel bouwt ook.", "Met touwtjes!"),
            "Birb1ClickOrb", bird1.GetComponent<ParticleSystem>(), "Birb1ClickCollider", bird1.GetComponent<BoxCollider>(),
            "Birb2ClickOrb", bird2.GetComponent<ParticleSystem>(), "Birb2ClickCollider", bird2.GetComponent<BoxCollider>(),
            "SceneNavigation", Navigation("Nest", root.transform, scene.UIArrowClicked));
        return Host.MakePrefab(root);
    }

    /// <summary>The nine items of the panorama, in ItemCollector's PlayAudio order of their slots.</summary>
    public static readonly string[] Items = { "Ballon", "Touw", "Wol", "Lint", "Vislijn", "Stylo", "Ring", "WCRol", "Rietje" };

    private static GameObject Panorama()
    {
        var root = Prefab("Panorama");
        var scene = root.Add<Scene3Manager>();
        var trix = Orb("Panorama.Trix", root.transform, scene.TrixClicked, new Vector3(-3, 0, 0));
        var bird = Orb("Panorama.Bird", root.transform, scene.BirdClicked, new Vector3(3, 2, 0));

        var swiperGo = Obj("Panorama.Swiper", root.transform);
        var bathroom = Obj("Panorama.Bathroom", root.transform);
        // Markers give the swipe limits as local x positions: -9 for LeftMost, 30 for RightMost
        // and 10 for RightMostBathroom.
        Transform Marker(string name, float x)
        {
            var marker = Obj(name, root.transform).transform;
            marker.localPosition = new Vector3(x, 0, 0);
            return marker;
        }
        var swiper = swiperGo.Add<PanoramaSwiper>("LeftMost", Marker("Panorama.LeftMost", -9), "RightMost", Marker("Panorama.RightMost", 30),
            "RightMostBathroom", Marker("Panorama.RightMostBathroom", 10), "bathroom", bathroom.transform,
            "MinDistance", 2f, "SwipeSpeed", 20f, "FalloffTime", 0.5f);
        // The swipe area reports a press through its click callback (OnDown) and a release through
        // its Up event (OnUp).
        var swipeArea = PointerTrigger.Clickable("Panorama.SwipeArea", root.transform, swiper.OnDown, new Vector3(0, -3, 0));
        Host.Wire(swipeArea.GetComponent<PointerTrigger>().Up, swiper.OnUp);

        var collectorGo = Obj("Panorama.Collector", root.transform);
        var collector = collectorGo.Add<ItemCollector>();
        var dialogue = Animate(Ui("Panorama.Dialogue", root.transform), Clip("SlideUp", 0.3f), Clip("SlideDown", 0.3f), Clip("empty", 0.1f));
        var inventory = Ui("Panorama.Inventory", root.transform);

        var bookGo = Obj("Panorama.Book", root.transform);
        var book = bookGo.Add<BookManager>();
        // The book orb is a child of the book object, so its (0, 0, 0) is the book's own position.
        var bookOrb = Orb("Panorama.BookOrb", bookGo.transform, book.OrbClicked, new Vector3(0, 0, 0));
        var bookNav = Ui("Panorama.BookNav", root.transform);
        // BookAnimator's FadeIn clip ends in a "FadeInCompleted" entry at 0.5 s.
        book.Set("DonderShh", Line("Panorama.BookShh", "Ssst, we lezen!"), "BookParent", Obj("Panorama.BookPages", bookGo.transform).transform,
            "BookAnimator", Animate(bookGo, Clip("FadeIn", 0.5f, (0.5f, "FadeInCompleted")), Clip("Sequence", 2f), Clip("FadeOut", 0.3f)),
            "Script1", Talk("Panorama.BookScript", "Een vogel bouwt een nest.", "Met alles wat hij vindt."),
            "ClickOrb", bookOrb.GetComponent<ParticleSystem>(), "ClickCollider", bookOrb.GetComponent<BoxCollider>(),
            "BookNav", Animate(bookNav, Clip("SlideIn", 0.3f), Clip("SlideOut", 0.3f)),
            "NavArrow", Button("Panorama.BookClose", bookNav.transform, null), "Collector", collector,
            "CollectorAnimator", Animate(inventory, Clip("SlideIn", 0.3f), Clip("SlideOut", 0.3f)), "DialogueAnimator", dialogue, "swiper", swiper);
        // A separate orb at (6, -1) starts the book sequence. Its particles and collider go to
        // Scene3Manager as BookClickOrb and BookClickCollider.
        var bookItem = Orb("Panorama.BookItem", root.transform, book.PlayBookSequence, new Vector3(6, -1, 0));

        var floating = Obj("FloatingItem");
        floating.AddComponent<SpriteRenderer>();
        var slots = new List<Image>();
        var sceneItems = new List<SceneItem>();
        // slots and sceneItems are handed over while still empty; the loop below adds nine entries
        // to each.
        collector.Set("FloatingItemPrefab", Host.MakePrefab(floating), "ItemSlots", slots, "SceneItems", sceneItems,
            "ActivationANimator", inventory.GetComponent<Animator>(), "DialogueAnimator", dialogue, "Book", book,
            "ChecKBook", Line("Panorama.CheckBook", "Kijk eerst in het boek!"));
        // Index i ties four things to one item. Slot button i calls PlayAudio(i), slot image i is
        // entry i of ItemSlots, and the asset's InventoryIndex is i. The scene object sits at x =
        // -8 + 2i, so Ballon is at -8 and Rietje at 8.
        for (int i = 0; i < Items.Length; i++)
        {
            var slot = Button("Panorama.Slot." + Items[i], inventory.transform, null);
            Host.Wire(slot.onClick, collector, "PlayAudio", i);
            slots.Add(slot.image);
            var item = Asset<CollectableItem>(Items[i], "Collectable", true, "InventoryIndex", i,
                "FloatingSprite", Host.Sprite(Items[i]), "InventorySprite", Host.Sprite(Items[i] + " icon"),
                "Script", Talk("Panorama.Item." + Items[i], "Kijk, " + Items[i] + "!", "Die nemen we mee."));
            // The collector also holds each item under a member named exactly like it, e.g.
            // "Touw".
            collector.Set(Items[i], item);
            var itemGo = PointerTrigger.Clickable("Panorama.Item." + Items[i], root.transform, null, new Vector3(-8 + 2 * i, -2, 0));
            var sceneItem = itemGo.Add<SceneItem>("item", item, "collector", collector);
            // Scene items get no click callback; a press reaches MouseDownEvent through the
            // trigger's Down event.
            Host.Wire(itemGo.GetComponent<PointerTrigger>().Down, sceneItem.MouseDownEvent);
            sceneItems.Add(sceneItem);
        }

        scene.Set("Donder1", Line("Panorama.Donder1", "Tik op Trix."), "Donder2", Line("Panorama.Donder2", "Tik op de vogel."),
            "Donder3", Line("Panorama.Donder3", "Veeg over het scherm."), "Donder4", Line("Panorama.Donder4", "Op naar het experiment!"),
            "DonderAnimator", Animate(Obj("Panorama.Donder", root.transform), Clip("empty", 0.1f)),
            "Script1", Talk("Panorama.Script1", "Wat een uitzicht.", "Ik zie de badkamer."),
            "Script2", Talk("Panorama.Script2", "De vogel wil helpen.", "Laten we zoeken."),
            "Script3", Talk("Panorama.Script3", "Daar ligt een boek.", "Wat staat erin?"),
            "Script4", Talk("Panorama.Script4", "We hebben alles!", "Nu bouwen."),
            "HeadAva1", Obj("Panorama.HeadAva1", root.transform), "HeadAva2", Obj("Panorama.HeadAva2", root.transform),
            "HeadAva3", Obj("Panorama.HeadAva3", root.transform), "HeadTrix1", Obj("Panorama.HeadTrix1", root.transform),
            "HeadTrix2", Obj("Panorama.HeadTrix2", root.transform), "HeadTrix3", Obj("Panorama.HeadTrix3", root.transform),
            "HeadBird1", Obj("Panorama.HeadBird1", root.transform), "HeadBird2", Obj("Panorama.HeadBird2", root.transform),
            "BirbClickOrb", bird.GetComponent<ParticleSystem>(), "BirbClickCollider", bird.GetComponent<BoxCollider>(),
            "TrixClickOrb", trix.GetComponent<ParticleSystem>(), "TrixClickCollider", trix.GetComponent<BoxCollider>(),
            "SceneNavigation", Navigation("Panorama", root.transform, scene.UIArrowClicked),
            "SwipeParticle", Animate(Obj("Panorama.SwipeHint", root.transform), Clip("Swipe", 1f), Clip("empty", 0.1f)), "Swiper", swiper,
            "DonderNoBook1", Line("Panorama.NoBook1", "Zoek het boek."), "DonderNoBook2", Line("Panorama.NoBook2", "Het boek ligt rechts."),
            "BookClickOrb", bookItem.GetComponent<ParticleSystem>(), "BookClickCollider", bookItem.GetComponent<BoxCollider>(), "Book", book,
            "Collector", collector, "DonderReadBook", Line("Panorama.ReadBook", "Nu weet je wat je zoekt."),
            "DonderFindItems", Line("Panorama.FindItems", "Zoek de spullen."),
            "DonderNotAllWire", Line("Panorama.NotAllWire", "Er ontbreken nog draden."),
            "DonderNotAllGlider", Line("Panorama.NotAllGlider", "Er ontbreken nog glijders."),
            "DonderNotBalloon1", Line("Panorama.NotBalloon1", "Waar is de ballon?"),
            "DonderNotBalloon2", Line("Panorama.NotBalloon2", "Zoek nog de ballon."));
        return Host.MakePrefab(root);
    }

    /// <summary>
    /// Reads a non-public instance field by reflection, here to reach UnityEvents that components
    /// keep private. GetField returns null for an unknown name, and GetValue then throws.
    /// </summary>
    private static object Get(object target, string field) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    /// <summary>The sixteen parts of the machine, four per slot, in slot order.</summary>
    public static readonly string[][] Parts =
    {
        Wires, new[] { "Wol", "Lint", "Vislijn", "Touw" }, new[] { "Rietje", "Stylo", "WCrol", "Ring" },
        new[] { "Balloon100", "Balloon80", "Balloon60", "Balloon20" }
    };

    private static GameObject Experiment(GameMaster gm)
    {
        var root = Prefab("Experiment");
        var scene = root.Add<Scene4Manager>();
        var machineGo = Obj("Experiment.Machine", root.transform);
        var machine = machineGo.Add<SlotMachineManager>();
        // The result animator's ShowSuccess and ShowFail clips end in "PlaySuccess" and "PlayFail"
        // entries at 0.5 s.
        Animate(machineGo, Clip("ShowSuccess", 0.5f, (0.5f, "PlaySuccess")), Clip("ShowFail", 0.5f, (0.5f, "PlayFail")));
        var slotsGo = Ui("Experiment.Slots", root.transform);
        machine.Set("SlotAnimator", Animate(slotsGo, Clip("SlideIn", 0.3f), Clip("SlideOut", 0.3f)), "ResultAnimator", machineGo.GetComponent<Animator>());

        for (int s = 0; s < 4; s++)
        {
            var slotGo = Obj("Experiment.Slot" + (s + 1), slotsGo.transform);
            var options = new List<SelectedSlotState>();
            // Each part becomes a SelectedSlotState showing the sprite of the same name. It joins
            // its slot's options in Parts order and is also set on the machine under the part's
            // name, e.g. "Balloon60".
            foreach (var part in Parts[s])
            {
                var state = Asset<SelectedSlotState>(part, "Image", Host.Sprite(part));
                options.Add(state);
                machine.Set(part, state);
            }
            // SlideUp and SlideDown each end in an "AnimationComplete" entry. Below, Current and
            // Above are the three sprites a slot shows.
            var slot = slotGo.Add<MachineSlot>("SlotAnim", Animate(slotGo, Clip("SlideUp", 0.3f, (0.3f, "AnimationComplete")),
                    Clip("SlideDown", 0.3f, (0.3f, "AnimationComplete")), Clip("empty", 0.1f)),
                "Below", Obj("Below", slotGo.transform).Add<SpriteRenderer>(), "Current", Obj("Current", slotGo.transform).Add<SpriteRenderer>(),
                "Above", Obj("Above", slotGo.transform).Add<SpriteRenderer>(), "SlotOptions", options);
            Button(slotGo.name + ".Up", slotsGo.transform, slot.SlotArrowUp);
            Button(slotGo.name + ".Down", slotsGo.transform, slot.SlotArrowDown);
            machine.Set("Slot" + (s + 1), slot);
        }
        // The Go button calls the machine's GoButtonPress and, through a second listener, the
        // scene's GoClick.
        var go = Button("Experiment.Go", slotsGo.transform, machine.GoButtonPress);
        Host.Wire(go.onClick, scene.GoClick);

        var feedbackGo = Obj("Experiment.Feedback", root.transform, false);
        var feedback = feedbackGo.Add<FeedbackManager>("FeedbackAnim", Animate(feedbackGo, Clip("FadeIn", 0.3f, (0.3f, "FadeInComplete"))));
        var component = Obj("Experiment.Feedback.Component", feedbackGo.transform);
        var clips = new List<AnimationClip>();
        // This makes twelve clips, each outcome paired with each wire: "Success" with "Recht"
        // gives "SuccessRecht". Each clip is one second long and ends in a "Call" entry.
        foreach (var outcome in new[] { "Success", "FastFail", "MidFail" })
            foreach (var wire in Wires) clips.Add(Clip(outcome + wire, 1f, (1f, "Call")));
        feedback.Set("ComponentAnim", Animate(component, clips.ToArray()));
        // The CallFunction component's private CallEvent is wired to
        // FeedbackManager.AnimationComplete.
        Host.Wire((UnityEngine.Events.UnityEvent)Get(component.Add<CallFunction>(), "CallEvent"), feedback.AnimationComplete);

        var result = Ui("Experiment.Result", root.transform, false);
        // Win goes to the win scene by its GameMaster.Scene number. Retry has SetReplay as its
        // handler and ReloadScene as a second listener.
        Host.Wire(Button("Result.Win", result.transform, null).onClick, gm, "GotoScene", (int)GameMaster.Scene.win);
        var retry = Button("Result.Retry", result.transform, scene.SetReplay);
        Host.Wire(retry.onClick, gm.ReloadScene);

        var instructions = Ui("Experiment.Instructions", root.transform);
        Button("Experiment.InstructionsOk", instructions.transform, scene.ExperimentSchermClick);
        scene.Set("DonderAnimator", Animate(Obj("Experiment.Donder", root.transform), Clip("empty", 0.1f)),
            "Script1", Talk("Experiment.Script1", "Nu bouwen we een kabelbaan.", "Kies de onderdelen."),
            "Script2", Talk("Experiment.Script2", "Probeer het nog eens.", "Je kan het!"),
            "slotmachine", machine, "feedback", feedbackGo, "result", result,
            "ExperimenteerScherm", Animate(instructions, Clip("PopIn", 0.3f)),
            "DonderSlotsRemarks", List(Line("Experiment.Remark1", "Kies een draad."), Line("Experiment.Remark2", "Welke glijder?"),
                Line("Experiment.Remark3", "Hoe hard blaas je de ballon op?")));
        // These are the hint lines for wrong part choices and the success line, set on the machine
        // alongside the feedback manager.
        machine.Set("Feedback", feedback,
            "TouwFeedback", Line("Hint.Touw", "Touw is te ruw."), "WolFeedback", Line("Hint.Wol", "Wol rekt uit."),
            "WCrolFeedback", Line("Hint.WCrol", "Een wc-rol glijdt niet."), "RingFeedback", Line("Hint.Ring", "Een ring is te zwaar."),
            "Minder60Feedback", Line("Hint.Ballon", "De ballon is te slap."), "VislijnFeedback", Line("Hint.Vislijn", "Let op de helling."),
            "PenFeedback", Line("Hint.Pen", "De pen schuurt."), "RietjeFeedback", Line("Hint.Rietje", "Het rietje is te licht."),
            "BergopFeedback", Line("Hint.Bergop", "Bergop gaat het niet."), "SlapFeedback", Line("Hint.Slap", "De draad hangt te slap."),
            "SuccessFeedback", Line("Hint.Success", "Het werkt!"));
        return Host.MakePrefab(root);
    }

    private static GameObject Feedback(GameMaster gm)
    {
        var root = Prefab("Feedback");
        // The feedback prefab holds only a button that moves GameMaster to the next scene.
        Button("Feedback.Next", root.transform, gm.NextScene);
        return Host.MakePrefab(root);
    }

    private static GameObject Win(GameMaster gm)
    {
        var root = Prefab("Win");
        var buttons = Ui("Win.Buttons", root.transform);
        var toggle = buttons.Add<AnimationToggle>("ToggledAnimator", Animate(buttons, Clip("SlideIn", 0.3f), Clip("SlideOut", 0.3f)));
        Button("Win.Menu", buttons.transform, gm.QuitToMenu);
        var ending = root.Add<PlayScriptOnEnable>("script", Talk("Win.Script", "Het is gelukt!", "Hoera!"));
        // When the win script's private OnCompleteEvent fires, the button panel's toggle flips.
        Host.Wire((UnityEngine.Events.UnityEvent)Get(ending, "OnCompleteEvent"), toggle.Toggle);
        var hint = Ui("Win.Hint", root.transform);
        // The hint starts toggled on and switches itself to false after 5 seconds.
        hint.Add<AnimationToggle>("ToggledAnimator", Animate(hint, Clip("SlideIn", 0.3f), Clip("SlideOut", 0.3f)),
            "StartValue", true, "AutoToggle", true, "AutoToggleTime", 5f, "AutoToggleTarget", false);
        return Host.MakePrefab(root);
    }

    private static GameObject Fail(GameMaster gm)
    {
        var root = Prefab("Fail");
        // Retry jumps straight back to the experiment scene by its GameMaster.Scene number.
        Host.Wire(Button("Fail.Retry", root.transform, null).onClick, gm, "GotoScene", (int)GameMaster.Scene.experiment);
        Button("Fail.Menu", root.transform, gm.QuitToMenu);
        return Host.MakePrefab(root);
    }
}
