/*
 * Drives the launcher's main menu end to end against a local game server, each test starting from
 * the menu the base constructor loads and asserting which named views are shown, which requests
 * the server recorded and which state episodes reach. Time moves only through Host.Run, Host.Step
 * and Host.RunUntil, so each assertion sits after enough simulated seconds for the view
 * animations, coroutine requests or timed views it depends on. Unlock skips the licence check by
 * setting an episode's state and reloading the menu. Several tests point the portal at a closed
 * port or a second server through the UNITY_WWW_REDIRECT environment variable.
 */
using System.IO;
using System.Linq;
using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LauncherTests : LauncherTest
{
    [Fact]
    public void BootShowsTheCodeChoiceWithNothingUnlockedAndTheListOtherwise()
    {
        // With nothing unlocked after boot, the code choice view is the first view and offers no
        // Back button.
        Assert.True(Shown("CodeChoiceView"));
        Assert.False(Shown("BootScreen"));
        Assert.False(Shown("CodeChoice.Back"));
        // The episode list request is matched by prefix, so any arguments after format do not
        // affect the check.
        Assert.Contains(Server.Requests, r => r.StartsWith("GET /files/?method=Profiles.episodeList&format=json"));
        Assert.Equal(Episode.EpisodeState.Locked, EpisodeManager.Instance.GetEpisode("episode4").State);
        Assert.Equal(Episode.EpisodeState.Unavailable, EpisodeManager.Instance.GetEpisode("episode9").State);

        // Unlock leaves episode4 at DownloadNeeded by default, so its row offers Download while
        // episode5 still shows its Locked marker.
        Unlock("episode4");
        Assert.True(Shown("EpisodesView"));
        Assert.False(Shown("CodeChoiceView"));
        // Reloading the menu scene must not leave a second EpisodeManager behind.
        Assert.Single(Object.FindObjectsOfType<EpisodeManager>());
        Assert.True(Shown("episode4.Download"));
        Assert.False(Shown("episode5.Download"));
        Assert.True(Shown("episode5.Locked"));
    }

    [Fact]
    public void BootWithoutTheServerShowsThePopupWhoseOkRetries()
    {
        // A portal redirected to port 1 on loopback refuses the connection, so the boot request
        // fails and the error popup stays over the boot screen.
        System.Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", Portal + "=http://127.0.0.1:1");
        // Destroying the kept manager makes the reloaded scene run its boot request again instead
        // of reusing the episodes already loaded.
        Object.DestroyImmediate(EpisodeManager.Instance.gameObject);
        SceneManager.LoadScene(MainMenuScene.Name);
        Host.Run(1f);
        Assert.True(Shown("PopupView"));
        Assert.True(Shown("BootScreen"));
        Assert.StartsWith("OEPS!", GameObject.Find("Popup.Message").GetComponent<Text>().text);

        // The redirect is restored before OK is pressed, so the retry reaches the server and boot
        // finishes at the code choice view.
        System.Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", Portal + "=" + Server.Url);
        Assert.True(Click("Popup.Ok"));
        Host.Run(1f);
        Assert.True(Shown("CodeChoiceView"));
        Assert.False(Shown("PopupView") || Shown("BootScreen"));

        // A retry that fails at once shows the popup again, and the next OK runs its new callback.
        var retries = 0;
        // The first OK runs the outer callback, which shows the popup again and installs a
        // callback that counts. The second OK runs that newer callback, so retries ends at 1, not
        // 2.
        UIManager.Instance.ShowView<UIPopupView>().Callback = () => UIManager.Instance.ShowView<UIPopupView>().Callback = () => retries++;
        Host.Run(1f);
        Assert.True(Click("Popup.Ok"));
        Host.Run(1f);
        Assert.True(Click("Popup.Ok"));
        Assert.Equal(1, retries);
    }

    [Fact]
    public void TypedCodeIsRefusedByTheLicenceServerAndTheCorrectPathShowsTheList()
    {
        Assert.True(Click("CodeChoice.Code"));
        Host.Run(0.5f);
        Type("EnterCode.Input", "ABCD-1234");
        // The loading screen must already be up on the click itself, before any simulated time
        // passes.
        Assert.True(Click("EnterCode.Ok"));
        Assert.True(Shown("LoadingScreen"));
        Host.Run(0.5f);
        // The server refuses the typed key, so the check ends in WrongCodeView.
        Assert.Contains(Server.Requests, r => r.Contains("method=Profiles.activateKey") && r.Contains("key=ABCD-1234"));
        Assert.False(Shown("LoadingScreen"));
        Assert.True(Shown("WrongCodeView"));
        // WrongCodeView closes itself within 2.5 seconds and returns to code entry.
        Host.Run(2.5f);
        Assert.False(Shown("WrongCodeView"));
        Assert.True(Shown("EnterCodeView"));

        // Behind the check: the answer a valid key would give.
        Unlock("episode4");
        UIManager.Instance.ShowView<UICodeChoiceView>();
        var enter = UIManager.Instance.ShowView<UIEnterCodeView>();
        Host.Run(0.5f);
        // Invoking the private KeyCheck with true through reflection feeds the view the result of
        // a valid key without any request to the server.
        typeof(UIEnterCodeView).GetMethod("KeyCheck", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(enter, new object[] { true });
        Host.Run(0.5f);
        Assert.True(Shown("CorrectCodeView"));
        // CorrectCodeView hands over to the episode list within two seconds, and every code view
        // is gone by then.
        Host.Run(2f);
        Assert.True(Shown("EpisodesView"));
        Assert.False(Shown("CorrectCodeView") || Shown("CodeChoiceView") || Shown("EnterCodeView"));
    }

    [Fact]
    public void ScannedCodeIsCheckedOnceAtATimeAndAFrameWithoutACodeIsIgnored()
    {
        Assert.True(Click("CodeChoice.QR"));
        Host.Run(0.5f);
        Assert.True(Shown("ScanQRView"));
        // A 64 by 64 all-white frame holds no code, so it must not send any activation request.
        var blank = Enumerable.Repeat(new Color32(255, 255, 255, 255), 64 * 64).ToArray();
        Host.CameraFrame(blank, 64, 64);
        Host.Run(0.5f);
        Assert.DoesNotContain(Server.Requests, r => r.Contains("activateKey"));

        Host.CameraFrame(Program.QrFrame("SCAN-KEY-7", out int width, out int height), width, height);
        // One step is enough for a readable frame to start the check and show the loading screen.
        Host.Step();
        Assert.True(Shown("LoadingScreen"));
        Assert.True(Host.RunUntil(() => Shown("WrongCodeView"), 1f));
        // Single rather than Contains asserts that the scanned key went to the server once, not
        // once per frame.
        Assert.Single(Server.Requests, r => r.Contains("method=Profiles.activateKey") && r.Contains("key=SCAN-KEY-7"));
        Host.CameraFrame(blank, 64, 64);
        Host.Run(0.5f);
        // A blank frame after the refusal does not bring the loading screen back.
        Assert.False(Shown("LoadingScreen"));

        Assert.True(Click("ScanQR.Back"));
        Host.Run(0.5f);
        Assert.False(Shown("ScanQRView"));
        // Once the scan view has closed, a frame with a new key must not reach the server.
        Host.CameraFrame(Program.QrFrame("SCAN-KEY-8", out width, out height), width, height);
        Host.Run(0.5f);
        Assert.DoesNotContain(Server.Requests, r => r.Contains("key=SCAN-KEY-8"));
    }

    [Fact]
    public void EpisodeInfoShowsOnlyThatEpisodeAndDucksTheThemeWhileItsAudioPlays()
    {
        Unlock("episode4");
        var theme = GameObject.Find("ThemeMusic").GetComponent<AudioSource>();
        Assert.True(Click("episode5.Info"));
        Host.Run(1f);
        Assert.True(Shown("EpisodeInfoView") && Shown("Info.episode5"));
        Assert.False(Shown("Info.episode4") || Shown("EpisodesView"));
        Assert.True(GameObject.Find("Info.episode5").GetComponent<AudioSource>().isPlaying);
        Assert.False(Shown("Info.episode5.Play"));
        // While the episode's audio plays, the theme is ducked to 0.05, compared to three
        // decimals. After another 2.5 seconds the audio is over, Play is back and the theme is
        // near full volume again.
        Assert.Equal(0.05f, theme.volume, 3);
        Host.Run(2.5f);
        Assert.True(Shown("Info.episode5.Play"));
        Assert.Equal(1f, theme.volume, 1);
        Assert.True(Click("EpisodeInfo.Back"));
        Host.Run(0.5f);
        Assert.True(Shown("EpisodesView"));
        Assert.False(Shown("EpisodeInfoView"));
    }

    [Fact]
    public void TeacherInfoStartsAtTheTopAndItsSliderFollowsTheText()
    {
        Unlock("episode4");
        Assert.True(Click("Episodes.TeacherInfo"));
        Host.Run(0.5f);
        var text = GameObject.Find("TeacherInfo.Text").GetComponent<ScrollRect>();
        // A vertical ScrollRect at normalized position 1 is scrolled to the top.
        Assert.Equal(1f, text.verticalNormalizedPosition);
        text.verticalNormalizedPosition = 0.4f;
        // One step lets the slider pick up the new scroll position.
        Host.Step();
        Assert.Equal(0.4f, GameObject.Find("TeacherInfo.Scrollbar").GetComponent<Slider>().value);
        Assert.True(Click("TeacherInfo.Website"));
        // The website button is checked through the OpenURL line that Host.Logs records.
        Assert.Contains("OpenURL: https://app-portal.example/handleidingen", Host.Logs);
    }

    [Fact]
    public void FreeUserRegistersOnceThenTheEpisodeOpens()
    {
        // The register episode, unlocked as Available, asks for registration before it opens.
        Unlock(MainMenuScene.RegisterEpisode, Episode.EpisodeState.Available);
        Assert.True(Click("episode4.Open"));
        Host.Run(0.5f);
        Assert.True(Shown("RegisterView"));
        Assert.False(Shown("EpisodesView"));

        Type("Register.Firstname", "Sam");
        Type("Register.Email", "sam@school.example");
        Assert.True(Click("Register.Start"));
        // Without a last name, Start shows the error and saves nothing under the register key.
        Assert.True(Shown("Register.Error"));
        Assert.False(PlayerPrefs.HasKey(UIEpisodeRegister.RegisterSaveKey));

        Type("Register.Lastname", "Peeters");
        GameObject.Find("Register.Optin").GetComponent<Toggle>().isOn = true;
        Assert.True(Click("Register.Start"));
        Assert.True(Shown("TransitionView"));
        // The registration is stored in PlayerPrefs as JSON at once. The AddFreeUser request only
        // shows up after two steps, with the opt-in toggle sent as optin=1, and the server writes
        // the entry to its registrations file.
        Assert.Contains("\"lastname\":\"Peeters\"", PlayerPrefs.GetString(UIEpisodeRegister.RegisterSaveKey));
        Host.Step(2);
        Assert.Contains(Server.Requests, r => r.StartsWith("GET /files/AddFreeUser.php?firstname=Sam&lastname=Peeters&email=sam@school.example&optin=1"));
        Assert.Contains("\"lastname\":\"Peeters\"", File.ReadAllText(RegistrationsFile));

        // Once the save key exists, opening skips the form and goes straight to the transition.
        Unlock(MainMenuScene.RegisterEpisode, Episode.EpisodeState.Available);
        Assert.True(Click("episode4.Open"));
        Assert.True(Shown("TransitionView"));
        Assert.False(Shown("RegisterView"));
    }

    [Fact]
    public void DownloadStoresTheBundleAndEnablesOpenOrShowsThePopup()
    {
        // At DownloadNeeded, Open stays disabled until the bundle has been stored.
        var episode = Unlock("episode5");
        Assert.False(GameObject.Find("episode5.Open").GetComponent<Button>().interactable);
        Assert.True(Click("episode5.Download"));
        // The state and the row's markers switch to Downloading on the click, before any time
        // passes.
        Assert.Equal(Episode.EpisodeState.Downloading, episode.State);
        Assert.True(Shown("episode5.Downloading"));
        Assert.False(Shown("episode5.Download"));
        Host.Run(0.5f);
        Assert.Equal(Episode.EpisodeState.Available, episode.State);
        Assert.True(GameObject.Find("episode5.Open").GetComponent<Button>().interactable);
        Assert.False(Shown("episode5.Downloading"));
        // The bundle the server sends for episode5 is the scene path as text, written to
        // BundlePath.
        Assert.Equal("Assets/Scenes/Episode5.unity", File.ReadAllText(episode.BundlePath).Trim());

        var failing = Unlock("episode4");
        // With the server disposed, the download fails, the episode falls back to DownloadNeeded
        // and the popup reports it.
        Server.Dispose();
        Assert.True(Click("episode4.Download"));
        Host.Run(1f);
        Assert.Equal(Episode.EpisodeState.DownloadNeeded, failing.State);
        Assert.True(Shown("PopupView"));
        Assert.Contains("downloaden", GameObject.Find("Popup.Message").GetComponent<Text>().text);
    }

    [Fact]
    public void AnEpisodeNotReleasedOffersNoDownloadEvenWhenUnlocked()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "server"));
        // The second server reads this one-entry list, in which episode5 is marked as not
        // released.
        File.WriteAllText(Path.Combine(DataPath, "server", "episodes.json"), "[{\"id\":\"episode5\",\"name\":\"E5\",\"key\":\"\",\"released\":\"N\"}]");
        using var unreleased = GameServer.Start(0, RegistrationsFile, Path.Combine(DataPath, "server"));
        System.Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", Portal + "=" + unreleased.Url);
        Object.DestroyImmediate(EpisodeManager.Instance.gameObject);
        SceneManager.LoadScene(MainMenuScene.Name);
        Host.Run(1f);
        Assert.False(EpisodeManager.Instance.GetEpisode("episode5").Released);
        Unlock("episode5");
        // An unreleased episode keeps its row but gets no Download, even when unlocked, and
        // episodes missing from the list get no row at all.
        Assert.True(Shown("episode5"));
        Assert.False(Shown("episode5.Download"));
        Assert.False(Shown("episode4"));
    }

    [Fact]
    public void OpeningAnEpisodePlaysTheTransitionThenLoadsItsFirstScene()
    {
        Unlock("episode5");
        Assert.True(Click("episode5.Download"));
        Host.Run(0.5f);
        Assert.True(Click("episode5.Open"));
        // Hiding the transition view just after Open stops the sequence, so the menu scene stays
        // active.
        UIManager.Instance.HideView<UITransitionView>();
        Host.Run(1f);
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);

        Assert.True(Click("episode5.Open"));
        var theme = GameObject.Find("ThemeMusic").GetComponent<AudioSource>();
        // At 0.2 seconds the transition is shown and the theme has started to fade. By 0.7 seconds
        // the episode's scene is active.
        Host.Run(0.2f);
        Assert.True(Shown("TransitionView"));
        Assert.True(theme.volume < 1f);
        Host.Run(0.5f);
        Assert.Equal("Episode5", SceneManager.GetActiveScene().name);
        // The manager survives the scene change.
        Assert.NotNull(EpisodeManager.Instance);
    }

    [Fact]
    public void ViewsSwapWithInputOffWhileTheyAnimateAndQuitEndsTheProgram()
    {
        Unlock("episode4");
        Assert.True(Click("Episodes.Code"));
        // One step into the view swap, input is off, so a click on the incoming view's button is
        // refused.
        Host.Step();
        Assert.False(Click("CodeChoice.QR"));
        Host.Run(0.5f);
        Assert.True(Shown("CodeChoiceView"));
        Assert.False(Shown("EpisodesView"));
        Assert.True(Click("CodeChoice.Back"));
        Host.Run(0.5f);
        Assert.True(Shown("EpisodesView"));
        Assert.False(Shown("CodeChoiceView"));
        Assert.False(Host.QuitRequested);
        Assert.True(Click("Episodes.Quit"));
        // Quit is seen through Host.QuitRequested rather than by the process ending.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void ServerApiCallsReachTheServerWhichRefusesEveryKey()
    {
        // The API targets the portal host with query encoding, and the base class redirects that
        // host to the local server.
        var api = new RalviTra.Library.Databases.ServerAPI(RalviTra.Library.Net.Protocol.Https, "app-portal.example/files",
            RalviTra.Library.Net.GetArgsEncoding.Query, true);
        var runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
        // Answer runs a request as a coroutine for 0.3 simulated seconds and fails the test if it
        // sets an error.
        T Answer<T>(ServerRequest<T> request)
        {
            runner.StartCoroutine(request);
            Host.Run(0.3f);
            Assert.Null(request.Error);
            return request.Response;
        }
        string device = UniqueIdentifier.UniqueKey();

        var list = Answer(api.EpisodeList()).data;
        Assert.Equal(MainMenuScene.Episodes, list.Select(e => e.id));
        Assert.All(list, e => Assert.Equal("Y", e.released));

        var episode = EpisodeManager.Instance.GetEpisode("episode4");
        episode.Key = "KEY-1";
        var check = Answer(api.CheckKey(episode)).data;
        Assert.False(check.valid);
        Assert.Equal("episode4", check.id);
        // checkKey carries the device id, the episode id and the key, and a 40-digit hexadecimal
        // secret closes the query.
        Assert.Matches("method=Profiles.checkKey&format=json&uid=" + device + "&id=episode4&key=KEY-1&secret=[0-9a-f]{40}$", Server.Requests.Last());

        var activate = Answer(api.ActivateKey("KEY-2")).data;
        Assert.False(activate.valid);
        Assert.Empty(activate.episodes);
        // activateKey sends the device id as hardware_id.
        Assert.Contains("&hardware_id=" + device + "&key=KEY-2&secret=", Server.Requests.Last());
        Assert.False(Answer(api.DeactivateDevice()).data.deactivated);
        Assert.Empty(Answer(api.RequestLicenses()).data.licenses);

        api.SaveFreeUser(new RalviTra.IxneRia.JsonRegister { firstname = "Ann", lastname = "Smet", email = "ann@example.org", school = "" });
        Host.Step(2);
        // SaveFreeUser starts its own request, so two steps pass before it is recorded. The
        // anchored pattern shows that the empty school argument is left out of the query.
        Assert.Matches("^GET /files/AddFreeUser.php\\?firstname=Ann&lastname=Smet&email=ann@example.org&secret=[0-9a-f]{40}$", Server.Requests.Last());
    }
}
