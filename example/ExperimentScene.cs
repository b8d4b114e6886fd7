/*
 * Builds an appisode's experiment scene, and the number chosen decides which variant it is: 1, 2,
 * or any other value for the third kind. A table holds four slots, each with an item above it, and
 * a placer gets the items. Two more items become prefabs for combination results, next to a
 * three-frame PNG sequence. The same Rows fill the combination component's sheet, whose type
 * depends on the appisode, and the matching experiment-scene component then gets the shared start,
 * restart and retry UI plus its own objects.
 */
using System.Collections.Generic;
using System.Linq;
using NorsaRa.AvaAndTrix;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// An appisode's experiment: four slots with the collected items, the item placer, the combination
/// sheet with rows of each kind, the item prefabs, a frame sequence, and the start screen.
/// </summary>
public static class ExperimentScene
{
    /// <summary>
    /// This text is the Bla cell of the first row.
    /// </summary>
    public const string CombineClip = "donder combine";

    /// <summary>Combination, Description, Action, Result, Destroy, Donder, Bla.</summary>
    public static readonly string[][] Rows =
    {
        new[] { "1.2", "ballon en touw", "", "5", "Destroy A", "Een nieuw ding!", CombineClip },
        new[] { "5.2", "ballon aan touw", "png sequence", "succes", "Destroy Both", "Het vliegt!", "" },
        new[] { "1.3 ", "ballon en stok", "", "fail 1", "", "Oei, kapot.", "" },
        new[] { "2.3", "touw en stok", "", "6 fail", "Destroy A", "", "" },
        new[] { "4.1", ">1.3", "", "", "", "", "" },
    };

    /// <summary>
    /// Maps the seven columns by position onto field name, value pairs; a row with fewer than seven
    /// cells throws IndexOutOfRangeException.
    /// </summary>
    private static object[] Cells(string[] row) => new object[] { "Combination", row[0], "Description", row[1], "Action", row[2],
        "Result", row[3], "Destroy", row[4], "Donder", row[5], "Bla", row[6] };

    /// <summary>An item on the table: a sprite whose collider is deeper than a slot's, so a ray meets the item first.</summary>
    private static GameObject Item(int number, Vector3 position, Transform parent)
    {
        var go = Obj("Item" + number, parent);
        // An item sits at z -0.5 with z scale 0.5, so its unit box collider spans z -0.75 to
        // -0.25. A slot at z 0 with z scale 0.1 spans -0.05 to 0.05.
        go.transform.position = new Vector3(position.x, position.y, -0.5f);
        go.transform.localScale = new Vector3(1, 1, 0.5f);
        // The sprite is looked up as "item" plus the number, for example item5.
        go.Add<SpriteRenderer>().sprite = Host.Sprite("item" + number);
        go.Add<BoxCollider>();
        var item = go.Add<ExperimentItem>();
        item.ItemNum = number;
        item.Name = "Item" + number;
        return go;
    }

