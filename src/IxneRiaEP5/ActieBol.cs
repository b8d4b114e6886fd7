/*
 * A clickable orb stays hidden until Prime hands it an action, and a click while it is primed runs
 * that action once and hides the orb again. Prime and UnPrime also report the orb's state to
 * DonderSpeaker, which plays its orb line on clicks while the orb is up.
 */
using UnityEngine;

namespace IxneRiaEP5
{
    public class ActieBol : MonoBehaviour
    {
        ParticleSystem ps;
        BoxCollider col;
        bool actief = false;
        System.Action TriggerAction;
        bool Initialized = false;

        // Use this for initialization
        void Awake()
        {
            // Awake does not run while the object is inactive, so Prime, UnPrime and OnMouseDown
            // also call Initialize, and the flag limits it to one run.
            if (!Initialized)
                Initialize();
        }

        void Initialize()
        {
            //get references
            ps = GetComponent<ParticleSystem>();
            col = GetComponent<BoxCollider>();

            //disable
            ps.Stop();
            col.enabled = false;
            Initialized = true;
            // Hides the orb at start. When Initialize runs from Prime, the SetActive(true) that
            // follows triggers Awake, which then skips because Initialized is already set.
            gameObject.SetActive(false);
        }

        private void OnMouseDown()
        {
            if (!Initialized)
                Initialize();

            if (!actief)
                return;

            //invoke then deactivate
            TriggerAction.Invoke();
            // UnPrime also tells DonderSpeaker the orb is gone, so clicks on Donder go back to the
            // normal line.
            UnPrime();
        }

        public void Prime(System.Action triggerAction)
        {
            if (!Initialized)
                Initialize();

            gameObject.SetActive(true);

            TriggerAction = triggerAction;
            actief = true;
            col.enabled = true;
            ps.Play(true);
            DonderSpeaker.current.SetOrbActive(true);
        }

        public void UnPrime()
        {
            if (!Initialized)
                Initialize();

            TriggerAction = null;
            actief = false;
            col.enabled = false;
            ps.Stop();
            gameObject.SetActive(false);
            DonderSpeaker.current.SetOrbActive(false);
        }
    }
}
