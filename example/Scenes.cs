using UnityEngine;

/// <summary>The scenes of the build, registered with the host by name.</summary>
public static class Scenes
{
    public static void RegisterAll()
    {
        Host.RegisterScene(MainMenuScene.Name, MainMenuScene.Build);
        Host.RegisterScene(Episode4Scene.Name, Episode4Scene.Build);
        Host.RegisterScene(Episode5Scene.Name, Episode5Scene.Build);
        AppisodeScenes.Register();
    }
}
