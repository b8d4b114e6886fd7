/*
 * Tests single components in throwaway scenes built through EngineTest.Load. After Load, Awake and
 * OnEnable have already run, while Start waits for the first Host.Step, and the tests place their
 * checks around that split. Results are read back from transforms, audio sources and object
 * liveness, and, for the spreadsheet assets, by reflection.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : EngineTest
{
    [Fact]
    public void ActionOnEventFiresEachLifecycleEvent()
    {
        var fired = new List<string>();
        ActionOnEvent actions = null;
        Load(() =>
        {
            actions = new GameObject("Actions").AddComponent<ActionOnEvent>();
            Host.Wire(actions.OnAwakeEvent, () => fired.Add("Awake"));
            Host.Wire(actions.OnEnableEvent, () => fired.Add("OnEnable"));
            Host.Wire(actions.OnStartEvent, () => fired.Add("Start"));
            Host.Wire(actions.OnDisableEvent, () => fired.Add("OnDisable"));
            Host.Wire(actions.OnDestroyEvent, () => fired.Add("OnDestroy"));
        });
        // Start comes only with the first step. The object is disabled before it is destroyed, so
        // OnDisable fires ahead of OnDestroy, and the Destroy takes effect by the next step.
        Assert.Equal(new[] { "Awake", "OnEnable" }, fired);
        Host.Step();
        actions.gameObject.SetActive(false);
        Object.Destroy(actions.gameObject);
        Host.Step();
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "OnDisable", "OnDestroy" }, fired);
    }

    [Fact]
    public void ActivateObjectAndDisableOnPlaySwitchTheirTargets()
    {
        GameObject target = null, self = null, external = null;
        Load(() =>
        {
            target = new GameObject("Target");
            target.SetActive(false);
            Host.Set(new GameObject("Activator").AddComponent<ActivateObject>(), "_targetObject", target);
            self = new GameObject("Self");
            self.AddComponent<DisableOnPlay>();
            external = new GameObject("External");
            // Host.Set returns its target, so one chain sets both fields of this second
            // DisableOnPlay.
            Host.Set(Host.Set(new GameObject("Switch").AddComponent<DisableOnPlay>(), "external", external), "StateToSet", false);
        });
        // Both DisableOnPlay objects have switched their objects off during the load. The target
        // stays off until ActivateObject turns it on at the first step.
        Assert.False(self.activeSelf);
        Assert.False(external.activeSelf);
        Assert.False(target.activeSelf);
        Host.Step();
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void CheatPanelLosesItsChildrenOutsideTheEditor()
    {
        GameObject panel = null;
        Load(() =>
        {
            panel = new GameObject("CheatPanel", typeof(RectTransform));
            panel.AddComponent<CheatPanelController>();
            new GameObject("Skip", typeof(RectTransform)).transform.SetParent(panel.transform);
            new GameObject("Win", typeof(RectTransform)).transform.SetParent(panel.transform);
        });
        Host.Step();
        // After one step the panel has lost both children. The panel itself still exists, which
        // Unity's bool conversion of the object shows.
        Assert.Equal(0, panel.transform.childCount);
        Assert.True(panel);
    }

    [Fact]
    public void MoveAndScaleOnActivateEaseToTheirTargetsAfterTheDelay()
    {
        Transform mover = null, scaler = null;
        Load(() =>
        {
            var move = new GameObject("Mover").AddComponent<MoveOnActivate>();
            Host.Set(Host.Set(move, "_targetPosition", new Vector3(10, 0, 0)), "_easeType", Ease.InOutSine);
            var scale = new GameObject("Scaler").AddComponent<ScaleOnActivate>();
            Host.Set(scale, "_targetScale", new Vector3(2, 2, 2));
            mover = move.transform;
            scaler = scale.transform;
        });
        // Nothing has moved at 0.9 s, before the delay is up. At 1.25 s both objects are part way,
        // and by 2.25 s they sit exactly on their targets.
        Host.Run(0.9f);
        Assert.Equal(0, mover.position.x);
        Host.Run(0.35f);
        Assert.InRange(mover.position.x, 0.5f, 2.5f);
        Assert.InRange(scaler.localScale.x, 1.2f, 1.7f);
        Host.Run(1f);
        Assert.Equal(new Vector3(10, 0, 0), mover.position);
        Assert.Equal(new Vector3(2, 2, 2), scaler.localScale);
    }

    [Fact]
    public void PlayAnimationAndNotifyRunsTheCallbackOnTheAnimationEvent()
    {
        PlayAnimationAndNotify player = null;
        Load(() =>
        {
            var go = new GameObject("Vault");
            // The clip is 1 s long and fires AnimationComplete at 0.5 s, so the callback has not
            // run at 0.4 s and has run once at 0.6 s.
            go.AddComponent<Animator>().runtimeAnimatorController = Host.Controller(Host.Clip("Open", 1f, (0.5f, "AnimationComplete")));
            player = go.AddComponent<PlayAnimationAndNotify>();
        });
        int calls = 0;
        player.PlayAnimation("Open", () => calls++);
        Host.Run(0.4f);
        Assert.Equal(0, calls);
        Host.Run(0.2f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void ThemeMusicFadesOutToTheLevelAndBackIn()
    {
        ThemeMusic music = null;
        Load(() => music = new GameObject("Theme").AddComponent<ThemeMusic>());
        var source = music.GetComponent<AudioSource>();
        // FadeOut eases down to the given level, 0.2 here, rather than to silence. The volume is
        // part way after five frames and at 0.2 after a further second, and FadeIn then brings it
        // back to at least full volume.
        music.FadeOut(0.2f);
        Host.Step(5);
        Assert.InRange(source.volume, 0.5f, 0.9f);
        Host.Run(1f);
        Assert.Equal(0.2f, source.volume, 3);
        music.FadeIn();
        Host.Run(1f);
        Assert.True(source.volume >= 1f);
    }

    [Fact]
    public void ButtonSoundPlaysTheClipOnAnObjectRemovedAfterItsLength()
    {
        Button button = null;
        Load(() =>
        {
            button = new GameObject("Button").AddComponent<Button>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            // 22050 samples at 44100 Hz make a half-second clip, so the ButtonClick object playing
            // it is gone by 0.6 s.
            Host.Set(button.gameObject.AddComponent<UIButtonSound>(), "_sound", AudioClip.Create("click", 22050, 1, 44100, false));
        });
        Assert.True(Host.Click(button));
        var sound = GameObject.Find("ButtonClick");
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("click", sound.GetComponent<AudioSource>().clip.name);
        Host.Run(0.6f);
        Assert.False(sound);
    }

    [Fact]
    public void RotateTurnsItsDegreesPerSecond()
    {
        Transform spinner = null;
        Load(() => spinner = new GameObject("Spinner").Add<RalviTra.IxneRia.UI.UIRotate>("_angle", new Vector3(0, 0, 90)).transform);
        // At 90 degrees a second, 0.5 s turns the spinner 45 degrees about z.
        Host.Run(0.5f);
        Assert.Equal(45f, spinner.localEulerAngles.z, 1);
    }

    [Fact]
    public void SpreadsheetAssetsStartEmptyAndRowsKeepTheirValues()
    {
        foreach (var sheet in new[] { typeof(Dialogen), typeof(Dialogen_1), typeof(Dialogen_2), typeof(Donder), typeof(Donder_1),
                     typeof(Donder_2), typeof(Combinations_1), typeof(Combinations_2), typeof(Animations) })
        {
            // The generic ScriptableObject.CreateInstance is called through reflection for each
            // sheet type, and each new asset's dataArray must be an empty array, not null.
            var create = typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(sheet);
            var asset = create.Invoke(null, null);
            var rows = (System.Array)sheet.GetField("dataArray").GetValue(asset);
            Assert.NotNull(rows);
            Assert.Empty(rows);
            var row = System.Activator.CreateInstance(rows.GetType().GetElementType());
            foreach (var property in row.GetType().GetProperties())
            {
                // Each row property gets an int 7 or a string. It must land in the private field
                // named like the property with a lower-case first letter, for example Timestamp
                // into timestamp, and read back unchanged.
                object value = property.PropertyType == typeof(int) ? 7 : "cell " + property.Name;
                property.SetValue(row, value);
                var field = row.GetType().GetField(char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1),
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                Assert.Equal(value, field.GetValue(row));
                Assert.Equal(value, property.GetValue(row));
            }
        }
    }
}
