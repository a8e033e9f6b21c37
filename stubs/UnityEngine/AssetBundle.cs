// Stand-in for UnityEngine.AssetBundle: no bundle format is read here; a missing file loads as null, a present one holds no assets.
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;

        public T LoadAsset<T>(string name) where T : Object => null;

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