    public static void Build(int appisode)
    {
        var table = Obj("Table");
        var slots = new List<ExperimentSlot>();
        for (int i = 0; i < 4; i++)
        {
            var slot = Obj("Slot" + i, table.transform);
            // Slots sit at x = -3, -1, 1 and 3, and each gets its index as sortingOrder.
            slot.transform.position = new Vector3(-3 + 2 * i, 0, 0);
            slot.transform.localScale = new Vector3(1.5f, 1.5f, 0.1f);
            slot.Add<SpriteRenderer>();
            slot.Add<BoxCollider>();
            slots.Add(slot.Add<ExperimentSlot>("sortingOrder", i));
        }
        // Items 1 to 4 take the positions of slots 0 to 3, shifted to their own z by Item.
        var items = Enumerable.Range(1, 4).Select(n => Item(n, slots[n - 1].transform.position, table.transform)).ToList();
        var windows = new[] { Ui("Experiment.NotAllItems"), Ui("Experiment.AllItems") };
        // Appisode 3's placer lists item 3 second, so the two items its scenes give fail together ("1.3").
        var listed = appisode == 3 ? List(items[0], items[2], items[1], items[3]) : items;
        Obj("Placer").Add<ExperimentItemPlacer>("_items", listed, "_notAllItemWindow", windows[0], "_allItemsWindow", windows[1]);

        // Items 5 and 6 are built at the origin with no parent and kept only as prefabs; 5 and 6
        // are the numbers in the Result column.
        var directory = new[] { 5, 6 }.Select(n => Host.MakePrefab(Item(n, Vector3.zero, null)).GetComponent<ExperimentItem>()).ToList();
        var sequence = Obj("Sequence");
        sequence.Add<SpriteRenderer>();
        // SequenceName "5.2" equals the Combination cell of the row whose Action is "png
        // sequence", and each of the three frames lasts 1.5.
        var png = sequence.Add<PNGSequence>("_frames", List(Host.Sprite("frame 1"), Host.Sprite("frame 2"), Host.Sprite("frame 3")));
        png.SequenceName = "5.2";
        png._frameTime = 1.5f;
        Host.MakePrefab(sequence);

        var combinations = Obj("Combinations");
        var names = AppisodeScenes.Names(appisode);
        // The two end-scene lists line up by index: "succes" with the Success scene name and "fail
        // 1" with the Failure scene name, and these strings appear in the Result column.
        object[] fields = { "_itemDirectory", directory, "_PNGSeqDirectory", List(png), "_endscenesXML", List("succes", "fail 1"),
            "_endscenesUnity", List(names[AppisodeScenes.Success], names[AppisodeScenes.Failure]) };
        // Appisodes 1 and 2 fill a _combinationSheet of their own sheet type, while any other
        // number fills _animSheet with Animations rows. All three get the same shared fields and
        // Rows.
        switch (appisode)
        {
            case 1: combinations.Add<ItemCombinations_1>(fields).Set("_combinationSheet", Asset<Combinations_1>("Combinations_1", "dataArray",
                    Rows.Select(r => AppisodeScenes.Row<Combinations_1Data>(Cells(r))).ToArray())); break;
            case 2: combinations.Add<ItemCombinations_2>(fields).Set("_combinationSheet", Asset<Combinations_2>("Combinations_2", "dataArray",
                    Rows.Select(r => AppisodeScenes.Row<Combinations_2Data>(Cells(r))).ToArray())); break;
            default: combinations.Add<ItemCombinations_3>(fields).Set("_animSheet", Asset<Animations>("Animations", "dataArray",
                    Rows.Select(r => AppisodeScenes.Row<AnimationsData>(Cells(r))).ToArray())); break;
        }

        var start = Ui("Experiment.StartDialogue");
        var restart = Ui("Experiment.Restart");
        var restartTarget = Obj("Experiment.RestartTarget");
        // The restart target sits at (6, 4) at half scale and is passed as RestartButtonPos2.
        restartTarget.transform.position = new Vector3(6, 4, 0);
        restartTarget.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        var retry = Ui("Experiment.Retry");
        // The retry button loads this appisode's Experiment scene by name through a LoadScene
        // component on the retry object.
        Host.Wire(Button("Experiment.RetryButton", retry.transform, null).onClick, retry.Add<NorsaRa.AvaAndTrix.LoadScene>(), "Load", names[AppisodeScenes.Experiment]);
        // All three scene variants share these fields; each case below adds its own.
        object[] common = { "_startDialogue", start, "RestartButton", restart, "RestartButtonPos2", restartTarget, "_retryButton", retry };
        var sceneGo = Obj("ExperimentScene");
        switch (appisode)
        {
            case 1:
                var donder = Obj("Experiment.Donder");
                donder.Add<SpriteRenderer>();
                var clouds = Obj("Experiment.Clouds");
                clouds.Add<SpriteRenderer>();
                // Variant 1 works on the table, clouds and Donder, with a zoom target of 4 and a
                // table scale of 1.2.
                var scene1 = sceneGo.Add<ExceptionExperimentScene1>(common).Set("_table", table, "_wolken", clouds, "_donder", donder,
                    "_experimentContainer", Obj("Experiment.Container"), "_cameraZoomTarget", 4f, "_tableScaleTarget", new Vector3(1.2f, 1.2f, 1));
                Button("Experiment.Start", start.transform, scene1.StartExperiment);
                break;
            case 2:
                var left = Obj("Experiment.Left");
                var right = Obj("Experiment.Right");
                var trix = Obj("Experiment.Trix");
                // Only the four slot renderers are passed, because the name filter leaves out the
                // items, which sit under the same table.
                var scene2 = sceneGo.Add<ExceptionExperimentScene2>(common).Set("_leftObject", left, "_rightObject", right,
                    "_leftObjPosition", new Vector3(-6, 0, 0), "_rightObjPosition", new Vector3(6, 0, 0), "_trix", trix,
                    "_trixTargetPosition", new Vector3(5, -3, 0), "_trixTargetScale", new Vector3(0.5f, 0.5f, 1), "_cameraZoomTarget", 4f,
                    "_experimentObjects", table.GetComponentsInChildren<SpriteRenderer>().Where(r => r.name.StartsWith("Slot")).ToList());
                Button("Experiment.Start", start.transform, scene2.StartExperiment);
                break;
            default:
                var trees = Obj("Experiment.Trees");
                trees.Add<SpriteRenderer>();
                // Any appisode other than 1 or 2 gets the trees variant, which moves the camera by
                // one unit in y.
                var scene3 = sceneGo.Add<ExceptionExperimentScene>(common).Set("_trees", trees, "_cameraZoomTarget", 4f,
                    "_cameraMoveAmount", new Vector3(0, 1, 0));
                // In every case the Start button calls the StartExperiment of the component added
                // in that case.
                Button("Experiment.Start", start.transform, scene3.StartExperiment);
                break;
        }
    }
}
