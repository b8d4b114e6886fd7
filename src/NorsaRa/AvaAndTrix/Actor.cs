/*
 * Keeps a static directory that maps actor names to live Actor components, so dialogue code can
 * route speech and input prompts by name alone. Speak hands text, background and anchor position
 * to GUIFunctions, while AwaitInput attaches a particle marker to the actor until it is clicked,
 * the scene reloads or the actor is disabled. A click forwards the actor's name to each dialogue
 * manager whose Instance is set, and each manager decides whether it was expecting that actor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// OnMouseDown only fires on an object with a collider, so a BoxCollider is required.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class Actor : MonoBehaviour
    {
        //Assignables:
        [FormerlySerializedAs("ActorName")] [SerializeField] private string _actorName         = "actor";
        /// <summary>
        /// Passed unchanged to GUIFunctions.DisplayDialogue every time this actor speaks.
        /// </summary>
        public                                                      Sprite DialogueBackground;
        /// <summary>
        /// The dialogue is placed at this transform's position; if it is left unassigned, Start
        /// falls back to the first child, which must then exist.
        /// </summary>
        public                                                      Transform TextPosition;
        /// <summary>
        /// Multiplies the marker's particle start size; the default of 1 keeps the prefab's size,
        /// and 2 turns a 0.5 start size into 1.
        /// </summary>
        [SerializeField]                    private                 float _inputParticleScaleMultiplier = 1;
    
        //Private stuff:
        static                           private Dictionary<string, Actor> _actorDirectory;
        /// <summary>
        /// At most one marker per actor; AwaitInput destroys the old one before making a new one.
        /// </summary>
        private                                  GameObject       _inputParticleInstance;
        /// <summary>
        /// Lets a replacement instance with the same name take over a pending prompt when it
        /// registers.
        /// </summary>
        private                                  bool             _awaitingInput;
        
        private void Awake()
        {
            // Reregister input for new, potentially not disabused (:p) instance. ForceRegister runs
            // this again, so the handler is removed first to stay subscribed once.
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneLoaded += SceneLoaded;
            
            // The directory is static, so it is shared by every actor and survives scene loads;
            // the first Awake creates it.
            if (_actorDirectory == null)
            {
                _actorDirectory = new Dictionary<string, Actor>();
            }

            if (_actorDirectory.ContainsKey(_actorName))
            {
                // A pending prompt on the old entry is rebuilt on this instance before it replaces
                // that entry.
                if (_actorDirectory[_actorName]._awaitingInput)
                {
                    AwaitInput();
                }
                // The latest registration for a name wins, so Speak and AwaitInput reach the
                // newest instance.
                _actorDirectory[_actorName] = this;
            }
            else
            {
                _actorDirectory.Add(_actorName, this);
            }
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            // A replacement that took over the name keeps its entry.
            if (_actorDirectory.ContainsKey(_actorName) && _actorDirectory[_actorName] == this)
            {
                _actorDirectory.Remove(_actorName);
            }
        }

        private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
        {
            // A scene load cancels any prompt left over from the previous scene.
            _awaitingInput = false;
            if (_inputParticleInstance)
            {
                Destroy(_inputParticleInstance);
            }
        }

        void Start()
        {
            if (TextPosition == null)
            {
                TextPosition = transform.GetChild(0);
            }
        }

        void OnMouseDown()
        {
            if (DialogueManager_1.Instance != null)
            {
                // Input is sent to each manager whose Instance is set; this code does not read
                // their return values.
                DialogueManager_1.Instance.Input(_actorName);
            }
            if (DialogueManager_2.Instance != null)
            {
                DialogueManager_2.Instance.Input(_actorName);
            }
            if (DialogueManager_3.Instance != null)
            {
                DialogueManager_3.Instance.Input(_actorName);
            }
            // The marker is removed on any click, whether or not a manager accepted it.
            Destroy(_inputParticleInstance);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position, 0.2f);
        }

        void OnDisable()
        {
            if (_inputParticleInstance)
            {
                Destroy( _inputParticleInstance);
            }
        }

        public static void Speak(string actor, string text, float duration)
        {
            // An unknown name logs an error plus every registered name between asterisks, so stray
            // spaces in a name show up.
            if (_actorDirectory.ContainsKey(actor))
            {
                _actorDirectory[actor].Speak(text, duration);
            }
            else
            {
                Debug.LogError("No such actor found. *" + actor + "*");
                foreach (string s in _actorDirectory.Keys)
                {
                    Debug.Log("found actor: *" + s + "*");
                }
            }
        }

        /// <summary>
        /// Reruns Awake: it resubscribes to scene loads without doubling the handler and makes this
        /// instance the entry for its name.
        /// </summary>
        public void ForceRegister()
        {
            Awake();
        }
        
        public static void AwaitInput(string actor)
        {
            if (_actorDirectory.ContainsKey(actor))
            {
                _actorDirectory[actor].AwaitInput();
            }
            else
            {
                Debug.LogError("No such actor found. *" + actor + "*");
                foreach (string s in _actorDirectory.Keys)
                {
                    Debug.Log("found actor: *" + s + "*");
                }
            }
        }

        private void Speak(string text, float duration)
        {
            GUIFunctions.Instance.DisplayDialogue(text, duration, DialogueBackground, TextPosition.transform.position);
        }
        
        /// <summary>
        /// The marker is parented to the actor so it follows it and is destroyed along with it.
        /// </summary>
        private void AwaitInput()
        {
            Debug.Log("Awaiting input: " + _actorName);
            _awaitingInput = true;
            if (_inputParticleInstance)
            {
                Destroy(_inputParticleInstance);
            }
            _inputParticleInstance = Instantiate(GUIFunctions.Instance.InputParticle);
            _inputParticleInstance.transform.position = transform.position;
            _inputParticleInstance.transform.SetParent(transform);
            // The scale is applied to the copy, so the shared prefab keeps its size.
            _inputParticleInstance.GetComponent<ParticleSystem>().startSize *= _inputParticleScaleMultiplier;
        }
    }
}
