/*
 * Places the clickable and animated props of the appisode scenes: a title with its stamp,
 * per-scene props chosen by appisode and index, a balloon game, and the success or failure ending.
 * Sprite and Clickable are the building blocks: each object shows the sprite named like itself,
 * and Clickable adds a BoxCollider for taps.
 */
using NorsaRa.AvaAndTrix;
using UnityEngine;
using static Kit;

/// <summary>
/// The appisodes' scene animations, the balloon game and the click decorations, placed in their
/// scenes as a scene file would hold them.
/// </summary>
public static class Decorations
{
    private static GameObject Sprite(string name, Vector3 position, Transform parent = null, bool active = true)
    {
        var go = Obj(name, parent, active);
        // The position is local, so under a parent it is an offset from that parent; without a
        // parent it is a world position.
        go.transform.localPosition = position;
        go.Add<SpriteRenderer>().sprite = Host.Sprite(name);
        return go;
    }

    private static GameObject Clickable(string name, Vector3 position)
    {
        var go = Sprite(name, position);
        go.Add<BoxCollider>();
        return go;
    }

    public static void Title(int appisode)
    {
        var title = Clickable("Title", new Vector3(0, 3, 0));
        title.Add<MainMenuAnimations>("_stamp", Sprite("Title.Stamp", new Vector3(2, 0, 0), title.transform), "_title", title);
        // Only appisode 1 gets the logo, run by Exception_A1_S0 with a one-second duration and a
        // one-second delay.
        if (appisode == 1) Sprite("Logo", Vector3.zero).Add<Exception_A1_S0>("_duration", 1f, "_delay", 1f);
    }

    public static void Scene(int appisode, int index)
    {
        // The key matches AppisodeScenes.Xml, so 11 is A1_1 and 22 is A2_2. Scenes 12, 32 and any
        // other key get no props.
        switch (appisode * 10 + index)
        {
            case 11:
                Clickable("Flower", new Vector3(-6, 2, 0)).Add<SwayAnimation>("_intensity", 10f, "_speed", 1f, "_delay", 1f);
                var bell = Clickable("Bell", new Vector3(-6, -2, 0));
                bell.Add<PlaySoundOnClick>("_audioSource", bell.Add<AudioSource>(),
                    "_sounds", List(Silence("ding", 0.3f), Silence("dong", 0.6f), Silence("dang", 0.9f)));
                var sparkle = Clickable("Sparkle", new Vector3(6, 2, 0));
                sparkle.Add<PlayParticleOnClick>("_particle", Obj("Sparkle.Particles", sparkle.transform).Add<ParticleSystem>());
                Sprite("Rattle", new Vector3(6, -2, 0)).Add<Rattle>();
                break;
            case 21:
                Sprite("Bird", new Vector3(-8, 3, 0)).Add<ExceptionActorS4>("_targetPos", new Vector3(-4, 3, 0), "_time", 2f,
                    "_easetype", DG.Tweening.Ease.InOutSine);
                Sprite("Leaf", new Vector3(4, 4, 0)).Add<ExceptionActorS5>("_targetPosition", new Vector3(4, -2, 0),
                    "_targetRotation", new Vector3(0, 0, 90), "_time", 2f);
                break;
            case 22:
                Sprite("Branch", new Vector3(-6, 3, 0)).Add<ExceptionActorS6_1>("_punchRotation", new Vector3(0, 0, 15), "_duration", 1f);
                Sprite("Sky", Vector3.zero).Add<ExceptionActorS6_2>("_fadeInDuration", 1f, "_cameraSizeTarget", 4.5f);
                var arms = Obj("Arms");
                arms.Add<ExceptionScene6_rolling>("_leftArm", Obj("Arms.Left", arms.transform).transform, "_rightArm", Obj("Arms.Right", arms.transform).transform,
                    "_startValue", new Vector3(0, 0, -20), "_endValue", new Vector3(0, 0, 20), "_animationDuration", 1f);
                // One Balloon builds the prefab that InstantiateBalloon spawns. A second copy goes
                // under the owner, and SetParent with worldPositionStays false keeps its zero
                // local position, so it sits at the owner's (5, 0, 0).
                var owner = Obj("BalloonOwner");
                owner.transform.position = new Vector3(5, 0, 0);
                owner.Add<GyroscopeHandler>("_bounceForce", 200f);
                var prefab = Balloon();
                owner.Add<InstantiateBalloon>("_balloonPrefab", Host.MakePrefab(prefab));
                Balloon().transform.SetParent(owner.transform, false);
                break;
            case 31:
                var tree = Clickable("Tree", new Vector3(-6, 0, 0));
                tree.Add<ExceptionActorS2>("_dialogueBackground", Host.Sprite("tree bubble"), "_dialoguePosition", Obj("Tree.Text", tree.transform).transform,
                    "_dialogueText", List("Ik ben een boom.", "Ik groei heel traag."), "_dialogueAudio", List(Silence("tree 1", 1), Silence("tree 2", 1)),
                    "_hint", Obj("Tree.Hint", tree.transform));
                tree.Add<AudioSource>();
                break;
        }
    }

    /// <summary>A balloon: three clicks grow it, the fourth pops it into its three parts.</summary>
    private static GameObject Balloon()
    {
        var balloon = Clickable("Balloon", Vector3.zero);
        balloon.Add<AudioSource>().clip = Silence("pop", 0.3f);
        balloon.Add<Rigidbody>();
        balloon.Add<Inflate>();
        // The three parts are created inactive at the balloon's origin.
        for (int i = 1; i <= 3; i++) Sprite("SH06_Balloon_part-0" + i, Vector3.zero, balloon.transform, false);
        return balloon;
    }

    public static void Ending(int appisode, bool success)
    {
        var names = AppisodeScenes.Names(appisode);
        var end = Obj(success ? "Success" : "Failure");
        var load = end.Add<NorsaRa.AvaAndTrix.LoadScene>();
        // On success the button loads the intro (names[0]); on failure it retries the scene at
        // index AppisodeScenes.Experiment.
        Host.Wire(Button(success ? "End.Menu" : "End.Retry", end.transform, null).onClick, load, "Load",
            success ? names[0] : names[AppisodeScenes.Experiment]);
        // Only an appisode 1 success adds the two win frames, and only the first starts active.
        if (success && appisode == 1)
            end.Add<Exception_A1_Win>("_frame1", Sprite("Win.Frame1", Vector3.zero), "_frame2", Sprite("Win.Frame2", Vector3.zero, null, false));
    }
}
