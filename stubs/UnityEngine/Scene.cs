// Stand-in for the Unity engine's scene components and input: ParticleSystem, Collider and
// BoxCollider, Renderer and SpriteRenderer, orthographic Camera, Input (the pointer the host moves)
// and TextAsset. Nothing is drawn or simulated beyond the state the scripts read.
using System;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;

        public float startSize = 1f;

        public bool isPlaying => _playing && gameObject.activeInHierarchy;

        public void Play() => _playing = true;

        public void Play(bool withChildren)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) system._playing = true;
        }

        public void Stop() => _playing = false;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [NonSerialized] private Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// This takes the first enabled Camera found, whatever its tag, unlike Unity, which returns
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        /// <summary>
        /// The camera's rotation is ignored and an orthographic projection is always used, unlike
        /// Unity, where both the rotation and the projection enter the result.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            var origin = transform.position;
            return new Vector3(origin.x + (position.x - 0.5f) * 2 * orthographicSize * aspect,
                origin.y + (position.y - 0.5f) * 2 * orthographicSize, origin.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            var origin = transform.position;
            return new Vector3(((position.x - origin.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - origin.y) / (2 * orthographicSize) + 0.5f) * Screen.height, position.z - origin.z);
        }
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public enum KeyCode
    {
        Space
    }

    /// <summary>The pointer and the device tilt the host sets; there is no keyboard, so no key is ever down.</summary>
    public static class Input
    {
        internal static Vector3 Pointer;

        internal static Vector3 Acceleration;

        public static Vector3 mousePosition => Pointer;

        public static Vector3 acceleration => Acceleration;

        public static bool GetKeyDown(KeyCode key) => false;

        /// <summary>
        /// No touch is ever reported here, unlike Unity on a touch device.
        /// </summary>
        public static int touchCount => 0;

        public static Touch[] touches => new Touch[0];
    }

    /// <summary>Assets the host registered by path (Host.AddResource); any other path loads null.</summary>
    public static class Resources
    {
        internal static readonly System.Collections.Generic.Dictionary<string, Object> Assets = new System.Collections.Generic.Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Assets.TryGetValue(path, out var asset) ? asset as T : null;
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text => _text;
    }
}
