/*
 * Runs scene 4 as one coroutine: Donder remarks, an opening dialogue, an optional instruction
 * screen, then the slot machine until GoClick is called. A replay flag in PlayerPrefs, set by
 * SetReplay and consumed at the next run, skips the dialogue and the instruction screen. While the
 * scene runs, each completed Donder line advances to the next entry of DonderSlotsRemarks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ZenroVio
{
    public class Scene4Manager : MonoBehaviour
    {
        [SerializeField] private Animator DonderAnimator;

        [Header("Script")]
        [SerializeField] private DialogueScript Script1;
        [SerializeField] private DialogueScript Script2;

        [Header("SlotMachine")]
        [SerializeField] private SlotMachineManager slotmachine;

        [Header("Misc")]
        [SerializeField] private GameObject feedback;
        [SerializeField] private GameObject result;
        [SerializeField] private Animator ExperimenteerScherm;

        [Header("Donder")]
        [SerializeField] private List<DonderScript> DonderSlotsRemarks = new List<DonderScript>();

        private Coroutine sceneIterator;
        private bool goClicked;

        private int VOCompleteNum;
        private int donderVONum;

        private UnityEvent VOCompleteEvent;

        private bool ExperimentSchermClicked;

        private void Start()
        {
            sceneIterator = StartCoroutine(SceneIteration());
            feedback.SetActive(true);
            result.SetActive(true);
        }

        private void OnDisable()
        {
            if (sceneIterator != null)
            {
                StopCoroutine(sceneIterator);
            }
            // The listener is also removed here, because stopping the coroutine skips the removal
            // at its end.
            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(SwapDonderUILine);
            DonderSpeaker.current.SetShh(false);
        }

        public void SetReplay()
        {
            PlayerPrefs.SetInt("replay", 1);
        }

        private IEnumerator SceneIteration()
        {
            // Reset right after reading, so a replay only holds for one run of the scene.
            bool replay = PlayerPrefs.GetInt("replay") == 1;
            PlayerPrefs.SetInt("replay", 0);
            //Donder experimenteer scherm vo
            DonderSpeaker.current.SetDonderScriptLine(DonderSlotsRemarks[0]);
            DonderSpeaker.current.DonderCompleteEvent.AddListener(SwapDonderUILine);
            DonderSpeaker.current.Stop();
            ///

            ///Dialogue
            VOCompleteEvent = new UnityEvent();
            VOCompleteEvent.AddListener(VOComplete);
            ScriptPlayer.current.PlayDialogue(Script1, VOCompleteEvent);
            if (replay)
            {
                // EndDialogue invokes the complete event at once, so VOCompleteNum becomes 1 and
                // the wait below ends without the script playing.
                ScriptPlayer.current.EndDialogue();
            }
            DonderSpeaker.current.SetShh(true);
            while (VOCompleteNum == 0)
            {
                yield return null;
            }
            DonderSpeaker.current.SetShh(false);
            ///

            if (!replay)
            {
                ///Place words instruction
                ExperimenteerScherm.Play("PopIn");
            }

            // On replay this loop never runs, because the instruction screen was not shown.
            while (!ExperimentSchermClicked && !replay)
            {
                yield return null;
            }

            ///Slot machine 1
            slotmachine.Activate();
            while (!goClicked)
            {
                yield return null;
            }

            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(SwapDonderUILine);
            yield return null;
        }


        public void SwapDonderUILine()
        {
            donderVONum++;

            // Cycles through the list; index 0 is shown first, so with three remarks successive
            // calls give 1, 2, 0, 1 and so on. The list needs at least one entry.
            if (donderVONum >= DonderSlotsRemarks.Count)
            {
                donderVONum = 0;
            }
            DonderSpeaker.current.SetDonderScriptLine(DonderSlotsRemarks[donderVONum]);
        }

        public void GoClick()
        {
            goClicked = true;
        }

        public void ExperimentSchermClick()
        {
            ExperimentSchermClicked = true;
        }

        public void VOComplete()
        {
            VOCompleteNum++;
        }

    }
}
