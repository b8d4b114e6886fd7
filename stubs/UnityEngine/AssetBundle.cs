// Stand-in for the Unity engine's AssetBundle. Its plain format is one scene path per line (lines
// starting with '#' are comments); the engine stand-in has no other assets to load from a bundle.
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private string[] _scenes = new string[0];

        internal static AssetBundle FromBytes(byte[] bytes) => new AssetBundle
        {
            _scenes = Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray()
        };

        public static AssetBundle LoadFromFile(string path)
        {
            if (File.Exists(path)) return FromBytes(File.ReadAllBytes(path));
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public string[] GetAllScenePaths() => _scenes.ToArray();
    }

}
