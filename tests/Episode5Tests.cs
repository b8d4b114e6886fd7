/*
 * Drives Episode 5's scenes through the test host and checks what each scene shows, plays and says
 * as time advances. The constructor loads the episode scene, keeps the GameMaster it finds and
 * runs half a second, so each test starts on the title. Goto jumps straight to a scene and then
 * runs a second so the change has settled. Each test mixes taps and clicks with Host.Run or
 * Host.Step, so the assertions depend on the order of those calls and the time between them.
 * PromptText and DonderText read the prompt's text and Donder's bubble text by object name.
 */
using System.Linq;
using IxneRiaEP5;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Actor = ZenroVio.ScriptLine.ScriptActor;

public class Episode5Tests : LauncherTest
{
    /// <summary>
    /// Taken once after the load; Goto and the quick-next test make their scene changes through it.
    /// </summary>
    private readonly GameMaster _gm;

    public Episode5Tests()
    {
        SceneManager.LoadScene(Episode5Scene.Name);
        _gm = GameMaster.current;
        // Half a second brings the title up; the first test checks for Title(Clone) before doing
        // anything else.
        Host.Run(0.5f);
    }

    /// <summary>
    /// Looks the object up on every read, so it sees whichever prompt exists at that moment; if
    /// none exists, GetComponent on the null result throws.
    /// </summary>
    private static string PromptText => GameObject.Find("Prompt.Text").GetComponent<TextMeshProUGUI>().text;

    private static string DonderText => GameObject.Find("Donder.Text").GetComponent<TextMeshProUGUI>().text;

    private void Goto(GameMaster.Scene scene)
    {
        // Casts the enum to the index GotoScene takes, then runs a second so the transition
        // finishes before any assertion.
        _gm.GotoScene((int)scene);
        Host.Run(1f);
    }

    [Fact]
    public void SceneChangesStopThePromptIgnoreAQuickSecondNextAndStopPlayingReturnsToTheMenu()
    {
        Assert.Equal("Title(Clone)", Scene);
        Goto(GameMaster.Scene.kluis);
        Assert.True(Tap("Kluis.Orb1_Ava"));
        Host.Step();
        Assert.Equal("FadeIn", State("DialoguePrompt"));
        // The first NextScene leaves the vault and sends the prompt into FadeOut. The second comes
        // at once and must be ignored, so a second later the scene is Computer and not the one
        // after it.
        _gm.NextScene();
        Assert.Equal("FadeOut", State("DialoguePrompt"));
        _gm.NextScene();
        Host.Run(1f);
        Assert.Equal("Computer(Clone)", Scene);
        // Exactly one child under SceneContainer shows the old scene was removed and not stacked.
        Assert.Single(GameObject.Find("SceneContainer").transform.Cast<Transform>());
        Assert.False(GameObject.Find("ScreenClear").GetComponent<Image>().enabled);
        Assert.True(Click("StopPlaying"));
        Host.Run(1f);
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
        Assert.True(Shown("CodeChoiceView"));
    }

    [Fact]
    public void TitleFadesItsTuneThenMovesOn()
    {
        var tune = GameObject.Find("Title(Clone)").GetComponent<AudioSource>();
        Assert.True(tune.isPlaying);
        // After 3.9 s the tune is expected mid-fade, between 0.45 and 0.65 volume; 1.2 s more, 5.1
        // s in all, reaches the vault.
        Host.Run(3.9f);
        Assert.InRange(tune.volume, 0.45f, 0.65f);
        Host.Run(1.2f);
        Assert.Equal("Kluis(Clone)", Scene);
    }

    [Fact]
    public void VaultPrimesEachOrbInTurnAndItsLastOrbMovesOn()
    {
        Goto(GameMaster.Scene.kluis);
        Assert.True(GameObject.Find("Kluis(Clone)").GetComponent<AudioSource>().isPlaying);
        // Only the first orb is primed: tapping orb 2 out of turn returns false, and tapping orb 1
        // hides it.
        Assert.False(Tap("Kluis.Orb2_Nino"));
        Assert.True(Tap("Kluis.Orb1_Ava"));
        Assert.False(Shown("Kluis.Orb1_Ava"));
        Host.Run(2.5f);
        Assert.True(Shown("Kluis.AvaHoofd1"));
        Assert.True(Shown("Kluis.Trix3"));
        // The array order is the priming order; each orb gets 3 s for its step to play before the
        // next tap.
        foreach (var orb in new[] { "Kluis.Orb2_Nino", "Kluis.Orb3_Trix", "Kluis.Orb4_Donder" })
        {
            Assert.True(Tap(orb), orb);
            Host.Run(3f);
        }
        Assert.True(Shown("Kluis.Trix4") && !Shown("Kluis.Trix3"));
        Assert.True(Shown("Kluis.SceneC"));
        Host.Run(0.5f);
        // Orb0 stays hidden until Orb5 has been tapped and scene D shows.
        Assert.False(Shown("Kluis.Orb0_Donder"));
        Assert.True(Tap("Kluis.Orb5_Donder"));
        Assert.True(Shown("Kluis.SceneD"));
        Assert.True(Tap("Kluis.Orb0_Donder"));
        Host.Run(1.1f);
        // The reaction state is checked 1.1 s after the tap; after 3.5 s more, Ava1's renderer is
        // off and Ava2 shows.
        Assert.Equal("reactie", State("Kluis.Reactie"));
        Host.Run(3.5f);
        Assert.False(GameObject.Find("Kluis.Ava1").GetComponent<SpriteRenderer>().enabled);
        Assert.True(Shown("Kluis.Ava2"));
        foreach (var orb in new[] { "Kluis.Orb6_Donder", "Kluis.Orb7_Kluis", "Kluis.Orb8_Computer" })
        {
            Assert.True(Tap(orb), orb);
            Host.Run(3f);
        }
        Assert.Equal("Computer(Clone)", Scene);
    }

