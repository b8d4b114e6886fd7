/*
 * Builds the launcher scene: an episode manager, an event system, a theme-music object with a
 * 300-second silent clip, and one canvas holding all views. Each view is made by View with Show
 * and Hide clips and is filled with its fields and buttons, whose handlers are methods of the view
 * itself. The episode list and the info view each get one child per id in Episodes, in that order.
 * UIManager is added to the canvas last, after every view exists, and gets the boot screen.
 */
using System.Collections.Generic;
using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Kit;

/// <summary>The launcher's scene: the episode manager, the theme music and every view on one canvas.</summary>
public static class MainMenuScene
{
    public const string Name = "MainMenu";

    /// <summary>The entries of the episode list, as the server stand-in's episodes.json lists them.</summary>
    public static readonly string[] Episodes = { "appisode1", "appisode2", "appisode3", "episode4", "episode5" };

    /// <summary>The entry that asks for a free-user registration before it opens.</summary>
    public const string RegisterEpisode = "episode4";

    public static void Build()
    {
        Obj("EpisodeManager").Add<EpisodeManager>();
        Obj("EventSystem").Add<EventSystem>();
        var theme = Obj("ThemeMusic").Add<ThemeMusic>();
        // Both settings go on the AudioSource read back from the ThemeMusic object.
        theme.GetComponent<AudioSource>().clip = Silence("theme", 300);
        theme.GetComponent<AudioSource>().playOnAwake = true;

        var canvas = Ui("Canvas");
        canvas.Add<Canvas>();

        var boot = View<UIView>(canvas, "BootScreen");

        var episodesView = View<UIEpisodesView>(canvas, "EpisodesView");
        var entries = new List<UIEpisode>();
        // One list entry per id, in the order of Episodes.
        foreach (var id in Episodes) entries.Add(Entry(episodesView.transform, id));
        episodesView.Set("_episodes", entries,
            "_quitButton", Button("Episodes.Quit", episodesView.transform, episodesView.ExitButtonPressed).gameObject,
            "_scrollRect", Ui("Episodes.Scroll", episodesView.transform).Add<ScrollRect>());
        Button("Episodes.Code", episodesView.transform, episodesView.CodePressed);
        Button("Episodes.TeacherInfo", episodesView.transform, episodesView.TeacherInfoPressed);

        var infoView = View<UIEpisodeInfoView>(canvas, "EpisodeInfoView");
        var infos = new List<UIEpisodeInfo>();
        foreach (var id in Episodes)
        {
            // Each info panel starts inactive and has its own Show clip.
            var go = Ui("Info." + id, infoView.transform, false);
            Animate(go, Clip("Show", 0.3f));
            // Every info shares the one ThemeMusic, while its preview sound uses its own
            // AudioSource with a 3-second silent clip.
            var info = go.Add<UIEpisodeInfo>("_episodeId", id, "_themeMusic", theme,
                "_source", go.Add<AudioSource>(), "_progressSlider", Ui("Info." + id + ".Progress", go.transform).Add<Slider>());
            info.GetComponent<AudioSource>().clip = Silence("info " + id, 3);
            // The play button is made after the info exists, because its handler is
            // info.PlayClicked.
            info.Set("_playButton", Button("Info." + id + ".Play", go.transform, info.PlayClicked).gameObject);
            infos.Add(info);
        }
        infoView.Set("_episodes", infos);
        Button("EpisodeInfo.Back", infoView.transform, infoView.BackPressed);
        Button("EpisodeInfo.Code", infoView.transform, infoView.CodePressed);

        var teacher = View<UIEpisodeTeacherInfoView>(canvas, "TeacherInfoView");
        teacher.Set("_scrollview", Ui("TeacherInfo.Text", teacher.transform).Add<ScrollRect>(),
            "_scrollbar", Ui("TeacherInfo.Scrollbar", teacher.transform).Add<Slider>());
        Button("TeacherInfo.Back", teacher.transform, teacher.BackPressed);
        Button("TeacherInfo.Website", teacher.transform, teacher.WebsiteClicked);

        var choice = View<UICodeChoiceView>(canvas, "CodeChoiceView");
        choice.Set("_backButton", Button("CodeChoice.Back", choice.transform, choice.BackPressed).gameObject);
        Button("CodeChoice.Code", choice.transform, choice.CodePressed);
        Button("CodeChoice.QR", choice.transform, choice.QRPressed);
        Button("CodeChoice.Sound", choice.transform, choice.SoundPressed);

        var enter = View<UIEnterCodeView>(canvas, "EnterCodeView");
        enter.Set("_inputText", Text<InputField>("EnterCode.Input", enter.transform));
        Button("EnterCode.Back", enter.transform, enter.BackPressed);
        Button("EnterCode.Ok", enter.transform, enter.OkPressed);

        var scan = View<UIScanQRView>(canvas, "ScanQRView");
        Button("ScanQR.Back", scan.transform, scan.BackPressed);

        View<UICorrectCodeView>(canvas, "CorrectCodeView");
        View<UIWrongCodeView>(canvas, "WrongCodeView");
        View<UILoadingScreen>(canvas, "LoadingScreen");

        var popup = View<UIPopupView>(canvas, "PopupView");
        popup.Set("_message", Text<Text>("Popup.Message", popup.transform));
        Button("Popup.Ok", popup.transform, popup.OkClicked);

        View<UITransitionView>(canvas, "TransitionView").Set("_themeMusic", theme);

        var register = View<UIRegisterView>(canvas, "RegisterView");
        register.Set("_firstname", Text<InputField>("Register.Firstname", register.transform),
            "_lastname", Text<InputField>("Register.Lastname", register.transform),
            "_email", Text<InputField>("Register.Email", register.transform),
            "_school", Text<InputField>("Register.School", register.transform),
            "_optin", Ui("Register.Optin", register.transform).Add<Toggle>(),
            "_error", Text<Text>("Register.Error", register.transform, false));
        Button("Register.Back", register.transform, register.BackPressed);
        Button("Register.Terms", register.transform, register.TermsOfUsePressed);
        Button("Register.Privacy", register.transform, register.PrivacyPressed);
        Button("Register.Start", register.transform, register.StartEpisodePressed);

        // Added last, when the canvas is active and all views are already children of it.
        canvas.Add<UIManager>("_bootScreen", boot);
    }

