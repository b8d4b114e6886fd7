/*
 * Checks the answer on a four-reel slot machine and drives its feedback. GoButtonPress reads each
 * reel's selected state and compares the four against fixed combinations. It then hands
 * ShowResultEvent to FeedbackManager as a success, fast fail or mid fail and stores the outcome in
 * success, which the event's listener ShowResultScene uses to play the matching result animation.
 * PlaySuccess and PlayFail then speak a Donder line and make it the line that later Donder clicks
 * repeat. SetShh keeps Donder on its shush line between the button press and that feedback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenroVio
{
    public class SlotMachineManager : MonoBehaviour
    {
        [SerializeField] private Animator SlotAnimator;
        [SerializeField] private Animator ResultAnimator;

        [Header("SlotMachines")]
        [SerializeField] private MachineSlot Slot1;
        [SerializeField] private MachineSlot Slot2;
        [SerializeField] private MachineSlot Slot3;
        [SerializeField] private MachineSlot Slot4;

        /// <summary>
        /// These are compared against the reels with ==, so each must be what the matching
        /// MachineSlot returns. In GoButtonPress and PlayFail the first group is read from Slot2,
        /// the second from Slot3, the balloons from Slot4 and the last group from Slot1.
        /// </summary>
        [Header("Comparison")]
        [SerializeField] private SelectedSlotState Wol;
        [SerializeField] private SelectedSlotState Lint;
        [SerializeField] private SelectedSlotState Vislijn;
        [SerializeField] private SelectedSlotState Touw;
        [Space]
        [SerializeField] private SelectedSlotState Rietje;
        [SerializeField] private SelectedSlotState Stylo;
        [SerializeField] private SelectedSlotState WCrol;
        [SerializeField] private SelectedSlotState Ring;
        [Space]
        [SerializeField] private SelectedSlotState Balloon100;
        [SerializeField] private SelectedSlotState Balloon80;
        [SerializeField] private SelectedSlotState Balloon60;
        [SerializeField] private SelectedSlotState Balloon20;
        [Space]
        [SerializeField] private SelectedSlotState Recht;
        [SerializeField] private SelectedSlotState Beneden;
        [SerializeField] private SelectedSlotState Slap;
        [SerializeField] private SelectedSlotState Boven;

        [Header("Feedback")]
        [SerializeField] private DonderScript TouwFeedback;
        [SerializeField] private DonderScript WolFeedback;
        [SerializeField] private DonderScript WCrolFeedback;
        [SerializeField] private DonderScript RingFeedback;
        [SerializeField] private DonderScript Minder60Feedback;
        [SerializeField] private DonderScript VislijnFeedback;
        [SerializeField] private DonderScript PenFeedback;
        [SerializeField] private DonderScript RietjeFeedback;
        [SerializeField] private DonderScript BergopFeedback;
        [SerializeField] private DonderScript SlapFeedback;
        [SerializeField] private DonderScript SuccessFeedback;


        [Header("Misc")]
        [SerializeField] private FeedbackManager Feedback;
        private UnityEngine.Events.UnityEvent ShowResultEvent;
        private bool success;

        // Start is called before the first frame update
        void Start()
        {
            ShowResultEvent = new UnityEngine.Events.UnityEvent();
            // Routes the FeedbackManager callback back to ShowResultScene, which reads success.
            ShowResultEvent.AddListener(ShowResultScene);
        }

        public void Activate()
        {
            SlotAnimator.Play("SlideIn");
        }

        public void Deactivate()
        {
            SlotAnimator.Play("SlideOut");
        }

        public void GoButtonPress()
        {
            // Puts Donder on its shush line until PlaySuccess or PlayFail clears it.
            DonderSpeaker.current.SetShh(true);
            SelectedSlotState SelectedState1 = Slot1.GetSelected();
            SelectedSlotState SelectedState2 = Slot2.GetSelected();
            SelectedSlotState SelectedState3 = Slot3.GetSelected();
            SelectedSlotState SelectedState4 = Slot4.GetSelected();

            // Eighteen accepted combinations, six for each of Recht, Boven and Beneden in Slot1;
            // Slap, Touw, Ring and Balloon20 appear in none. For example, Boven, Vislijn, Stylo,
            // Balloon80 passes, while Recht, Vislijn, Stylo, Balloon80 does not.
            if ((SelectedState1 == Recht &&
                SelectedState2 == Wol &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Recht &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon80)
                ||
                (SelectedState1 == Recht &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon60)
                ||
                (SelectedState1 == Recht &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Recht &&
                SelectedState2 == Vislijn &&
                SelectedState3 == WCrol &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Recht &&
                SelectedState2 == Lint &&
                SelectedState3 == WCrol &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Boven &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Boven &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon80)
                ||
                (SelectedState1 == Boven &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Boven &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon80)
                ||
                (SelectedState1 == Boven &&
                SelectedState2 == Wol &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Boven &&
                SelectedState2 == Lint &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Beneden &&
                SelectedState2 == Wol &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Beneden &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon80)
                ||
                (SelectedState1 == Beneden &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon60)
                ||
                (SelectedState1 == Beneden &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                ||
                (SelectedState1 == Beneden &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon80)
                ||
                (SelectedState1 == Beneden &&
                SelectedState2 == Lint &&
                SelectedState3 == Stylo &&
                SelectedState4 == Balloon100)
                )
            
            { // correct
                // Passes ShowResultEvent and the name of the Slot1 choice. The success flag below
                // is what ShowResultScene later reads.
                Feedback.PlaySuccess(ShowResultEvent, SelectedState1.name);
                success = true;
            }

            else if (SelectedState1 == Recht &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon100 ||
                SelectedState1 == Beneden &&
                SelectedState2 == Vislijn &&
                SelectedState3 == Rietje &&
                SelectedState4 == Balloon100
                )
            {
                // && binds tighter than ||, so the condition above matches exactly two full
                // combinations: Recht or Beneden with Vislijn, Rietje and Balloon100. Boven with
                // the same three is in the success list, so it never reaches here.
                Feedback.PlayFastFail(ShowResultEvent, SelectedState1.name);
                success = false;
            }
            else
            {
                // Every other combination, including any with Slap in Slot1, is a mid fail.
                Feedback.PlayMidFail(ShowResultEvent, SelectedState1.name);
                success = false;
            }

        }

        void ShowResultScene()
        {
            // Plays ShowSuccess or ShowFail on ResultAnimator according to the last GoButtonPress.
            ResultAnimator.Play(success ? "ShowSuccess" : "ShowFail");
        }

        public void PlaySuccess()
        {
            // Lifting the shush first means later clicks play SuccessFeedback once
            // SetDonderScriptLine stores it as the current line. SpeakDonderScriptLine then plays
            // it at once, cutting off any running line.
            DonderSpeaker.current.SetShh(false);
            DonderSpeaker.current.SetDonderScriptLine(SuccessFeedback); // pre-load line
            DonderSpeaker.current.SpeakDonderScriptLine(SuccessFeedback);
            
        }

        public void PlayFail()
        {
            // Collects one feedback line for each choice flagged as wrong, then picks one at
            // random; Lint, Recht, Beneden, Balloon100 and Balloon80 add nothing. For Boven, Wol,
            // Stylo, Balloon60 the list holds BergopFeedback, WolFeedback, PenFeedback and
            // Minder60Feedback.
            List<DonderScript> errorScripts = new List<DonderScript>();
            if (Slot1.GetSelected() == Boven) { errorScripts.Add(BergopFeedback); }
            if (Slot1.GetSelected() == Slap) { errorScripts.Add(SlapFeedback); }
            if (Slot2.GetSelected() == Touw) { errorScripts.Add(TouwFeedback); }
            if (Slot2.GetSelected() == Wol) { errorScripts.Add(WolFeedback); }
            if (Slot2.GetSelected() == Vislijn) { errorScripts.Add(VislijnFeedback); }
            if (Slot3.GetSelected() == WCrol) { errorScripts.Add(WCrolFeedback); }
            if (Slot3.GetSelected() == Ring) { errorScripts.Add(RingFeedback); }
            if (Slot3.GetSelected() == Stylo) { errorScripts.Add(PenFeedback); }
            if (Slot3.GetSelected() == Rietje) { errorScripts.Add(RietjeFeedback); }
            if (Slot4.GetSelected() == Balloon60 || Slot4.GetSelected() == Balloon20) { errorScripts.Add(Minder60Feedback); }

            // Needs at least one entry. The int Random.Range excludes its max, so four entries
            // give an index from 0 to 3 with equal chance.
            DonderScript feedbackScript = errorScripts[Random.Range(0, errorScripts.Count)];

            // Same order as PlaySuccess: clear the shush, store the line for later clicks, then
            // speak it at once.
            DonderSpeaker.current.SetShh(false);
            DonderSpeaker.current.SetDonderScriptLine(feedbackScript); // pre-load line
            DonderSpeaker.current.SpeakDonderScriptLine(feedbackScript);
            
        }

    }
}
