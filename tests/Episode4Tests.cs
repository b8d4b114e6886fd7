/*
 * Plays through episode 4, which is loaded as its own scene. GameMaster swaps scene prefabs under
 * SceneContainer behind a colour fade, and the tests drive it scene by scene. They check Donder's
 * bubble, the dialogue bubbles, the panorama's item hunt, the experiment's judging and the CSV
 * dialogue factory. The constructor loads the episode and runs 0.5 s, so each test starts on the
 * Title prefab with _gm set. Goto jumps straight to a scene and allows a second for the fade. Some
 * checks read private fields by reflection, so renaming those fields breaks the tests.
 */
using System.Collections.Generic;
using System.Linq;
using RalviTra.IxneRia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenroVio;

public class Episode4Tests : LauncherTest
{
    private readonly GameMaster _gm;

    public Episode4Tests()
    {
        SceneManager.LoadScene(Episode4Scene.Name);
        _gm = GameMaster.current;
        Host.Run(0.5f);
    }

    private static string DonderText => GameObject.Find("Donder.Text").GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// The text of the first TextMeshPro in each DialogueContainer, in the order FindObjectsOfType
    /// returns them; the assertions on two bubbles compare that order.
    /// </summary>
    private static string[] Bubbles => Object.FindObjectsOfType<DialogueContainer>().Select(b => b.GetComponentsInChildren<TextMeshProUGUI>()[0].text).ToArray();

    private void Goto(GameMaster.Scene scene)
    {
        _gm.GotoScene((int)scene);
        Host.Run(1f);
        // The current scene object is a clone named after the enum value, so nest matches
        // "Nest(Clone)" once lower-cased.
        Assert.Equal(scene + "(clone)", Scene.ToLowerInvariant());
    }

