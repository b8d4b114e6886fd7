/*
 * Plays one scene as a linear coroutine driven by orb clicks and dialogue completion. Callbacks
 * write markers into OrbClickNum and VOCompleteNum, and the coroutine polls until each expected
 * value appears. During a dialogue, pose and camera swaps are timed against one cumulative
 * facetimer, so each threshold counts seconds from the start of that line, not from the previous
 * swap. The fifth dialogue uses a per-frame staged loop instead, with its shot changes set by the
 * serialized StageDSwap thresholds. The scene ends by asking GameMaster for the next scene.
 */
namespace IxneRiaEP5 {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using DG.Tweening;
    using UnityEngine.Events;
    using ZenroVio;
    public class Scene2Manager : MonoBehaviour
    {
        [Header("Scene")]
        [SerializeField] private GameObject SceneA;
        [SerializeField] private GameObject SceneB;
        [SerializeField] private GameObject SceneC;
        [SerializeField] private GameObject SceneD;
        [SerializeField] private GameObject SceneE;
        [SerializeField] private GameObject SceneF;
        [SerializeField] private GameObject SceneG;
        [SerializeField] private GameObject SceneClose;

        [Header("Script")]
        [SerializeField] private DialogueScript A05_S02_SH01_D01;
        [SerializeField] private DialogueScript A05_S02_SH02_D01;
        [SerializeField] private DialogueScript A05_S02_SH03_D01;
        [SerializeField] private DialogueScript A05_S02_SH04_D01;
        [SerializeField] private DialogueScript A05_S02_SH04_D02;
        [SerializeField] private DialogueScript A05_S02_SH04_D03;

        [Header("Actiebollen")]
        [SerializeField] private ActieBol _1_Computer;
        [SerializeField] private ActieBol _2_Toetsenbord;
        [SerializeField] private ActieBol _3_Computer;
        [SerializeField] private ActieBol _4_Trix;
        [SerializeField] private ActieBol _5_Trix;
        [SerializeField] private ActieBol _6_Nino;

        [Header("Anim")]
        [SerializeField] private GameObject B_Nino1;
        [SerializeField] private GameObject B_Nino2;
        [SerializeField] private GameObject B_Nino3;
        [SerializeField] private GameObject B_Nino4;

        [SerializeField] private GameObject Trix1;
        [SerializeField] private GameObject Trix2;

        [SerializeField] private GameObject Ava1;
        [SerializeField] private GameObject Ava2;
        [SerializeField] private GameObject AvaArmen;

        [SerializeField] private GameObject D_Nino1;
        [SerializeField] private GameObject D_Nino2;
        [SerializeField] private GameObject D_Nino3;
        [SerializeField] private GameObject D_Nino4;

        [SerializeField] private GameObject Close_Ava1;
        [SerializeField] private GameObject Close_Ava2;
        [SerializeField] private GameObject Close_Trix1;
        [SerializeField] private GameObject Close_Trix2;

        [SerializeField] private GameObject G_Nino1;
        [SerializeField] private GameObject G_Nino2;


        /// <summary>
        /// The handle is kept so OnDisable can stop the sequence.
        /// </summary>
        private Coroutine sceneIterator;
        /// <summary>
        /// Set by dialogue callbacks to the markers 1–6 in order.
        /// </summary>
        private int VOCompleteNum;
        private int OrbClickNum;

        [Header("Misc")]
        [SerializeField] private float StageDSwap1 = 13;
        [SerializeField] private float StageDSwap2 = 30;
        [SerializeField] private float StageDSwap3 = 39;
        [SerializeField] private float StageDSwap4 = 47;

        private void Start()
        {
            sceneIterator = StartCoroutine(SceneIteration());
        }

        private void OnDisable()
        {
            StopCoroutine(sceneIterator);
        }