    [Fact]
    public void ComputerRunsItsStepsAndStagesThenMovesOn()
    {
        Goto(GameMaster.Scene.computer);
        Host.Run(2.5f);
        Assert.True(Tap("Computer.Orb1_Computer"));
        Assert.True(Shown("Computer.SceneB") && Shown("Computer.B_Nino1"));
        Host.Run(3f);
        Assert.True(Shown("Computer.Trix2") && Shown("Computer.Ava2"));
        // Each tuple is an orb and its two prompt lines. The first line is due 0.5 s after the tap
        // and the second a second later; 1.5 s more completes the 3 s step before the next orb.
        foreach (var (orb, first, second) in new[] { ("Computer.Orb2_Toetsenbord", "Typ op het toetsenbord.", "Gelukt!"),
                     ("Computer.Orb3_Computer", "Nu het internet op.", "Klik nog eens."), ("Computer.Orb4_Trix", "Wat een sites.", "Pas op!"),
                     ("Computer.Orb5_Trix", "Veilig surfen.", "Dat leren we.") })
        {
            Assert.True(Tap(orb), orb);
            Host.Run(0.5f);
            Assert.Equal(first, PromptText);
            Host.Run(1f);
            Assert.Equal(second, PromptText);
            Host.Run(1.5f);
        }
        Assert.True(Shown("Computer.SceneD"));
        // Both are asserted hidden before the final orb is tapped.
        Assert.False(Shown("Computer.AvaArmen") || Shown("Computer.SceneClose"));
        Assert.True(Tap("Computer.Orb6_Nino"));
        Host.Run(1f);
        Assert.Equal("Internet(Clone)", Scene);
    }

    private static void Type(string keys)
    {
        // Clicks one keypad button per character, named IP.Key plus that character, so digits and
        // dots each need their own button; the first missing button fails the test.
        foreach (var key in keys) Assert.True(Click("IP.Key" + key));
    }

    [Fact]
    public void KeypadTakesTheRightAddressAndReportsWrongOnesOnce()
    {
        Goto(GameMaster.Scene.ip);
        var field = GameObject.Find("IP.Field").GetComponent<TextMeshPro>();
        var audio = GameObject.Find("IP.Keypad").GetComponent<AudioSource>();
        Type("1.2");
        Assert.Equal("1.2", field.text);
        Assert.True(audio.isPlaying);
        // Enter with a wrong address clears the field and shows IP.Bad; the prompt line follows
        // 1.5 s later.
        Assert.True(Click("IP.Enter"));
        Assert.Equal(string.Empty, field.text);
        Assert.True(Shown("IP.Bad"));
        Host.Run(1.5f);
        Assert.Equal("Dat adres klopt niet.", PromptText);
        Host.Run(2.5f);
        // Blanking the prompt by hand makes the second wrong entry testable: the prompt must stay
        // empty, since only the first wrong address is reported.
        GameObject.Find("Prompt.Text").GetComponent<TextMeshProUGUI>().text = string.Empty;
        Type("9");
        Assert.True(Click("IP.Enter"));
        Host.Run(3f);
        Assert.Equal(string.Empty, PromptText);

        Type(Episode5Scene.RequiredIP);
        // StartsWith is used instead of Equal, so extra text after the typed address does not fail
        // the check.
        Assert.StartsWith(Episode5Scene.RequiredIP, field.text);
        Assert.True(Click("IP.Enter"));
        Assert.True(Shown("IP.NonkelHappy"));
        Assert.False(Shown("IP.NonkelSad"));
        // After a correct Enter the field shows the site address instead of the typed one, and
        // keeps it through the 3 s it takes to reach Win.
        Assert.Equal("https://www.safebox.example", field.text);
        Host.Run(3f);
        Assert.Equal("https://www.safebox.example", field.text);
        Assert.Equal("Win(Clone)", Scene);
    }