    private static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    [Fact]
    public void OpeningEpisode4InTheLauncherLoadsItAndQuitReturnsToAWorkingMenu()
    {
        SceneManager.LoadScene(MainMenuScene.Name);
        Host.Run(1f);
        Unlock("episode4");
        PlayerPrefs.SetString(UIEpisodeRegister.RegisterSaveKey, "{}");
        Assert.True(Click("episode4.Download"));
        Host.Run(0.5f);
        Assert.True(Click("episode4.Open"));
        Host.Run(1f);
        Assert.Equal(Episode4Scene.Name, SceneManager.GetActiveScene().name);
        Assert.Equal("Title(Clone)", Scene);

        GameMaster.current.QuitToMenu();
        Host.Run(1f);
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
        Assert.True(Shown("EpisodesView"));
        Assert.True(Click("episode4.Open"));
        Host.Run(1f);
        Assert.Equal(Episode4Scene.Name, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SceneChangesFadeThroughTheColourAndIgnoreASecondNextWithinFiveSeconds()
    {
        var clear = GameObject.Find("ScreenClear").GetComponent<Image>();
        Assert.Equal("Title(Clone)", Scene);
        // A second NextScene 0.2 s after the first, while the fade is still dark, is ignored.
        // After 0.35 s only one scene sits under SceneContainer.
        _gm.NextScene();
        Host.Run(0.2f);
        Assert.True(clear.enabled && clear.color.a > 0.5f);
        Assert.Equal("Title(Clone)", Scene);
        _gm.NextScene();
        Host.Run(0.15f);
        Assert.Equal("Picknick(Clone)", Scene);
        Assert.Single(GameObject.Find("SceneContainer").transform.Cast<Transform>());
        Host.Run(0.5f);
        Assert.False(clear.enabled);
        Assert.Equal(0f, clear.color.a);
        Host.Run(3f);
        // PrevScene 3.85 s after the first change falls inside the five seconds and is ignored. At
        // 6.85 s it goes back to Title.
        _gm.PrevScene();
        Host.Run(1f);
        Assert.Equal("Picknick(Clone)", Scene);
        Host.Run(2f);
        _gm.PrevScene();
        Host.Run(1f);
        Assert.Equal("Title(Clone)", Scene);
        _gm.GotoScene((int)GameMaster.Scene.nest);
        Host.Run(1f);
        var nest = GameObject.Find("SceneContainer").transform.GetChild(0).gameObject;
        // ReloadScene replaces the clone, so the old reference reads as destroyed and a new Nest
        // clone is current.
        _gm.ReloadScene();
        Host.Run(1f);
        Assert.False(nest);
        Assert.Equal("Nest(Clone)", Scene);
    }

    [Fact]
    public void TitleFadesItsTuneOverTheLastSecondThenMovesOn()
    {
        var tune = GameObject.Find("Title(Clone)").GetComponent<AudioSource>();
        Assert.True(tune.isPlaying);
        // Counting the constructor's 0.5 s, the volume is still full at 3.9 s and near half at 4.5
        // s. By 6 s Picknick is up.
        Host.Run(3.4f);
        Assert.Equal(1f, tune.volume);
        Host.Run(0.6f);
        Assert.InRange(tune.volume, 0.4f, 0.6f);
        Host.Run(1.5f);
        Assert.Equal("Picknick(Clone)", Scene);
    }

    [Fact]
    public void PicknickPlaysTheIntroTheOrbAndBothDialoguesThenTheNavigation()
    {
        Goto(GameMaster.Scene.picknick);
        Assert.Equal("Hallo! Ik ben Donder.", DonderText);
        // The orb refuses presses while Donder's intro speaks. 1.5 s later its particles run, and
        // a tap hides it and starts the first dialogue.
        Assert.False(Host.Press(GameObject.Find("Picknick.Orb")));
        Host.Run(1.5f);
        Assert.True(GameObject.Find("Picknick.Orb").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(Tap("Picknick.Orb"));
        Assert.False(Shown("Picknick.Orb"));
        Host.Step();
        Assert.Equal(new[] { "Wat een mooie dag." }, Bubbles);
        // Clicking Donder during the dialogue gives the hush line. By 3.3 s the scene has switched
        // to its second Donder and second scene half, and the next dialogue has begun.
        Assert.True(Click("Donder"));
        Host.Run(0.3f);
        Assert.Equal("Ssst! Luister!", DonderText);
        Host.Run(3f);
        Assert.True(Shown("Picknick.DonderA2") && Shown("Picknick.SceneB"));
        Assert.False(Shown("Picknick.DonderA1") || Shown("Picknick.SceneA"));
        Assert.Contains("Waar vliegt hij heen?", Bubbles);
        Host.Run(3.5f);
        Assert.Equal("SlideIn", State("Picknick.Navigation"));
        Assert.True(Click("Picknick.Next"));
        Host.Run(1f);
        Assert.Equal("Nest(Clone)", Scene);
    }

    [Fact]
    public void NestWaitsForEachBirdThenItsDialogue()
    {
        Goto(GameMaster.Scene.nest);
        // Bird 2 refuses a press until bird 1 has been tapped and bird 1's dialogue of about 3.5 s
        // is over.
        Assert.False(Host.Press(GameObject.Find("Nest.Bird2")));
        Assert.True(Tap("Nest.Bird1"));
        Host.Step();
        Assert.Equal(new[] { "Een nest vol takjes." }, Bubbles);
        Assert.False(Host.Press(GameObject.Find("Nest.Bird2")));
        Host.Run(3.5f);
        Assert.True(Tap("Nest.Bird2"));
        Host.Step();
        Assert.Contains("Deze vogel bouwt ook.", Bubbles);
        Host.Run(3.5f);
        Assert.Equal("SlideIn", State("Nest.Navigation"));
    }

    [Fact]
    public void PanoramaRunsFromTheOrbsThroughTheBookToTheCollectedItems()
    {
        Goto(GameMaster.Scene.panorama);
        var scene = Object.FindObjectsOfType<Scene3Manager>().Single();
        Assert.True(Tap("Panorama.Trix"));
        Host.Run(3.5f);
        Assert.True(Shown("Panorama.HeadAva1"));
        Assert.True(Tap("Panorama.Bird"));
        Host.Step();
        Assert.True(Shown("Panorama.HeadAva3") && Shown("Panorama.HeadBird2"));
        Host.Run(3.5f);

        var camera = Camera.main.transform;
        float before = camera.position.x;
        // Three 100-pixel pointer moves while pressing on the swipe area carry the camera more
        // than 2 units to the right.
        Assert.True(Host.Press(GameObject.Find("Panorama.SwipeArea")));
        for (int i = 0; i < 3; i++)
        {
            Host.Pointer(Input.mousePosition + new Vector3(100, 0, 0));
            Host.Step();
        }
        Host.Release();
        float released = camera.position.x;
        Assert.True(released > before + 2);
        Host.Step();
        Assert.Equal(new[] { "Daar ligt een boek." }, Bubbles);
        Host.Run(3.5f);
        // Released, the camera coasts on by the last move, fading out over the falloff time.
        Assert.InRange(camera.position.x - released, 12f, 13f);

        // An item tapped before the book is opened is refused with Donder's hint to look in the
        // book first.
        Assert.True(Tap("Panorama.Item.Wol"));
        Host.Run(0.3f);
        Assert.Equal("Kijk eerst in het boek!", DonderText);
        // The book opens from BookItem, and its orb starts the book dialogue, after which Donder's
        // line follows.
        Assert.True(Tap("Panorama.BookItem"));
        Host.Run(0.6f);
        Assert.True(Tap("Panorama.BookOrb"));
        Host.Step();
        Assert.Contains("Een vogel bouwt een nest.", Bubbles);
        Host.Run(3.5f);
        Assert.Equal("Nu weet je wat je zoekt.", DonderText);
        Host.Run(2f);

        foreach (var item in new[] { "Lint", "Touw", "Vislijn", "Wol" })
        {
            var tapped = GameObject.Find("Panorama.Item." + item).transform.position;
            Assert.True(Tap("Panorama.Item." + item));
            // The item flies to its slot from where it was tapped.
            Assert.True(Vector3.Distance(tapped, GameObject.Find("FloatingItem(Clone)").transform.position) < 0.5f);
            // 3.2 s lets each item's flight finish, and the slot then shows that item's icon
            // sprite.
            Host.Run(3.2f);
            Assert.False(Shown("Panorama.Item." + item));
            Assert.Equal(item + " icon", GameObject.Find("Panorama.Slot." + item).GetComponent<Image>().sprite.name);
        }
        // After these four items, the private DialoguePool holds exactly these three Donder
        // scripts, in this order.
        var pool = Field<List<DonderScript>>(scene, "DialoguePool").Select(l => l.name).ToList();
        Assert.Equal(new[] { "Panorama.NotBalloon1", "Panorama.NotBalloon2", "Panorama.NotAllGlider" }, pool);

        // The five remaining items complete the set, so the all-found dialogue plays and
        // navigation slides in. No log starting with Exception may appear anywhere along the way.
        foreach (var item in new[] { "Ballon", "Rietje", "Ring", "Stylo", "WCRol" })
        {
            Assert.True(Tap("Panorama.Item." + item));
            Host.Run(3.2f);
        }
        Assert.Contains("We hebben alles!", Bubbles);
        Host.Run(3.5f);
        Assert.Equal("SlideIn", State("Panorama.Navigation"));
        Assert.True(Click("Donder"));
        Host.Run(1.5f);
        Assert.Equal("Op naar het experiment!", DonderText);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void BookLeftEarlyStillCompletesAndItemsAreCollectedAfterwards()
    {
        Goto(GameMaster.Scene.panorama);
        var scene = Object.FindObjectsOfType<Scene3Manager>().Single();
        // The scene's steps are called directly to reach the book quickly, and 12 s lets their
        // dialogues run out. Closing the book at once still gives Donder's line, and items can be
        // collected after it.
        scene.TrixClicked();
        scene.BirdClicked();
        scene.Swiped();
        Host.Run(12f);
        Assert.True(Tap("Panorama.BookItem"));
        Host.Run(0.6f);
        Assert.True(Click("Panorama.BookClose"));
        Host.Step();
        Assert.Equal("Nu weet je wat je zoekt.", DonderText);
        Host.Run(2f);
        Assert.True(Tap("Panorama.Item.Ballon"));
        Host.Run(3.2f);
        Assert.False(Shown("Panorama.Item.Ballon"));
    }

    /// <summary>
    /// Presses each slot's Up button the given number of times, 0.4 s apart, then presses Go, and
    /// allows 2.5 s for the machine's run. For example, Build(3, 0, 1, 0) presses slot 1 three
    /// times and slot 3 once.
    /// </summary>
    private void Build(params int[] upPresses)
    {
        for (int slot = 0; slot < 4; slot++)
            for (int i = 0; i < upPresses[slot]; i++)
            {
                Assert.True(Click("Experiment.Slot" + (slot + 1) + ".Up"));
                Host.Run(0.4f);
            }
        Assert.True(Click("Experiment.Go"));
        Host.Run(2.5f);
    }

    [Fact]
    public void ExperimentJudgesTheBuildAndSpeaksAHintForAFailedPart()
    {
        Goto(GameMaster.Scene.experiment);
        Assert.Contains("Nu bouwen we een kabelbaan.", Bubbles);
        Host.Run(3.5f);
        Assert.Equal("PopIn", State("Experiment.Instructions"));
        Assert.True(Click("Experiment.InstructionsOk"));
        Host.Run(0.5f);
        Assert.Equal("SlideIn", State("Experiment.Slots"));

        // With all slots untouched the build fails midway. Which failed-part hint Donder speaks is
        // not fixed, so either line is accepted.
        Build(0, 0, 0, 0);
        Assert.Contains("Play anim MidFailRecht", Host.Logs);
        Assert.Equal("ShowFail", State("Experiment.Machine"));
        Assert.Contains(DonderText, new[] { "Wol rekt uit.", "Het rietje is te licht." });

        Build(0, 2, 0, 0);
        Assert.Contains("Play anim FastFailRecht", Host.Logs);

        // Three Ups on slot 1 and one on slot 3 succeed, and slot 3's current sprite shows Stylo.
        Build(3, 0, 1, 0);
        Assert.Contains("Play anim SuccessBoven", Host.Logs);
        Assert.Equal("ShowSuccess", State("Experiment.Machine"));
        Assert.Equal("Het werkt!", DonderText);
        Assert.Equal("Stylo", GameObject.Find("Experiment.Slot3").GetComponentsInChildren<SpriteRenderer>().Single(r => r.name == "Current").sprite.name);
    }

    [Fact]
    public void DonderPlaysItsLineHoldsItWhilePausedAndFollowsTheMutePref()
    {
        Goto(GameMaster.Scene.nest);
        var voice = GameObject.Find("DonderSpeaker").GetComponent<AudioSource>();
        Assert.True(Click("Donder"));
        Host.Run(0.3f);
        Assert.Equal("Tik op de eerste vogel.", DonderText);
        Assert.True(voice.isPlaying);
        // Pausing stops the voice and keeps the bubble in. It slides out 1.5 s after resuming.
        Assert.True(Click("Menu.Pause"));
        Host.Run(2f);
        Assert.False(voice.isPlaying);
        Assert.Equal("SlideIn", State("Donder.Bubble"));
        Assert.True(Click("Menu.Resume"));
        Host.Run(1.5f);
        Assert.Equal("SlideOut", State("Donder.Bubble"));

        // Mute is stored as the int 1 under "mute" in PlayerPrefs. It also mutes the speaker and
        // switches the button sprite to unmute.
        Assert.True(Click("Mute"));
        Assert.Equal(1, PlayerPrefs.GetInt("mute"));
        Assert.True(voice.mute);
        Assert.Equal("unmute", GameObject.Find("Mute").GetComponent<Image>().sprite.name);

        // While a dialogue plays, a click says the Shh line for as long as the Shh clip lasts.
        DonderSpeaker.current.SetDonderScriptLine(Episode4Scene.Line("Long", "Lang", 3f));
        ScriptPlayer.current.PlayDialogue(Episode4Scene.Script("Talk", 3f, (0f, ScriptLine.ScriptActor.Ava, "Een")), new UnityEvent());
        Assert.True(Click("Donder"));
        Host.Run(1.6f);
        Assert.Equal("Ssst! Luister!", DonderText);
        Assert.Equal("SlideOut", State("Donder.Bubble"));

        // Stop ends a spoken line for good: its completion event does not fire.
        Host.Run(2f);
        int completed = 0;
        DonderSpeaker.current.DonderCompleteEvent.AddListener(() => completed++);
        DonderSpeaker.current.SpeakDonderScriptLine(Episode4Scene.Line("Said", "Gezegd"));
        Host.Run(0.5f);
        // Stop comes 0.5 s into the line, and the listener count stays 0 through a further 1.5 s.
        DonderSpeaker.current.Stop();
        Host.Run(1.5f);
        Assert.Equal(0, completed);
    }

    [Fact]
    public void DialogueShowsTwoBubblesAtMostAndCompletesASecondAfterTheVoiceOver()
    {
        // The script is 3 s long, with lines at 0, 1, 2 and 2.5 s. The empty Mamavogel line at 2 s
        // shows no bubble, so at 2.9 s the bubbles are Twee and Drie: Een has dropped out to keep
        // at most two.
        var script = Episode4Scene.Script("Test", 3f, (0f, ScriptLine.ScriptActor.Ava, "Een"),
            (1f, ScriptLine.ScriptActor.Donder, "Twee"), (2f, ScriptLine.ScriptActor.Mamavogel, ""), (2.5f, ScriptLine.ScriptActor.Samen, "Drie"));
        int completed = 0;
        var done = new UnityEvent();
        done.AddListener(() => completed++);
        // A 1 s script completes a second after its voice-over, at 2 s, so the count is 1 by 2.2
        // s.
        ScriptPlayer.current.PlayDialogue(Episode4Scene.Script("One", 1f, (0f, ScriptLine.ScriptActor.Ava, "Alleen")), done);
        Host.Run(2.2f);
        Assert.Equal(1, completed);
        Assert.False(Shown("Dialogue.Skip"));

        ScriptPlayer.current.PlayDialogue(script, done);
        Assert.Equal(new[] { "Een" }, Bubbles);
        Assert.True(Shown("Avatar.Ava"));
        Host.Run(1.1f);
        Assert.Equal(new[] { "Een", "Twee" }, Bubbles);
        Host.Run(1.8f);
        Assert.Equal(new[] { "Twee", "Drie" }, Bubbles);
        Assert.True(Shown("Avatar.Samen") && Shown("Avatar.Donder"));
        // The 3 s script completes at 4 s: not yet at 3.9 s, done by 4.1 s, with all bubbles
        // cleared.
        Host.Run(1f);
        Assert.Equal(1, completed);
        Host.Run(0.2f);
        Assert.Equal(2, completed);
        Assert.Empty(Bubbles);

        ScriptPlayer.current.PlayDialogue(script, done);
        Host.Run(0.5f);
        // Skip ends the dialogue at once and still fires the completion event. Skip is hidden
        // again once no dialogue plays.
        Assert.True(Click("Dialogue.Skip"));
        Host.Step();
        Assert.Equal(3, completed);
        Assert.Empty(Bubbles);
        Assert.False(Shown("Dialogue.Skip"));
    }

    [Fact]
    public void WinPlaysItsScriptOnEnableThenTogglesItsPanels()
    {
        Goto(GameMaster.Scene.win);
        Assert.Contains("Het is gelukt!", Bubbles);
        // Neither animator plays anything at first. The buttons slide in by 2.5 s and the hint
        // slides out by 4.5 s.
        Assert.Empty(GameObject.Find("Win.Buttons").GetComponent<Animator>().GetCurrentAnimatorClipInfo(0));
        Host.Run(2.5f);
        Assert.Equal("SlideIn", State("Win.Buttons"));
        Assert.Empty(GameObject.Find("Win.Hint").GetComponent<Animator>().GetCurrentAnimatorClipInfo(0));
        Host.Run(2f);
        Assert.Equal("SlideOut", State("Win.Hint"));
    }

    [Fact]
    public void FactoryTurnsTheChosenCsvRowsIntoScriptLines()
    {
        var output = ScriptableObject.CreateInstance<DialogueScript>();
        // The stale line shows that Convert replaces the output's lines rather than appending to
        // them.
        output.ScriptLines.Add(new ScriptLine(9, ScriptLine.ScriptActor.Geen, "old"));
        var csv = "Nr,Scene,Time,Actor,Line\r\n1,A,0.5,Ava,\"Hallo, Trix\"\r\n2,A,2,Trix,Dag Ava\r\n3,B,4,Donder,Niet deze\r\n";
        var factory = Kit.Asset<DialogueScriptFactory>("Factory", "inputCSV", new TextAsset(csv), "Output", output, "StartLine", 2, "EndLineIncl", 3);
        typeof(DialogueScriptFactory).GetMethod("Convert", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(factory, null);
        Assert.Equal(2, output.ScriptLines.Count);
        Assert.Equal((0.5f, ScriptLine.ScriptActor.Ava, "Hallo, Trix"), (output.ScriptLines[0].Timestamp, output.ScriptLines[0].Actor, output.ScriptLines[0].Line));
        Assert.Equal((2f, ScriptLine.ScriptActor.Trix, "Dag Ava\r"), (output.ScriptLines[1].Timestamp, output.ScriptLines[1].Actor, output.ScriptLines[1].Line));

        // A quoted last field with nothing after it: LF endings, or the final row.
        factory = Kit.Asset<DialogueScriptFactory>("Factory", "inputCSV", new TextAsset("1,A,1,Ava,\"Dag, Trix\"\n2,A,2,Trix,\"Hoi\""), "Output", output, "StartLine", 1, "EndLineIncl", 2);
        typeof(DialogueScriptFactory).GetMethod("Convert", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(factory, null);
        Assert.Equal(new[] { "Dag, Trix", "Hoi" }, output.ScriptLines.Select(l => l.Line));
    }
}