        private IEnumerator SceneIteration()
        {
            // Nothing advances this timer before the second dialogue, so its thresholds count from
            // that dialogue's start.
            float facetimer = 0;
            ScriptPlayer.current.PlayDialogue(A05_S02_SH01_D01, () => { VOCompleteNum = 1; });

            while (VOCompleteNum != 1)
                yield return null;

            _1_Computer.Prime(() => { OrbClickNum = 1; });

            while (OrbClickNum != 1)
                yield return null;

            SceneA.SetActive(false);
            SceneB.SetActive(true);

            B_Nino1.SetActive(true);

            ScriptPlayer.current.PlayDialogue(A05_S02_SH02_D01, () => { VOCompleteNum = 2; });

            // The thresholds are cumulative: the swaps happen at 3.17, 6.137, 13.384 and 17.858
            // seconds into the line. Once the dialogue ends, each later loop exits on its first
            // check.
            while (facetimer < 3.17f && VOCompleteNum != 2)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            B_Nino1.SetActive(false);
            B_Nino2.SetActive(true);

            while (facetimer < 6.137f && VOCompleteNum != 2)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            B_Nino2.SetActive(false);
            B_Nino4.SetActive(true);

            while (facetimer < 13.384f && VOCompleteNum != 2)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }

            // At 13.384 seconds the view cuts to the close-up shot, with Ava in pose 1 and Trix in
            // pose 2.
            SceneB.SetActive(false);
            SceneClose.SetActive(true);
            Close_Ava1.SetActive(true);
            Close_Trix1.SetActive(false);
            Close_Ava2.SetActive(false);
            Close_Trix2.SetActive(true);

            while (facetimer < 17.858f && VOCompleteNum != 2)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }

            // This returns to SceneB with new Ava and Trix poses. If the dialogue ended early, all
            // the cuts above ran within a single frame and this state shows at once.
            SceneClose.SetActive(false);
            SceneB.SetActive(true);
            Trix1.SetActive(false);
            Trix2.SetActive(true);
            Ava1.SetActive(false);
            Ava2.SetActive(true);
            while (VOCompleteNum != 2)
                yield return null;

            _2_Toetsenbord.Prime(() => { OrbClickNum = 2; });

            while (OrbClickNum != 2)
                yield return null;

            SceneB.SetActive(false);
            SceneC.SetActive(true);

            ScriptPlayer.current.PlayDialogue(A05_S02_SH03_D01, () => { VOCompleteNum = 3; });

            // The timer is reset so this dialogue's thresholds count from its own start.
            facetimer = 0;

