/*
 * Exercises the item experiment of the three appisodes, and some scene behaviours, through the
 * test host. OpenExperiment opens an appisode, sets Player.Instance.ItemsCollected, then opens
 * that appisode's experiment scene, so the count is in place before the experiment loads. The
 * Start button must be clicked before drags take effect. SetCell uses reflection to overwrite one
 * cell in a static row array of an ItemCombinations class, which changes what a combination does
 * for the drags that follow. The later tests check tweens, taps and tilt in other scenes by
 * sampling positions, angles, colours and sounds after fixed run times.
 */
using System.Linq;
using NorsaRa.AvaAndTrix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ExperimentTests : AppisodeTest
{
    /// <summary>Opens the experiment with this many items collected on the way.</summary>
    private static void OpenExperiment(int appisode, int itemsCollected)
    {
        // The appisode is opened first so ItemsCollected can be set before the experiment scene
        // loads; 0.3 s lets that scene set up its items.
        Open(appisode);
        Player.Instance.ItemsCollected = itemsCollected;
        Open(appisode, AppisodeScenes.Experiment);
        Host.Run(0.3f);
    }

    private static void StartExperiment()
    {
        Assert.True(Click("Experiment.Start"));
        // 1.2 s covers the start transition, whose camera zoom and inventory slide-out the first
        // theory checks right after.
        Host.Run(1.2f);
    }

    /// <summary>
    /// The null-conditional returns null, not an exception, when the item object no longer exists,
    /// as after a combine.
    /// </summary>
    private static ExperimentItem Item(string name) => GameObject.Find(name)?.GetComponent<ExperimentItem>();

    /// <summary>
    /// Unlike Item, this throws if the slot object is missing.
    /// </summary>
    private static GameObject InSlot(string slot) => GameObject.Find(slot).GetComponent<ExperimentSlot>().GetItem();

    /// <summary>Sets a cell of a combination sheet's row, as a sheet with that cell would hold it.</summary>
    private static void SetCell(int appisode, string combination, string column, string value)
    {
        // Any appisode other than 1 or 2 uses the third sheet. Appisode 1's rows sit in a
        // non-public static field named data, the others' in _data.
        var type = appisode == 1 ? typeof(ItemCombinations_1) : appisode == 2 ? typeof(ItemCombinations_2) : typeof(ItemCombinations_3);
        var rows = (object[])type.GetField(appisode == 1 ? "data" : "_data", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        // Compares the trimmed Combination value, so padded keys still match; Single throws unless
        // exactly one row matches.
        var row = rows.Single(r => ((string)r.GetType().GetProperty("Combination").GetValue(r)).Trim() == combination);
        // The column is a property name such as Destroy, Description or Result. The value is
        // written into the row object in the static array, so later lookups see it.
        row.GetType().GetProperty(column).SetValue(row, value);
    }

    /// <summary>The placer keeps as many of its listed items as were collected; appisode 3 lists item 3 second.</summary>
    [Theory]
    [InlineData(1, 2)]
    [InlineData(2, 2)]
    [InlineData(3, 3)]
    public void OnlyCollectedItemsStayAndDraggingWaitsForTheStart(int appisode, int second)
    {
        OpenExperiment(appisode, 2);
        // With two items collected, item 1 and the second listed item stay, and gone names the
        // item left out. In appisodes 1 and 2, second is 2, so gone is 3; in appisode 3, second is
        // 3, so gone is 2. Slot gone - 1 stays visible as the empty slot.
        int gone = 5 - second;
        Assert.Null(GameObject.Find("Item" + gone));
        Assert.Null(GameObject.Find("Item4"));
        Assert.True(GameObject.Find("Slot" + (gone - 1)).GetComponent<SpriteRenderer>().enabled);
        Assert.True(Shown("Experiment.NotAllItems"));
        Assert.False(Shown("Experiment.AllItems"));
        Assert.Equal("Slot0", Item("Item1").Slot.name);
        Assert.Equal(0, GameObject.Find("Item1").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.False(Shown("Experiment.Retry"));

        var before = GameObject.Find("Item" + second).transform.position;
        int order = GameObject.Find("Item" + second).GetComponent<SpriteRenderer>().sortingOrder;
        // A drag before Start must change nothing: position and sorting order are compared after
        // 0.5 s.
        DragOnto("Item" + second, "Item1");
        Host.Run(0.5f);
        Assert.Equal(before, GameObject.Find("Item" + second).transform.position);
        Assert.Equal(order, GameObject.Find("Item" + second).GetComponent<SpriteRenderer>().sortingOrder);

        StartExperiment();
        Assert.False(Shown("Experiment.StartDialogue"));
        Assert.True(Shown("Experiment.Retry"));
        Assert.Equal(4f, Camera.main.orthographicSize, 2);
        Assert.Equal("SlideOut", State("Inventory"));
        Assert.Equal("button1", GameObject.Find("SoundManager").GetComponent<AudioSource>().clip.name);
        // After Start the same item is dragged onto the empty slot; it must report that slot and
        // line up with it on x.
        DragOnto("Item" + second, "Slot" + (gone - 1));
        Host.Run(0.3f);
        Assert.Equal("Slot" + (gone - 1), Item("Item" + second).Slot.name);
        Assert.Equal(GameObject.Find("Slot" + (gone - 1)).transform.position.x, GameObject.Find("Item" + second).transform.position.x, 2);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void CombiningFollowsTheSheetToANewItemThenTheSuccessSequence(int appisode)
    {
        OpenExperiment(appisode, 4);
        Assert.True(Shown("Experiment.AllItems"));
        StartExperiment();

        // Items 4 and 3 have no combination, so item 4 goes back to slot 3 and the log notes
        // nothing was found.
        DragOnto("Item4", "Item3");
        Host.Run(0.3f);
        Assert.Equal(GameObject.Find("Slot3").transform.position.x, GameObject.Find("Item4").transform.position.x, 2);
        Assert.Contains("nothing found", Host.Logs);

        // Item 2 onto item 1 makes item 5: item 1 is removed, item 5 takes slot 0, item 2 stays in
        // slot 1, and Donder gets the combine line and clip.
        DragOnto("Item2", "Item1");
        Host.Run(0.3f);
        Assert.Null(GameObject.Find("Item1"));
        Assert.Equal("Slot0", Item("Item5").Slot.name);
        Assert.Equal(GameObject.Find("Slot0").transform.position.x, GameObject.Find("Item5").transform.position.x, 2);
        Assert.Equal("Slot1", Item("Item2").Slot.name);
        Assert.Equal("Een nieuw ding!", GameObject.Find("Donder.Text").GetComponent<Text>().text);
        Assert.Equal(ExperimentScene.CombineClip, GameObject.Find("Donder").GetComponent<AudioSource>().clip.name);

        // Combining 2 with 5 starts the success sequence at once: frame 1 shows and item 5 is
        // hidden with no time run, then frame 2 shows at 0.6 s and frame 3 at 1.6 s.
        DragOnto("Item2", "Item5");
        var sequence = GameObject.Find("Sequence(Clone)").GetComponent<SpriteRenderer>();
        Assert.Equal("frame 1", sequence.sprite.name);
        Assert.False(Shown("Item5"));
        Host.Run(0.6f);
        Assert.Equal("frame 2", sequence.sprite.name);
        Host.Run(1f);
        Assert.Equal("frame 3", sequence.sprite.name);
        // At 6.6 s the experiment scene is still active; by 7.6 s the success scene is, with
        // restartExperiment saved as 1.
        Host.Run(5f);
        Assert.Equal(AppisodeScenes.Names(appisode)[AppisodeScenes.Experiment], SceneManager.GetActiveScene().name);
        Host.Run(1f);
        Assert.Equal(AppisodeScenes.Names(appisode)[AppisodeScenes.Success], SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("restartExperiment"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void SlotsHoldTheItemsTheDestroyRuleLeavesAndARedirectKeepsTheOrderOfItsRow(int appisode)
    {
        OpenExperiment(appisode, 4);
        StartExperiment();
        // With 1.2 set to destroy B and an empty description, item 2 goes and the new item 5 takes
        // slot 1, while item 1 keeps slot 0.
        SetCell(appisode, "1.2", "Destroy", "Destroy B");
        SetCell(appisode, "1.2", "Description", "");
        DragOnto("Item2", "Item1");
        Host.Run(0.3f);
        Assert.Null(GameObject.Find("Item2"));
        Assert.Equal("Slot1", Item("Item5").Slot.name);
        Assert.Equal(GameObject.Find("Item5"), InSlot("Slot1"));
        Assert.Equal(GameObject.Find("Item1"), InSlot("Slot0"));

        // "4.1" redirected to "2.3": item 4 takes 2's part, so Destroy A removes it.
        SetCell(appisode, "4.1", "Description", ">2.3");
        // Result 6 on 2.3 is what the redirected drag produces; item 6 lands in item 4's slot 3.
        SetCell(appisode, "2.3", "Result", "6");
        DragOnto("Item1", "Item4");
        Host.Run(0.3f);
        Assert.Null(GameObject.Find("Item4"));
        Assert.Equal("Slot3", Item("Item6").Slot.name);
        Assert.Equal(GameObject.Find("Item6"), InSlot("Slot3"));
        Assert.Equal(GameObject.Find("Item1"), InSlot("Slot0"));

        // Item 1 dropped on item 3 with "1.3" destroying A: item 1 goes, and its slot takes the new item.
        SetCell(appisode, "1.3", "Result", "6");
        SetCell(appisode, "1.3", "Destroy", "Destroy A");
        DragOnto("Item1", "Item3");
        Host.Run(0.3f);
        Assert.Null(GameObject.Find("Item1"));
        // InSlot returns the object, so checking its name confirms the new item is item 6; item 3
        // keeps slot 2.
        Assert.Equal("Item6", InSlot("Slot0").name);
        Assert.Equal(GameObject.Find("Item3"), InSlot("Slot2"));
    }

    [Fact]
    public void FailRowsMakeTheirItemOrLoadTheirFailureSceneAndRedirectsFollowTheirRow()
    {
        OpenExperiment(1, 4);
        StartExperiment();
        // In appisode 1's sheet, item 3 onto item 2 is a fail row that makes an item. Item 2 is
        // replaced by item 6 in slot 1, and 3.5 s later the experiment scene is still loaded.
        DragOnto("Item3", "Item2");
        Host.Run(0.2f);
        Assert.Null(GameObject.Find("Item2"));
        Assert.NotNull(GameObject.Find("Item6"));
        Assert.Equal(GameObject.Find("Slot1").transform.position.x, GameObject.Find("Item6").transform.position.x, 2);
        Host.Run(3.5f);
        Assert.Equal("A1_experiment", SceneManager.GetActiveScene().name);

        // Item 1 onto item 4 is a fail row with a scene: Donder shows the fail line at once and
        // A1_fail1 loads within 3.1 s.
        DragOnto("Item1", "Item4");
        Assert.Equal("Oei, kapot.", GameObject.Find("Donder.Text").GetComponent<Text>().text);
        Host.Run(3.1f);
        Assert.Equal("A1_fail1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AppisodeThreesTwoItemsCollectedByPlayFailTogetherAndRetryReturnsToTheExperiment()
    {
        Open(3);
        // Items 2 and 3 are collected by play, each with Drop(50) and a click on its inventory
        // slot. OpenExperiment is never called, so Start must be reachable after the second
        // collection.
        Drop(50);
        Host.Run(0.5f);
        Assert.True(Click("Inventory.2"));
        Host.Run(0.5f);
        Drop(50);
        Host.Run(0.5f);
        Assert.True(Click("Inventory.3"));
        Host.Run(0.5f);
        StartExperiment();
        // Item 3 onto item 1 fails to A3_fail1; Retry there leads back to the experiment after 0.5
        // s.
        DragOnto("Item3", "Item1");
        Assert.Equal("Oei, kapot.", DonderText);
        Host.Run(3.1f);
        Assert.Equal("A3_fail1", SceneManager.GetActiveScene().name);
        Assert.True(Click("End.Retry"));
        Host.Run(0.5f);
        Assert.Equal("A3_experiment", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SceneAnimationsRunTheirTweens()
    {
        SceneManager.LoadScene("A1_intro");
        Host.Run(1.5f);
        var logo = GameObject.Find("Logo");
        // At 1.5 s into the intro the logo is mid-tween: scale is just under 2 and alpha is
        // between 0.1 and 0.9.
        Assert.InRange(logo.transform.localScale.x, 1.8f, 2.01f);
        Assert.InRange(logo.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.9f);

        Open(2);
        Host.Run(2.1f);
        // After 2.1 s the bird and leaf tweens have finished at these exact positions, with the
        // leaf turned 90°.
        Assert.Equal(new Vector3(-4, 3, 0), GameObject.Find("Bird").transform.position);
        Assert.Equal(new Vector3(4, -2, 0), GameObject.Find("Leaf").transform.position);
        Assert.Equal(90f, GameObject.Find("Leaf").transform.eulerAngles.z, 1);

        Open(2, 2);
        var arm = GameObject.Find("Arms.Left").transform;
        Host.Run(0.96f);
        // The arm swings from about 20° at 0.96 s to about 340° a second later; eulerAngles
        // reports -20° as 340°.
        Assert.InRange(arm.eulerAngles.z, 19f, 20.01f);
        Host.Run(1f);
        Assert.InRange(arm.eulerAngles.z, 339.99f, 341f);
        Assert.Equal(1f, GameObject.Find("Sky").GetComponent<SpriteRenderer>().color.a, 2);
        Assert.Equal(4.5f, Camera.main.orthographicSize, 2);
        var branch = GameObject.Find("Branch").transform;
        // Samples 40 frames and needs one angle strictly between 1° and 16°, so the branch has to
        // sway without any single frame being pinned down.
        var angles = Enumerable.Range(0, 40).Select(_ => { Host.Step(); return branch.localEulerAngles.z; }).ToList();
        Assert.Contains(angles, z => z > 1 && z < 16);
    }

    [Fact]
    public void TalkingTreeCyclesItsLinesAndTheWinScreenCrossfades()
    {
        Open(3);
        Host.Run(3.3f);
        Assert.True(Tap("Tree"));
        Assert.Equal("Ik ben een\nboom.", Bubble);
        Assert.False(Shown("Tree.Hint"));
        // After a second tap the hint stays hidden at 1.8 s and shows by 2 s; the third tap shows
        // the next line, so taps cycle through the lines.
        Assert.True(Tap("Tree"));
        Host.Run(1.8f);
        Assert.False(Shown("Tree.Hint"));
        Host.Run(0.2f);
        Assert.True(Shown("Tree.Hint"));
        Assert.True(Tap("Tree"));
        Assert.Equal("Ik groei\nheel\ntraag.", Bubble);

        SceneManager.LoadScene("A1_succes");
        // The win screen switches to frame 2 between 9.8 s and 10.3 s, with frame 1 fully faded
        // out and frame 2 fully in.
        Host.Run(9.8f);
        Assert.False(Shown("Win.Frame2"));
        Host.Run(0.5f);
        Assert.True(Shown("Win.Frame2"));
        Assert.Equal(0f, GameObject.Find("Win.Frame1").GetComponent<SpriteRenderer>().color.a, 2);
        Assert.Equal(1f, GameObject.Find("Win.Frame2").GetComponent<SpriteRenderer>().color.a, 2);
    }

    [Fact]
    public void BalloonGrowsThreeTimesPopsOnTheFourthAndTiltMovesIt()
    {
        Open(2, 2);
        var balloon = GameObject.Find("Balloon");
        // Each of the first three taps adds 0.3 to the scale, starting from 1, checked 1.1 s after
        // the tap.
        foreach (var size in new[] { 1.3f, 1.6f, 1.9f })
        {
            Assert.True(Tap("Balloon"));
            Host.Run(1.1f);
            Assert.Equal(size, balloon.transform.localScale.x, 2);
        }
        // A full sideways tilt should carry the balloon past x 5.5 in 0.5 s and set gravity's x to
        // 9.81, one g; the tilt is reset to zero before the pop.
        Host.Acceleration(new Vector3(1, 0, 0));
        Host.Run(0.5f);
        Assert.True(balloon.transform.position.x > 5.5f);
        Assert.Equal(9.81f, Physics.gravity.x, 2);
        Host.Acceleration(Vector3.zero);

        // The fourth tap pops the balloon: the renderer goes off, a balloon part shows and a sound
        // plays. 0.6 s later the object is destroyed, which Unity's overloaded bool reports as
        // false.
        Assert.True(Tap("Balloon"));
        Assert.False(balloon.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Shown("SH06_Balloon_part-01"));
        Assert.True(balloon.GetComponent<AudioSource>().isPlaying);
        Host.Run(0.6f);
        Assert.False(balloon);
        // Single requires exactly one replacement under BalloonOwner, at scale 1 and x 5; it must
        // also pop on its own fourth tap.
        var next = GameObject.Find("BalloonOwner").GetComponentsInChildren<Inflate>().Single();
        Assert.Equal(Vector3.one, next.transform.localScale);
        Assert.Equal(new Vector3(5, 0, 0), next.transform.position);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Tap("Balloon(Clone)"));
            Host.Run(1.1f);
        }
        Assert.True(Tap("Balloon(Clone)"));
        Assert.True(next.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ClickDecorationsPlayTheirParticleSoundsSwayAndStamp()
    {
        Open(1);
        var particle = GameObject.Find("Sparkle.Particles").GetComponent<ParticleSystem>();
        Assert.False(particle.isPlaying);
        Assert.True(Tap("Sparkle"));
        Assert.True(particle.isPlaying);

        var bell = GameObject.Find("Bell").GetComponent<AudioSource>();
        // Three taps play three clips, expected to last 0.6, 0.9 and 0.3 s in turn; each must
        // still play 0.1 s before its end and be stopped 0.1 s after.
        foreach (var length in new[] { 0.6f, 0.9f, 0.3f })
        {
            Assert.True(Tap("Bell"));
            Host.Run(length - 0.1f);
            Assert.True(bell.isPlaying);
            Host.Run(0.2f);
            Assert.False(bell.isPlaying);
        }

        var flower = GameObject.Find("Flower").transform;
        Assert.True(Tap("Flower"));
        Host.Run(0.25f);
        Assert.InRange(flower.localEulerAngles.z, 1f, 25f);
        var rattle = GameObject.Find("Rattle").transform;
        var angles = Enumerable.Range(0, 60).Select(_ => { Host.Step(); return rattle.localEulerAngles; }).ToList();
        Assert.True(angles.Distinct().Count() > 1);
        // Shaken anew every frame, it stays within the shake's 3 degrees of its rest.
        Assert.All(angles.SelectMany(a => new[] { a.x, a.y, a.z }), a => Assert.InRange((a % 360 + 540) % 360 - 180, -3f, 3f));

        SceneManager.LoadScene("A1_intro");
        Host.Step();
        var stamp = GameObject.Find("Title.Stamp").transform;
        // Tapping the title stamps it: at 0.5 s the stamp is at scale 0 and turned 120°, and by
        // 1.05 s it is at full scale with no turn.
        Assert.True(Tap("Title"));
        Host.Run(0.5f);
        Assert.Equal(0f, stamp.localScale.x, 2);
        Assert.Equal(120f, stamp.eulerAngles.z, 0);
        Host.Run(0.55f);
        Assert.Equal(1f, stamp.localScale.x, 2);
        Assert.Equal(0f, stamp.eulerAngles.z % 360, 0);
    }
}