    /// <summary>A view with an Animator whose Show and Hide clips take 0.3 s.</summary>
    private static T View<T>(GameObject canvas, string name) where T : UIView
    {
        // The view type and the Animator go on the same child of the canvas.
        var go = Ui(name, canvas.transform);
        var view = go.Add<T>();
        Animate(go, Clip("Show", 0.3f), Clip("Hide", 0.3f));
        return view;
    }

    private static UIEpisode Entry(Transform list, string id)
    {
        var go = Ui(id, list);
        // Only the id equal to RegisterEpisode gets a UIEpisodeRegister; every other id gets a
        // plain UIEpisode.
        UIEpisode entry = id == RegisterEpisode ? go.Add<UIEpisodeRegister>() : go.Add<UIEpisode>();
        var downloading = Ui(id + ".Downloading", go.transform);
        // The downloading object gets a UIRotate with an angle of -180 on z.
        downloading.Add<UIRotate>("_angle", new Vector3(0, 0, -180));
        // _downloadButton takes the button's GameObject, while _openButton takes the Button
        // component itself.
        entry.Set("_episodeId", id,
            "_downloadButton", Button(id + ".Download", go.transform, entry.DownloadPressed).gameObject,
            "_openButton", Button(id + ".Open", go.transform, entry.OpenPressed),
            "_locked", Ui(id + ".Locked", go.transform),
            "_downloading", downloading);
        Button(id + ".Info", go.transform, entry.InfoPressed);
        return entry;
    }
}
