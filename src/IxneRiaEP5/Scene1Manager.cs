/*
 * Plays one scene as a single linear coroutine. Each step primes an action orb whose callback
 * writes a marker into OrbClickNum, then polls each frame until that exact value appears. Then it
 * plays a dialogue whose callback writes a marker into VOCompleteNum, swapping character poses at
 * fixed times while the line plays. The two int fields are the only state shared between callbacks
 * and coroutine, and each wait only needs its marker to differ from the value currently stored.
 * After the last orb it asks GameMaster for the next scene.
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

    public class Scene1Manager : MonoBehaviour
    {

        [Header("Scene")]
        [SerializeField] private GameObject SceneA;
        [SerializeField] private GameObject SceneB;
        [SerializeField] private GameObject SceneC;
        [SerializeField] private GameObject SceneD;
        [SerializeField] private GameObject SceneE;
        [SerializeField] private GameObject SceneF;

        [Header("Script")]
        [SerializeField] private DialogueScript A05_S01_SH01_D01;
        [SerializeField] private DialogueScript A05_S01_SH01_D02;
        [SerializeField] private DialogueScript A05_S01_SH02_D01;
        [SerializeField] private DialogueScript A05_S01_SH03_D01;
        [SerializeField] private DialogueScript A05_S01_SH04_D01;
        [SerializeField] private DialogueScript A05_S01_SH04_D02;
        [SerializeField] private DialogueScript A05_S01_SH05_D01;
        [SerializeField] private DialogueScript A05_S01_SH06_D01;

        [Header("Actiebollen")]
        [SerializeField] private ActieBol _0_Donder;
        [SerializeField] private ActieBol _1_Ava;
        [SerializeField] private ActieBol _2_Nino;
        [SerializeField] private ActieBol _3_Trix;
        [SerializeField] private ActieBol _4_Donder;
        [SerializeField] private ActieBol _5_Donder;
        [SerializeField] private ActieBol _6_Donder;
        [SerializeField] private ActieBol _7_Kluis;
        [SerializeField] private ActieBol _8_Computer;

        [Header("Animatie")]
        [SerializeField] private PlayAnimationAndNotify KluisAnimatie;
        [SerializeField] private Animator UIAnimator;
        [SerializeField] private Animator KluisReactieAnimator;
        [SerializeField] private Animator Computerhoofddraai;

        [Header("Mini animatie")]
        [SerializeField] private GameObject AvaHoofd1;
        [SerializeField] private GameObject AvaHoofd2;
        [SerializeField] private GameObject Trix1;
        [SerializeField] private GameObject Trix2;
        [SerializeField] private GameObject Nino1;
        [SerializeField] private GameObject Nino2;
        [SerializeField] private GameObject Trix3;
        [SerializeField] private GameObject Trix4;
        [SerializeField] private GameObject _Donder1;
        [SerializeField] private GameObject _Donder2;
        [SerializeField] private GameObject _Donder3;
        [SerializeField] private GameObject Ava1;
        [SerializeField] private GameObject Ava2;

        [Header("Donder")]
        [SerializeField] private DonderScript Donder1;

        [Header("Misc")]
        [SerializeField] private AudioSource Ambient;
        /// <summary>
        /// The handle is kept so OnDisable can stop the sequence mid-scene.
        /// </summary>
        private Coroutine sceneIterator;
        /// <summary>
        /// Set by dialogue completion callbacks. Values are markers, not counts: they run 1, 2, 4,
        /// 5, 7, 6, 8, 9.
        /// </summary>
        private int VOCompleteNum;
        /// <summary>
        /// Set by orb callbacks. Values are markers: 1–7, then 8, with 3 written a second time.
        /// </summary>
        private int OrbClickNum;

        private void Start()
        {
            sceneIterator = StartCoroutine(SceneIteration());
        }

        private void OnDisable()
        {
            if (sceneIterator is not null)
                StopCoroutine(sceneIterator);
        }

        private IEnumerator SceneIteration()
        {
            Ambient.Play();
            UIAnimator.Play("FadeIn");
            DonderSpeaker.current.SpeakDonderScriptLine(Donder1);
            // The callback only stores the marker; the loop below notices it on its next frame.
            _1_Ava.Prime(() => { OrbClickNum = 1; });

            while (OrbClickNum != 1)
                yield return null;

            ScriptPlayer.current.PlayDialogue(A05_S01_SH01_D01, () => { VOCompleteNum = 1; });

            // A timed wait ends after 5.848 seconds or when the dialogue finishes, whichever comes
            // first. If the line finishes early, the head swap and its reversal below run in the
            // same frame.
            float timer = 5.848f;
            while (timer > 0 && VOCompleteNum != 1)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            AvaHoofd1.SetActive(false);
            AvaHoofd2.SetActive(true);

            while (VOCompleteNum != 1)
                yield return null;
            AvaHoofd1.SetActive(true);
            AvaHoofd2.SetActive(false);


            _2_Nino.Prime(() => { OrbClickNum = 2; });

            while (OrbClickNum != 2)
                yield return null;

            ScriptPlayer.current.PlayDialogue(A05_S01_SH01_D02, () => { VOCompleteNum = 2; });

            timer = 1.332f;
            while (timer > 0 && VOCompleteNum != 2)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            // This Trix pose swap is left in place after the dialogue, unlike the Ava head swap
            // above.
            Trix1.SetActive(false);
            Trix2.SetActive(true);

            while (VOCompleteNum != 2)
                yield return null;


            _3_Trix.Prime(() => { OrbClickNum = 3; });

            while (OrbClickNum != 3)
                yield return null;

            SceneA.SetActive(false);
            SceneB.SetActive(true);

            // The marker 4 only has to differ from the current value 2 for the wait to work.
            ScriptPlayer.current.PlayDialogue(A05_S01_SH02_D01, () => { VOCompleteNum = 4; });



            // These four waits run back to back, so the swaps land at 8.079, 12.946, 20.100 and
            // 29.618 seconds into the dialogue. Once the dialogue ends, every remaining wait exits
            // at once and the scene settles with Nino1 shown.
            timer = 8.079f;
            while (timer > 0 && VOCompleteNum != 4)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            Trix3.SetActive(false);
            Trix4.SetActive(true);


            timer = 4.867f;
            while (timer > 0 && VOCompleteNum != 4)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            Nino2.SetActive(false);
            Nino1.SetActive(true);

            timer = 7.154f;
            while (timer > 0 && VOCompleteNum != 4)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            Nino1.SetActive(false);
            Nino2.SetActive(true);

            timer = 9.518f;
            while (timer > 0 && VOCompleteNum != 4)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            Nino2.SetActive(false);
            Nino1.SetActive(true);

            while (VOCompleteNum != 4)
                yield return null;

            _4_Donder.Prime(() => { OrbClickNum = 4; });

            while (OrbClickNum != 4)
                yield return null;

            SceneB.SetActive(false);
            SceneC.SetActive(true);

            ScriptPlayer.current.PlayDialogue(A05_S01_SH03_D01, () => { VOCompleteNum = 5; });

            // The swaps land at 4.17 and 15.436 seconds into the dialogue, or immediately once it
            // has ended.
            timer = 4.17f;
            while (timer > 0 && VOCompleteNum != 5)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            _Donder1.SetActive(false);
            _Donder2.SetActive(true);

            timer = 11.266f;
            while (timer > 0 && VOCompleteNum != 5)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            _Donder2.SetActive(false);
            _Donder3.SetActive(true);

            while (VOCompleteNum != 5)
                yield return null;

            // This adds a half-second pause after the dialogue before the next orb becomes
            // clickable.
            yield return new WaitForSeconds(0.5f);

            _5_Donder.Prime(() => { OrbClickNum = 5; });

            while (OrbClickNum != 5)
                yield return null;

            SceneC.SetActive(false);
            SceneD.SetActive(true);

            // The marker 3 is reused here. That works because OrbClickNum currently holds 5, so
            // the loop still waits for this new click.
            _0_Donder.Prime(() => { OrbClickNum = 3; });

            while (OrbClickNum != 3)
                yield return null;

            // The completion callback is empty, so the sequence does not wait for the vault
            // animation to end.
            KluisAnimatie.PlayAnimation("SluitKluis", () => { });
            KluisReactieAnimator.Play("reactie");

            ScriptPlayer.current.PlayDialogue(A05_S01_SH04_D01, () => { VOCompleteNum = 7; });

            while (VOCompleteNum != 7)
                yield return null;

            Debug.Log("Audio done");

            // Only the sprite renderer is turned off; the GameObject and any children stay active.
            Ava1.GetComponent<SpriteRenderer>().enabled = false;
            Ava2.SetActive(true);

            // Marker 6 comes after 7. This only works because VOCompleteNum holds 7 at this point,
            // so 6 still counts as a new value.
            ScriptPlayer.current.PlayDialogue(A05_S01_SH04_D02, () => { VOCompleteNum = 6; });

            while (VOCompleteNum != 6)
                yield return null;

            _6_Donder.Prime(() => { OrbClickNum = 6; });

            while (OrbClickNum != 6)
                yield return null;

            SceneD.SetActive(false);
            SceneE.SetActive(true);

            ScriptPlayer.current.PlayDialogue(A05_S01_SH05_D01, () => { VOCompleteNum = 8; });
            
            while (VOCompleteNum != 8)
                yield return null;

            _7_Kluis.Prime(() => { OrbClickNum = 7; });
            
            while (OrbClickNum != 7)
                yield return null;

            SceneE.SetActive(false);
            SceneF.SetActive(true);
            
            Computerhoofddraai.Play("draai");

            ScriptPlayer.current.PlayDialogue(A05_S01_SH06_D01, () => { VOCompleteNum = 9; });
            
            while (VOCompleteNum != 9)
                yield return null;

            _8_Computer.Prime(() => { OrbClickNum = 8; });
            
            while (OrbClickNum != 8)
                yield return null;

            // The coroutine ends after this request, so nothing else in the scene runs.
            GameMaster.current.NextScene();

            yield return null;
        }
    }
}
