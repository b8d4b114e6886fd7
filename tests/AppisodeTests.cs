/*
 * Plays the appisode scenes of all three appisodes under the host's simulated clock and checks
 * several behaviours: the dialogue sheet rows, Donder's tips, the item and inventory flow, the
 * ambient sound and the quit panel. Each test enters through Open, which loads an appisode's intro
 * first only while no GUIFunctions instance exists. Within one test, the persistent GUI and Player
 * objects therefore carry state, such as unlocked scenes, from one scene load to the next. The
 * Host.Run durations are set to land just before or just after a timed event, so a change to a
 * clip length or delay in the scenes moves these thresholds.
 */
using System.Linq;
using NorsaRa.AvaAndTrix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AppisodeTests : AppisodeTest
{
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void SheetRowsPlayDirectTimedAndOnATapOnTheirActor(int appisode)
    {
        Open(appisode);
        // After 0.3 s the first row has already played with no tap. Ava's bubble sits at
        // Ava.Text's position, and the clip named after the appisode's first scene XML is playing.
        Host.Run(0.3f);
        Assert.Equal("Kijk daar\neens!", Bubble);
        Assert.Equal(GameObject.Find("Ava.Text").transform.position, Object.FindObjectsOfType<DialogueText>().Last().transform.position);
        Assert.True(DialogueAudio.isPlaying);
        Assert.Equal("dialogue " + AppisodeScenes.Xml(appisode, 1), DialogueAudio.clip.name);
        Assert.True(Shown("Frame1"));

        // By 3.3 s the first row's audio has ended and the scene waits for input, which the
        // InputParticle clone marks. A tap on Ava brings up no line; only the tap on Trix shows
        // the next row.
        Host.Run(3f);
        Assert.False(DialogueAudio.isPlaying);
        Assert.NotNull(GameObject.Find("InputParticle(Clone)"));
        Assert.True(Tap("Ava"));
        Host.Step();
        Assert.Null(Bubble);
        Assert.True(Tap("Trix"));
        Assert.Equal("Tik op\nmij.", Bubble);
        Assert.True(Shown("Frame2"));
        Assert.False(Shown("Frame1"));
        Assert.True(DialogueAudio.isPlaying);
        // The second row resumes the same clip from its timestamp, so the audio time is just past
        // 3 s rather than 0.
        Assert.InRange(DialogueAudio.time, 3f, 3.1f);
        Assert.Null(GameObject.Find("InputParticle(Clone)"));

        // The third row comes on a timer: its line shows 3.2 s later, and the inventory slides in
        // only after a further 2.1 s.
        Host.Run(3.2f);
        Assert.Equal("Zoek het\nvoorwerp.", Bubble);
        Assert.DoesNotContain(GameObject.Find("Inventory").GetComponent<Animator>().GetCurrentAnimatorClipInfo(0), c => c.clip.name == "SlideIn");
        Host.Run(2.1f);
        Assert.Equal("SlideIn", State("Inventory"));

        // A replacement actor keeps its name when the one it replaced goes.
        var trix = GameObject.Find("Trix");
        // Instantiate names the copy "Trix(Clone)", so it is renamed. DestroyImmediate removes the
        // original before the next frame, so Actor.Speak can only find the copy.
        Object.Instantiate(trix).name = "Trix";
        Object.DestroyImmediate(trix);
        Host.Step();
        Actor.Speak("Trix", "Hoi", 1f);
        Assert.Equal("Hoi", Bubble);

        // In scene 2: a row naming a clip without a timestamp plays the whole clip, and a row
        // naming a clip the database lacks still shows its line, for a second, and play goes on.
        var manager = GameObject.Find("DialogueManager").GetComponent<MonoBehaviour>();
        // The rows are reached by reflection through the manager's private _file field and its
        // dataArray, and are changed in place before scene 2 is opened. Indexes 4 and 5 are the
        // fifth and sixth rows.
        var sheet = manager.GetType().GetField("_file", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(manager);
        var rows = (object[])sheet.GetType().GetField("dataArray").GetValue(sheet);
        rows[4].GetType().GetProperty("Timestamp").SetValue(rows[4], "");
        rows[5].GetType().GetProperty("Filename").SetValue(rows[5], "missing");
        Open(appisode, 2);
        Host.Run(0.3f);
        Assert.True(DialogueAudio.isPlaying);
        // Still playing at 6.8 s shows that the row without a timestamp runs the whole clip
        // instead of stopping at a cut.
        Host.Run(6.5f);
        Assert.True(DialogueAudio.isPlaying);
        Host.Run(0.5f);
        Assert.True(Tap("Trix"));
        Assert.Equal("Tik op\nmij.", Bubble);
        // 2.5 s covers the one-second hold of the row whose clip is missing, and then the next
        // timed row's line is up.
        Host.Run(2.5f);
        Assert.Equal("Zoek het\nvoorwerp.", Bubble);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void DonderGivesIdleTipsHushesDuringALineAndPraisesThePickup(int appisode)
    {
        Open(appisode);
        var voice = GameObject.Find("Donder").GetComponent<AudioSource>();
        // 13 s after opening, the idle tip has not yet shown. 0.6 s later the first tip is up, and
        // its voice is clip index 0 of the scene's Donder clips.
        Host.Run(3.5f);
        Host.Run(9.5f);
        Assert.False(Shown("Donder.Panel"));
        Host.Run(0.6f);
        Assert.Equal("Kijk goed rond.", DonderText);
        Assert.Equal("donder " + AppisodeScenes.Xml(appisode, 1) + " 0", voice.clip.name);
        Assert.True(voice.isPlaying);

        // At screen height 50 the drop lands on the inventory, and Donder praises the pickup 1.5 s
        // later.
        Drop(50);
        Host.Run(1.5f);
        Assert.Equal("Super, gevonden!", DonderText);
        // Tapping Trix starts the next line, and the quit panel pauses it. 10.5 s on, Donder says
        // the hush line instead of a tip while that line is unfinished.
        Assert.True(Tap("Trix"));
        Assert.True(Click("Quit.Open"));
        Host.Run(10.5f);
        Assert.Equal("Ssst! Luister!", DonderText);
        Assert.True(Click("Quit.Resume"));
        // After resuming, the test waits for up to 20 s of game time for the move-on tip, so it
        // does not depend on how much of the line was left.
        Assert.True(Host.RunUntil(() => DonderText == "Ga naar de volgende plek.", 20f));

        // A scene without tips puts up no empty bubble when the idle time is up.
        Open(appisode, AppisodeScenes.Experiment);
        Host.Run(12.5f);
        Assert.False(Shown("Donder.Panel"));
    }

    [Fact]
    public void ItemDroppedOnTheInventoryUnlocksTheNextSceneOnceAndElsewhereReturns()
    {
        Open(1);
        var item = GameObject.Find("Item");
        var start = item.transform.position;
        // At height 600 the drop misses the inventory. The item shows its dragged sprite, and 2.1
        // s later it is back at its start with its normal sprite, with UnlockedScenes still 1.
        Drop(600);
        Assert.Equal("dragged item 1", item.GetComponent<SpriteRenderer>().sprite.name);
        Host.Run(2.1f);
        Assert.Equal(start, item.transform.position);
        Assert.Equal("item A1_1", item.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Player.Instance.UnlockedScenes);

        // Dropped on the inventory, the item moves to slot Inventory.1 and hides. Scene 2 unlocks
        // and one item counts, so the progress line fills to 0.5, with one of the two object
        // images shown.
        Drop(50);
        Assert.Equal("button2", GameObject.Find("SoundManager").GetComponent<AudioSource>().clip.name);
        Host.Run(0.3f);
        Assert.Equal(GameObject.Find("Inventory.1").transform.position, item.transform.position);
        Assert.False(item.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal((2, 1), (Player.Instance.UnlockedScenes, Player.Instance.ItemsCollected));
        Assert.Equal(0.5f, GameObject.Find("Inventory.Line").GetComponent<Image>().fillAmount);
        Assert.True(GameObject.Find("Inventory.Object0").GetComponent<Image>().enabled);
        Assert.False(GameObject.Find("Inventory.Object1").GetComponent<Image>().enabled);
        Assert.Equal("circle-unlocked", GameObject.Find("Inventory.2").GetComponent<Image>().sprite.name);
        Assert.Equal("button3", GameObject.Find("SoundManager").GetComponent<AudioSource>().clip.name);
        Assert.NotNull(GameObject.Find("UnlockHint"));

        // A second CollectObject call changes neither count, so the unlock happens only once.
        Player.Instance.CollectObject();
        Assert.Equal((2, 1), (Player.Instance.UnlockedScenes, Player.Instance.ItemsCollected));
    }

    [Fact]
    public void OnlyUnlockedScenesLoadAndTheInventoryFollowsTheScene()
    {
        SceneManager.LoadScene(AppisodeScenes.Names(1)[0]);
        // Loaded directly, the intro is still up at 4.5 s and has moved on to scene 1 by itself at
        // 5.5 s.
        Host.Run(4.5f);
        Assert.Equal("A1_intro", SceneManager.GetActiveScene().name);
        Host.Run(1f);
        Assert.Equal("A1_1", SceneManager.GetActiveScene().name);
        Host.Run(0.3f);
        Assert.True(GameObject.Find("Inventory.Location1").GetComponent<Image>().enabled);

        // Scene 2 is still locked, so clicking its slot keeps A1_1 and logs the refusal.
        Assert.True(Click("Inventory.2"));
        Host.Run(0.5f);
        Assert.Equal("A1_1", SceneManager.GetActiveScene().name);
        Assert.Contains("Cannot load, not unlocked", Host.Logs);

        Drop(50);
        Host.Run(0.5f);
        Assert.True(Click("Inventory.2"));
        Host.Run(0.5f);
        Assert.Equal("A1_2", SceneManager.GetActiveScene().name);
        Assert.True(GameObject.Find("Inventory.Location2").GetComponent<Image>().enabled);
        Assert.False(GameObject.Find("Inventory.Location1").GetComponent<Image>().enabled);
        // Only the persistent GUIFunctions survives the load, and Player follows the active scene
        // to 2.
        Assert.Single(Object.FindObjectsOfType<GUIFunctions>());
        Assert.Equal(2, Player.Instance.CurrentScene);

        Assert.True(Click("Inventory.Intro"));
        Host.Run(0.5f);
        Assert.Equal("A1_intro", SceneManager.GetActiveScene().name);

        // The GUI object is destroyed first, so appisode 2's intro loads with no GUIFunctions left
        // from appisode 1.
        Object.DestroyImmediate(GUIFunctions.Instance.gameObject);
        SceneManager.LoadScene(AppisodeScenes.Names(2)[0]);
        Host.Step();
        Assert.True(Click("Intro.Start"));
        Host.Run(0.5f);
        Assert.Equal("A2_1", SceneManager.GetActiveScene().name);

        // Appisode 1's intro asks for its next scene once.
        SceneManager.LoadScene(AppisodeScenes.Names(1)[0]);
        Host.Step();
        // The intro is pointed at a scene name that does not exist, so each attempt to load it
        // logs that name. A single matching log line after 6 s shows the request is made once.
        Host.Set(Object.FindObjectOfType<Exception_A1_Intro>(), "_sceneToLoad", "A1_missing");
        Host.Run(6f);
        Assert.Single(Host.Logs, l => l.Contains("A1_missing"));
    }

    [Fact]
    public void InventorySlidesBothWaysWithItsArrowsAndSlidesOutAfterALoad()
    {
        Open(1);
        var up = GameObject.Find("Inventory.ArrowUp").GetComponent<Image>();
        var down = GameObject.Find("Inventory.ArrowDown").GetComponent<Image>();
        Assert.True(Click("Inventory.Toggle"));
        Host.Step();
        Assert.Equal("SlideIn", State("Inventory"));
        Assert.False(up.enabled);
        Assert.True(down.enabled);
        Assert.True(Click("Inventory.Toggle"));
        Host.Step();
        Assert.Equal("SlideOut", State("Inventory"));
        Assert.True(up.enabled && !down.enabled);

        Assert.True(Click("Inventory.Toggle"));
        Open(1, 2);
        Host.Run(0.3f);
        Assert.Equal("SlideIn", State("Inventory"));
        Host.Run(0.4f);
        Assert.Equal("SlideOut", State("Inventory"));
    }

    [Fact]
    public void AmbientFollowsTheSceneAndIsLoweredWhileALinePlays()
    {
        Open(1);
        var ambient = GameObject.Find("Ambient").GetComponent<AudioSource>();
        Assert.Equal("ambient A1_1", ambient.clip.name);
        Assert.True(ambient.isPlaying);
        // The ambient drops to half volume while the first line plays and is back at full volume
        // by 3.6 s, after the line has ended.
        Host.Run(0.6f);
        Assert.Equal(0.5f, ambient.volume, 2);
        Host.Run(3f);
        Assert.Equal(1f, ambient.volume, 2);
        Open(1, 2);
        Assert.Equal("ambient A1_2", ambient.clip.name);
        Assert.True(ambient.isPlaying);
        // A sound name that is not known does not throw, and the next known name still sets the
        // SoundManager clip.
        SoundManager._instance.PlaySound("nothing");
        SoundManager._instance.PlaySound("button3");
        Assert.Equal("button3", GameObject.Find("SoundManager").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void QuitPanelPausesTheDialogueAndQuitReturnsToTheMenu()
    {
        Open(1);
        Host.Run(1f);
        // The quit panel pauses the line's audio. 5 s later the manager still waits for the next
        // line, and 2.5 s after resuming it reaches input, so the paused time did not count.
        Assert.True(Click("Quit.Open"));
        Assert.True(Shown("QuitPanel"));
        Assert.False(DialogueAudio.isPlaying);
        Host.Run(5f);
        Assert.Equal(DialogueManager_1.DialogueState.waitfornextline, DialogueManager_1.Instance.State);
        Assert.True(Click("Quit.Resume"));
        Assert.True(DialogueAudio.isPlaying);
        Host.Run(2.5f);
        Assert.Equal(DialogueManager_1.DialogueState.input, DialogueManager_1.Instance.State);

        Assert.True(Click("Quit.Open"));
        Assert.True(Click("Quit.Quit"));
        Host.Run(1f);
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
        // The ternary uses Unity's overloaded == first, so an instance that was destroyed but is
        // still referenced also comes out as null.
        Assert.Null(GUIFunctions.Instance == null ? null : GUIFunctions.Instance);
        Assert.True(Shown("CodeChoiceView"));
        Assert.Single(Object.FindObjectsOfType<UnityEngine.EventSystems.EventSystem>());

        // Appisode 3's dialogue manager throws on the menu's name: the player logs it and the load goes on.
        Open(3);
        Assert.True(Click("Quit.Open"));
        Assert.True(Click("Quit.Quit"));
        Host.Run(1f);
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
        Assert.True(Shown("CodeChoiceView"));
    }
}