            while (facetimer < 11.811f && VOCompleteNum != 3)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }

            // At 11.811 seconds the view cuts to SceneG; the next swap follows at 18.768 seconds.
            SceneC.SetActive(false);
            SceneG.SetActive(true);

            // 7 sec

            while (facetimer < 18.768f && VOCompleteNum != 3)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }

            G_Nino1.SetActive(false);
            G_Nino2.SetActive(true);

            while (facetimer < 21.859f && VOCompleteNum != 3)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }

            // At 21.859 seconds the view cuts to the close-up, with the poses the reverse of the
            // earlier close-up.
            SceneG.SetActive(false);
            SceneClose.SetActive(true);
            Close_Ava1.SetActive(false);
            Close_Trix1.SetActive(true);
            Close_Ava2.SetActive(true);
            Close_Trix2.SetActive(false);
            while (facetimer < 26.727f && VOCompleteNum != 3)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            // At 26.727 seconds the close-up poses flip back.
            Close_Ava1.SetActive(true);
            Close_Trix1.SetActive(false);
            Close_Ava2.SetActive(false);
            Close_Trix2.SetActive(true);

            while (VOCompleteNum != 3)
                yield return null;

            // Both characters are left in pose 1 while the next orb waits.
            Close_Ava1.SetActive(true);
            Close_Trix1.SetActive(true);
            Close_Ava2.SetActive(false);
            Close_Trix2.SetActive(false);

            _3_Computer.Prime(() => { OrbClickNum = 3; });

            while (OrbClickNum != 3)
                yield return null;

            SceneClose.SetActive(false);
            SceneD.SetActive(true);
            D_Nino1.SetActive(true);
            ScriptPlayer.current.PlayDialogue(A05_S02_SH04_D01, () => { VOCompleteNum = 4; });

            // The timer is reset again: the Nino swaps occur at 2.455, 7.329, 16.231 and 21.442
            // seconds into this dialogue.
            facetimer = 0;

            while (facetimer < 2.455f && VOCompleteNum != 4)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            D_Nino1.SetActive(false);
            D_Nino2.SetActive(true);

            while (facetimer < 7.329f && VOCompleteNum != 4)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }

            D_Nino2.SetActive(false);
            D_Nino4.SetActive(true);

            while (facetimer < 16.231f && VOCompleteNum != 4)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            D_Nino4.SetActive(false);
            D_Nino3.SetActive(true);

            while (facetimer < 16.231f && VOCompleteNum != 4)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            D_Nino4.SetActive(false);
            D_Nino3.SetActive(true);

            while (facetimer < 21.442f && VOCompleteNum != 4)
            {
                facetimer += Time.deltaTime;
                yield return null;
            }
            D_Nino3.SetActive(false);
            D_Nino2.SetActive(true);

            while (VOCompleteNum != 4)
                yield return null;

            _4_Trix.Prime(() => { OrbClickNum = 4; });

            while (OrbClickNum != 4)
                yield return null;

            ScriptPlayer.current.PlayDialogue(A05_S02_SH04_D02, () => { VOCompleteNum = 5; });

            // This is a separate timer for the staged loop; it starts at the same moment as the
            // dialogue above.
            float timer = 0f;

            int stage = 1;

            SceneD.SetActive(false);
            SceneClose.SetActive(true);
            Close_Ava1.SetActive(true);
            Close_Trix1.SetActive(true);
            Close_Ava2.SetActive(false);
            Close_Trix2.SetActive(false);

            // The loop runs once per frame until the dialogue completes. stage rises 1→2→3→4, so
            // each shot change fires once. With the defaults, the close-up runs until 13 s, SceneE
            // until 30 s, SceneD until 39 s, SceneF until 47 s, then SceneD again.
            while (VOCompleteNum != 5)
            {
                timer += Time.deltaTime;

                if (stage == 1)
                {
                    // During stage 1 the close-up poses are reapplied every frame: the first pair
                    // holds between 3.725 and 8.848 seconds, the second pair after that.
                    if (timer > 3.725f && timer < 8.848f)
                    {
                        Close_Ava1.SetActive(true);
                        Close_Trix1.SetActive(false);
                        Close_Ava2.SetActive(false);
                        Close_Trix2.SetActive(true);
                    }
                    if (timer > 8.848f)
                    {
                        Close_Ava1.SetActive(false);
                        Close_Trix1.SetActive(true);
                        Close_Ava2.SetActive(true);
                        Close_Trix2.SetActive(false);
                    }
                }

                if (stage == 1 && timer > StageDSwap1)
                {
                    SceneClose.SetActive(false);
                    SceneE.SetActive(true);
                    stage = 2;
                }

                if (stage == 2 && timer > StageDSwap2)
                {
                    SceneE.SetActive(false);
                    SceneD.SetActive(true);
                    stage = 3;
                }

                if (stage == 3 && timer > StageDSwap3)
                {
                    SceneF.SetActive(true);
                    SceneD.SetActive(false);
                    stage = 4;
                }

                // stage is not advanced here, so after StageDSwap4 this block repeats every frame
                // with the same result.
                if (stage == 4 && timer > StageDSwap4)
                {
                    SceneF.SetActive(false);
                    SceneD.SetActive(true);
                    AvaArmen.SetActive(false);
                }


                yield return null;
            }

            // However far the stages got, the same final layout is forced: SceneD shown, the other
            // shots hidden, and the close-up poses set.
            SceneClose.SetActive(false);
            SceneF.SetActive(false);
            SceneD.SetActive(true);
            AvaArmen.SetActive(false);
            SceneE.SetActive(false);
            Close_Ava1.SetActive(false);
            Close_Trix1.SetActive(true);
            Close_Ava2.SetActive(true);
            Close_Trix2.SetActive(false);

            _5_Trix.Prime(() => { OrbClickNum = 5; });

            while (OrbClickNum != 5)
                yield return null;

            ScriptPlayer.current.PlayDialogue(A05_S02_SH04_D03, () => { VOCompleteNum = 6; });

            while (VOCompleteNum != 6)
                yield return null;

            _6_Nino.Prime(() => { OrbClickNum = 6; });

            while (OrbClickNum != 6)
                yield return null;

            // The coroutine ends after this request.
            GameMaster.current.NextScene();

            yield return null;
        }
    }
}
