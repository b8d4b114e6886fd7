using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A test that starts in the example's MainMenu scene, with the server stand-in up.</summary>
public abstract class LauncherTest : ServerTest
{
    protected LauncherTest()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(MainMenuScene.Name);
        Host.Run(1f);
    }

    protected static bool Shown(string name) => GameObject.Find(name) != null;

    protected static bool Click(string name)
    {
        var go = GameObject.Find(name);
        Assert.True(go != null, name + " is not shown");
        return Host.Click(go.GetComponent<Button>());
    }

    /// <summary>The scene prefab a game master holds now.</summary>
    protected static string Scene => GameObject.Find("SceneContainer").transform.GetChild(0).name;

    protected static string State(string name) => GameObject.Find(name).GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;

    /// <summary>Presses and releases a clickable object; false when it takes no tap.</summary>
    protected static bool Tap(string name)
    {
        var go = GameObject.Find(name);
        if (go == null || !Host.Press(go)) return false;
        Host.Step();
        Host.Release();
        return true;
    }

    protected static void Type(string name, string text) => GameObject.Find(name).GetComponent<InputField>().text = text;

    /// <summary>Gives the episode its unlocked state directly, behind the licence check, and shows the list again.</summary>
    protected static Episode Unlock(string id, Episode.EpisodeState state = Episode.EpisodeState.DownloadNeeded)
    {
        var episode = EpisodeManager.Instance.GetEpisode(id);
        episode.State = state;
        SceneManager.LoadScene(MainMenuScene.Name);
        Host.Run(1f);
        return episode;
    }
}
