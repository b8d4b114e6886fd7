using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// A singleton that provides access to the scene database, as well as to objects in the scene that might be accessed from elsewhere in the game.
    /// </summary>
    public class SceneInfo : MonoBehaviour
    {
        /// <summary>
        /// Set by whichever instance runs Awake last. SoundManager reads it in Start and on scene
        /// loads.
        /// </summary>
        public static SceneInfo Instance;

        public AudioClip AmbientClip;
        [FormerlySerializedAs("sceneDB")] public SceneDatabase SceneDB;
        [FormerlySerializedAs("appisode")] public int Appisode;
        [FormerlySerializedAs("idleTips")] public bool IdleTips = true;

        public bool SlideInInventory = true; //Used for NOT silding Inventory in Perdi Cell, Chef and Cinema scenes. 

        // Use this for initialization
        void Awake()
        {
            // Assigned in Awake so that Start methods, which run after every Awake in the scene,
            // already see it.
            Instance = this;
        }

        void Start()
        {
        }

        /// <summary>
        /// Throws if the active scene is missing from SceneDB or its XML name is not an integer.
        /// </summary>
        public int GetSceneNum()
        {
            var currentSceneXml = SceneDB.TranslateFromUnityToXML(SceneManager.GetActiveScene().name);

            return int.Parse(currentSceneXml);
        }
    }
}
