/*
 * Drives scene 3 as one linear coroutine. The player clicks the Trix orb, hears dialogue, clicks
 * the bird orb, hears dialogue, swipes the panorama and hears dialogue again. Then they find and
 * read the book, collect the balloon, wires and gliders, and hear the final dialogue before
 * navigation slides in. Each step waits by polling, once per frame, a flag or counter that the
 * public handlers set from UnityEvents or scene callbacks. Donder's remarks go through
 * DonderSpeaker.current and are shushed while ScriptPlayer.current plays a script, and
 * VOCompleteNum, fed by one shared VOCompleteEvent, gates every dialogue step.
 */
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenroVio
{
    public class Scene3Manager : MonoBehaviour
    {
        [Header("Donder")]
        //Scene script events
        [SerializeField] private DonderScript Donder1;
        [SerializeField] private DonderScript Donder2;
        [SerializeField] private DonderScript Donder3;
        [SerializeField] private DonderScript Donder4;

        [SerializeField] private Animator DonderAnimator;

        [Header("Script")]
        [SerializeField] private DialogueScript Script1;
        [SerializeField] private DialogueScript Script2;
        [SerializeField] private DialogueScript Script3;
        [SerializeField] private DialogueScript Script4;

        [Header("Heads")]
        [SerializeField] private GameObject HeadAva1;
        [SerializeField] private GameObject HeadAva2;
        [SerializeField] private GameObject HeadAva3;

        [SerializeField] private GameObject HeadTrix1;
        [SerializeField] private GameObject HeadTrix2;
        [SerializeField] private GameObject HeadTrix3;

        [SerializeField] private GameObject HeadBird1;
        [SerializeField] private GameObject HeadBird2;

        [Header("Misc")]
        //Bird Event
        [SerializeField] private ParticleSystem BirbClickOrb;
        [SerializeField] private Collider BirbClickCollider;
        //Trix Event
        [SerializeField] private ParticleSystem TrixClickOrb;
        [SerializeField] private Collider TrixClickCollider;

        [SerializeField] private Animator SceneNavigation;

        //Swipe Event
        [SerializeField] private Animator SwipeParticle;
        [SerializeField] private PanoramaSwiper Swiper;

        [Header("Book")]
        //Book Event
        [SerializeField] private DonderScript DonderNoBook1;
        [SerializeField] private DonderScript DonderNoBook2;
        [SerializeField] private ParticleSystem BookClickOrb;
        [SerializeField] private Collider BookClickCollider;
        [SerializeField] private BookManager Book;

        [Header("Items")]
        //Item event
        [SerializeField] private ItemCollector Collector;
        [SerializeField] private DonderScript DonderReadBook;
        [SerializeField] private DonderScript DonderFindItems;
        [SerializeField] private DonderScript DonderNotAllWire;
        [SerializeField] private DonderScript DonderNotAllGlider;
        [SerializeField] private DonderScript DonderNotBalloon1;
        [SerializeField] private DonderScript DonderNotBalloon2;

        //booleans
        private bool trixOrbClicked;
        private bool birdOrbClicked;

        private bool swiped;

        private bool bookfound;
        private bool bookComplete;

        private bool allitemscollected;

        private bool donderUIClicked;

        private bool donderReadBook;

        //VO events
        private int VOCompleteNum;

        //Book and item events
        private Coroutine sceneIterator;

        private UnityEvent VOCompleteEvent;
        private UnityEvent SwipedEvent;
        private UnityEvent BookClickedEvent;
        private UnityEvent BookCompleteEvent;

        private UnityEvent BalloonCollectedEvent;
        private UnityEvent GlidersCollectedEvent;
        private UnityEvent WiresCollectedEvent;

        private bool collectedBalloon;
        private bool collectedAllWires;
        private bool collectedAllGliders;

        /// <summary>
        /// Donder reminders that still apply during item collection; each category's reminders
        /// leave the pool once that category is collected.
        /// </summary>
        private List<DonderScript> DialoguePool = new List<DonderScript>();

        private void Start()
        {
            // Kept so OnDisable can stop this coroutine.
            sceneIterator = StartCoroutine(SceneIteration());
        }

        private void OnDisable()
        {
            // Also clears the shush, because the stopped coroutine would otherwise leave it on.
            StopCoroutine(sceneIterator);
            DonderSpeaker.current.SetShh(false);
        }

        private IEnumerator SceneIteration()
        {
            // Only the Trix orb is live at first; the bird and book orbs stay off until their
            // steps.
            BirbClickOrb.Stop();
            BirbClickCollider.enabled = false;

            BookClickOrb.Stop();
            BookClickCollider.enabled = false;

            // Every head starts at its first pose.
            HeadAva1.SetActive(true);
            HeadAva2.SetActive(false);
            HeadAva3.SetActive(false);

            HeadTrix1.SetActive(true);
            HeadTrix2.SetActive(false);
            HeadTrix3.SetActive(false);

            HeadBird1.SetActive(true);
            HeadBird2.SetActive(false);

            //Start by playing VO to click orb
            DonderSpeaker.current.SetDonderScriptLine(Donder1);

            //Enable orb
            TrixClickOrb.Play();
            TrixClickCollider.enabled = true;
            // TrixClicked sets the flag, and the loop checks it once per frame.
            while (!trixOrbClicked)
            {
                yield return null;
            }

            TrixClickOrb.Stop();
            // The orb's object is deactivated as well as stopped, so it stays hidden for the rest
            // of the scene.
            TrixClickOrb.gameObject.SetActive(false);
            TrixClickCollider.enabled = false;

            //Stop donder's VO
            DonderSpeaker.current.Stop();

            ///VO
            VOCompleteEvent = new UnityEvent();
            VOCompleteEvent.AddListener(VOComplete);
            ScriptPlayer.current.PlayDialogue(Script1, VOCompleteEvent);
            // Donder stays quiet while the script plays and is released after it.
            DonderSpeaker.current.SetShh(true);

            // Heads change on a schedule inside Script1: Ava after 15 seconds, Trix 8 seconds
            // later, and all heads reset 24 seconds after that, 47 seconds in total. If the VO
            // completes sooner, each remaining timer loop ends at once.
            float timer = 0;
            while (timer < 15 && VOCompleteNum == 0)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            HeadAva1.SetActive(false);
            HeadAva2.SetActive(true);

            timer = 0;
            while (timer < 8 && VOCompleteNum == 0)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            HeadTrix1.SetActive(false);
            HeadTrix2.SetActive(true);

            timer = 0;
            while (timer < 24 && VOCompleteNum == 0)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            HeadAva1.SetActive(true);
            HeadAva2.SetActive(false);
            HeadAva3.SetActive(false);

            HeadTrix1.SetActive(true);
            HeadTrix2.SetActive(false);
            HeadTrix3.SetActive(false);

            HeadBird1.SetActive(true);
            HeadBird2.SetActive(false);

            // Waits for Script1 to finish if it runs past those 47 seconds.
            while (VOCompleteNum == 0)
            {
                yield return null;
            }
            ///

            //Play Orb Two
            BirbClickOrb.Play();
            BirbClickCollider.enabled = true;

            DonderSpeaker.current.SetShh(false);
            //Donder shhs when a speaking event is needed
            DonderSpeaker.current.SetDonderScriptLine(Donder2);
            while (!birdOrbClicked)
            {
                yield return null;
            }

            //Stop orb two
            BirbClickOrb.Stop();
            BirbClickOrb.gameObject.SetActive(false);
            BirbClickCollider.enabled = false;

            DonderSpeaker.current.Stop();
            ///Dialogue 2
            ScriptPlayer.current.PlayDialogue(Script2, VOCompleteEvent);
            DonderSpeaker.current.SetShh(true);

            // Script2 plays with every character on its last head pose.
            HeadAva1.SetActive(false);
            HeadAva2.SetActive(false);
            HeadAva3.SetActive(true);

            HeadTrix1.SetActive(false);
            HeadTrix2.SetActive(false);
            HeadTrix3.SetActive(true);

            HeadBird1.SetActive(false);
            HeadBird2.SetActive(true);

            while (VOCompleteNum == 1)
            {
                yield return null;
            }
            // Released as soon as the count leaves 1, that is, after Script2 completes.
            DonderSpeaker.current.SetShh(false);
            ///

            ///Swipe event
            DonderSpeaker.current.SetDonderScriptLine(Donder3);
            SwipeParticle.Play("Swipe");

            //Register swiped event
            SwipedEvent = new UnityEvent();
            SwipedEvent.AddListener(Swiped);
            // Swiper invokes SwipedEvent, whose handler sets swiped.
            Swiper.RegisterSwipeEvent(SwipedEvent);
            Swiper.Activate();

            while (!swiped)
            {
                yield return null;
            }
            // Switches the hint animator to its empty state.
            SwipeParticle.Play("empty");

            DonderSpeaker.current.Stop();
            //Dialogue 3
            VOCompleteEvent.AddListener(VOComplete);
            ScriptPlayer.current.PlayDialogue(Script3, VOCompleteEvent);
            DonderSpeaker.current.SetShh(true);

            while (VOCompleteNum == 2)
            {
                yield return null;
            }
            ///

            //Enable Response to drag object
            Collector.EnableFeedback();

            DonderSpeaker.current.SetShh(false);

            ///Click book
            DonderSpeaker.current.SetDonderScriptLine(DonderNoBook1);
            // Until the book is found, each completed Donder line switches his line to
            // DonderNoBook2.
            DonderSpeaker.current.DonderCompleteEvent.AddListener(SwapDonderUILine);

            //Enable orb
            BookClickOrb.Play();
            BookClickCollider.enabled = true;

            //Activate book
            BookClickedEvent = new UnityEvent();
            BookClickedEvent.AddListener(BookClicked);

            BookCompleteEvent = new UnityEvent();
            BookCompleteEvent.AddListener(BookCompleted);

            // Book reports the click and the completion through these events, which set bookfound
            // and then bookComplete.
            Book.RegisterClickEvent(BookClickedEvent);
            Book.RegisterCompleteEvent(BookCompleteEvent);

            Book.Activate();
            while (!bookfound)
            {
                yield return null;
            }
            // Only the orb effect stops here; the book collider is left as it is.
            BookClickOrb.Stop();

            // Removed once the book is found, so the DonderNoBook2 swaps stop.
            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(SwapDonderUILine);

            ///Book complete
            while (!bookComplete)
            {
                yield return null;
            }

            //Play donders line after clicking on the book
            DonderSpeaker.current.SpeakDonderScriptLine(DonderReadBook);

            // Item collection only starts after DonderReadBook has been heard to completion.
            DonderSpeaker.current.DonderCompleteEvent.AddListener(HeardPostReadBookDonder);
            while (!donderReadBook)
            {
                yield return null;
            }
            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(HeardPostReadBookDonder);
            /// 

            ///Item collection
            Collector.Activate();
            DonderSpeaker.current.SetDonderScriptLine(DonderFindItems);
            // Each time Donder finishes a line during collection, a random remaining reminder
            // replaces it.
            DonderSpeaker.current.DonderCompleteEvent.AddListener(DonderItemCollectionVOSwap);
            // All four reminders start in the pool, and the collected handlers remove them per
            // category.
            DialoguePool.Add(DonderNotBalloon1);
            DialoguePool.Add(DonderNotBalloon2);
            DialoguePool.Add(DonderNotAllWire);
            DialoguePool.Add(DonderNotAllGlider);

            //register events
            BalloonCollectedEvent = new UnityEvent();
            BalloonCollectedEvent.AddListener(BalloonCollected);

            WiresCollectedEvent = new UnityEvent();
            WiresCollectedEvent.AddListener(WiresCollected);

            GlidersCollectedEvent = new UnityEvent();
            GlidersCollectedEvent.AddListener(GlidersCollected);
            // Repeats of an event are ignored by the handlers, which return early.
            Collector.RegisterCollectionEvents(BalloonCollectedEvent, WiresCollectedEvent, GlidersCollectedEvent);


            while (!allitemscollected)
            {
                yield return null;
            }
            // Runs a frame after the last category is collected, when the polling loop sees
            // allitemscollected.
            Book.Deactivate();
            Collector.UnregisterCollectionEvents();
            // Removed before the final dialogue, so Donder lines that finish from now on no longer
            // pick reminders.
            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(DonderItemCollectionVOSwap);
            ///

            ///Final dialogue
            VOCompleteEvent.AddListener(VOComplete);
            ScriptPlayer.current.PlayDialogue(Script4, VOCompleteEvent);
            DonderSpeaker.current.SetShh(true);
            while (VOCompleteNum < 5)
            {
                yield return null;
            }
            DonderSpeaker.current.SetShh(false);
            ///

            DonderSpeaker.current.SetDonderScriptLine(Donder4);
            SceneNavigation.Play("SlideIn");
            yield return null;

        }

        public void HeardPostReadBookDonder()
        {
            donderReadBook = true;
        }

        public void BookCompleted()
        {
            bookComplete = true;
        }

        ///Event handlers
        public void BirdClicked()
        {
            birdOrbClicked = true;
        }
        public void TrixClicked()
        {
            trixOrbClicked = true;
        }
        public void BookClicked()
        {
            bookfound = true;
        }
        public void Swiped()
        {
            swiped = true;
        }
        public void VOComplete()
        {
            // Each registration of this method adds one per invoke, which is why the later waits
            // compare against larger counts.
            VOCompleteNum++;
        }
        public void UIArrowClicked()
        {
            GameMaster.current.NextScene();
        }
        public void SwapDonderUILine()
        {
            // donderUIClicked only flips here; the line always becomes DonderNoBook2.
            donderUIClicked = !donderUIClicked;
            DonderSpeaker.current.SetDonderScriptLine(DonderNoBook2);
        }
        public void BalloonCollected()
        {
            // Repeat calls return early, so the pool update and completion check run once per
            // category.
            if (collectedBalloon)
            {
                return;
            }
            collectedBalloon = true;
            DialoguePool.Remove(DonderNotBalloon1);
            // Both balloon reminders go, so only wire and glider reminders can still play.
            DialoguePool.Remove(DonderNotBalloon2);

            // When this was the last category, the flag ends collection; otherwise Donder gets a
            // fresh reminder from the smaller pool.
            if (collectedBalloon && collectedAllWires && collectedAllGliders)
            {
                allitemscollected = true;
            }
            else
            {
                DonderItemCollectionVOSwap();
            }
        }

        public void WiresCollected()
        {
            if (collectedAllWires)
            {
                return;
            }
            collectedAllWires = true;
            DialoguePool.Remove(DonderNotAllWire);

            if (collectedBalloon && collectedAllWires && collectedAllGliders)
            {
                allitemscollected = true;
            }
            else
            {
                DonderItemCollectionVOSwap();
            }

        }

        public void GlidersCollected()
        {
            if (collectedAllGliders)
            {
                return;
            }
            collectedAllGliders = true;
            DialoguePool.Remove(DonderNotAllGlider);

            if (collectedBalloon && collectedAllWires && collectedAllGliders)
            {
                allitemscollected = true;
            }
            else
            {
                DonderItemCollectionVOSwap();
            }
        }

        public void DonderItemCollectionVOSwap()
        {
            // Random.Range with int bounds excludes the upper one. After the balloon is collected
            // the pool holds the wire and glider reminders, and Range(0, 2) picks index 0 or 1.
            DonderSpeaker.current.SetDonderScriptLine(DialoguePool[UnityEngine.Random.Range(0, DialoguePool.Count)]);
        }
    }
}