    [Fact]
    public void PromptShowsEachLineAtItsSpeakerAndSkipsSpeakersNotInTheShot()
    {
        Goto(GameMaster.Scene.kluis);
        // A 3 s script with lines at 0, 1 and 2 s. The $ in the first line is expected to become a
        // line break. The Mamavogel line at 2 s is skipped because that speaker is not in the
        // shot, so Drie stays up.
        var script = Episode4Scene.Script("Test", 3f, (0f, Actor.Trix, "Een$twee"), (1f, Actor.Niño, "Drie"), (2f, Actor.Mamavogel, "Vier"));
        int completed = 0;
        ScriptPlayer.current.PlayDialogue(script, () => completed++);
        // The shot with Trix comes up right after the call, as Scene2Manager switches shots: the first line is due then.
        GameObject.Find("Kluis(Clone)").GetComponentsInChildren<Transform>(true).Single(t => t.name == "Kluis.SceneB").gameObject.SetActive(true);
        Host.Step();
        var panel = GameObject.Find("Prompt.Panel");
        Assert.Equal("Een" + System.Environment.NewLine + "twee", PromptText);
        Assert.Equal("TrixBg", panel.GetComponent<Image>().sprite.name);
        // Trix's bubble is centred (pivot x 0.5) at Trix's position; Niño's bubble, next, is
        // anchored at its right edge (pivot x 1).
        Assert.Equal(0.5f, panel.GetComponent<RectTransform>().pivot.x);
        Assert.Equal(GameObject.Find("Kluis.Trix").transform.position, panel.transform.position);
        Assert.True(ScriptPlayer.current.IsBusy());
        Host.Run(1.5f);
        Assert.Equal("Drie", PromptText);
        Assert.Equal("NinoBg", panel.GetComponent<Image>().sprite.name);
        Assert.Equal(1f, panel.GetComponent<RectTransform>().pivot.x);
        // Timeline: at 2.5 s Drie still shows and nothing has completed; at 3.1 s, past the
        // script's 3 s length, the callback has run once and the player is idle.
        Host.Run(1f);
        Assert.Equal("Drie", PromptText);
        Assert.Equal(0, completed);
        Host.Run(0.6f);
        Assert.Equal(1, completed);
        Assert.False(ScriptPlayer.current.IsBusy());
    }

    [Fact]
    public void DonderSaysTheOrbLineWhileAnOrbIsPrimedAndAClickStopsIt()
    {
        Goto(GameMaster.Scene.kluis);
        // The vault's welcome line shows on arrival; after 1.5 s a click on Donder gives the orb
        // line, because an orb is primed.
        Assert.Equal("Welkom bij de kluis.", DonderText);
        Host.Run(1.5f);
        Assert.True(Click("Donder"));
        Assert.Equal("Tik op de lichtende bol!", DonderText);
        Host.Run(0.5f);
        var voice = GameObject.Find("DonderSpeaker").GetComponent<AudioSource>();
        Assert.True(voice.isPlaying);
        int completed = 0;
        DonderSpeaker.current.DonderCompleteEvent = () => completed++;
        // A click while the voice plays stops it, slides the bubble out and fires
        // DonderCompleteEvent once.
        Assert.True(Click("Donder"));
        Assert.False(voice.isPlaying);
        Assert.Equal("SlideOut", State("Donder.Bubble"));
        Assert.Equal(1, completed);

        // With orb 1 tapped and its dialogue started, the same click gives a different line.
        Assert.True(Tap("Kluis.Orb1_Ava"));
        Host.Step();
        Assert.True(Click("Donder"));
        Assert.Equal("Ssst! Luister!", DonderText);

        // With no orb primed and no dialogue, the line the scene set when it showed.
        Goto(GameMaster.Scene.internet);
        Host.Run(2f);
        Assert.True(Click("Donder"));
        Assert.Equal("Surf veilig!", DonderText);
        Host.Run(0.5f);
        Assert.True(voice.isPlaying);

        // A spoken line's callback runs once, and a click stops the spoken line for good.
        Host.Run(1f);
        completed = 0;
        DonderSpeaker.current.DonderCompleteEvent = () => completed++;
        DonderSpeaker.current.SpeakDonderScriptLine(Episode4Scene.Line("Said1", "Een"));
        Host.Run(1.6f);
        // Said2 starts after Said1's 1.6 s, yet completed ends at 1.
        DonderSpeaker.current.SpeakDonderScriptLine(Episode4Scene.Line("Said2", "Twee"));
        Host.Run(1.6f);
        Assert.Equal(1, completed);
        DonderSpeaker.current.SpeakDonderScriptLine(Episode4Scene.Line("Said3", "Drie"));
        Host.Run(0.5f);
        // The first click stops Said3 and the second starts Donder talking again, so a second
        // later the bubble is sliding in and the voice plays.
        Assert.True(Click("Donder"));
        Assert.True(Click("Donder"));
        Host.Run(1f);
        Assert.Equal("SlideIn", State("Donder.Bubble"));
        Assert.True(voice.isPlaying);
    }
}
