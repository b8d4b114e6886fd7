using System.Linq;
using NorsaRa.AvaAndTrix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A test in the example's appisode scenes, entered from the launcher's menu.</summary>
public abstract class AppisodeTest : LauncherTest
{
    /// <summary>Starts the appisode at its intro, as the launcher does, then goes to the scene.</summary>
    protected static void Open(int appisode, int index = 1)
    {
        if (GUIFunctions.Instance == null)
        {
            SceneManager.LoadScene(AppisodeScenes.Names(appisode)[0]);
            Host.Step();
        }
        SceneManager.LoadScene(AppisodeScenes.Names(appisode)[index]);
        Host.Step();
    }

    protected static string Bubble => Object.FindObjectsOfType<DialogueText>().Select(b => b.GetComponentsInChildren<Text>()[0].text).LastOrDefault();

    protected static string DonderText => GameObject.Find("Donder.Text")?.GetComponent<Text>().text;

    protected static AudioSource DialogueAudio => GameObject.Find("DialogueManager").GetComponent<AudioSource>();

    /// <summary>Drags the scene's item to a screen height and lets go.</summary>
    protected static void Drop(float screenY)
    {
        Assert.True(Host.Press(GameObject.Find("Item")));
        Host.Step();
        Host.Pointer(new Vector3(Input.mousePosition.x, screenY, 0));
        Host.Step();
        Host.Release();
    }

    /// <summary>Drags one object onto another by moving the pointer the screen distance between them.</summary>
    protected static void DragOnto(string dragged, string target)
    {
        var from = GameObject.Find(dragged).transform.position;
        var to = GameObject.Find(target).transform.position;
        float pixelsPerUnit = UnityEngine.Screen.height / (2 * Camera.main.orthographicSize);
        Assert.True(Host.Press(GameObject.Find(dragged)));
        Host.Step();
        Host.Pointer(Input.mousePosition + new Vector3(to.x - from.x, to.y - from.y, 0) * pixelsPerUnit);
        Host.Step();
        Host.Release();
        Host.Step();
    }
}
