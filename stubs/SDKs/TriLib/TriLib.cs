// Stand-in for TriLib 1.x (runtime model importer) and the helpers its samples use. There is no importer
// here: loading a file that exists gives an empty GameObject named after it (under the wrapper object if one
// is given); a missing file throws FileNotFoundException, as a failed import reports.
using System;
using System.IO;
using UnityEngine;

namespace TriLib
{
    public delegate void ObjectLoadedHandle(GameObject loadedGameObject);

    public delegate byte[] LoadTextureDataCallback(string path, string basePath);

    public class AssetLoaderOptions : ScriptableObject
    {
        public Vector3 RotationAngles;
        public bool AutoPlayAnimations;
        public bool UseOriginalPositionRotationAndScale;

        public static AssetLoaderOptions CreateInstance()
        {
            return ScriptableObject.CreateInstance<AssetLoaderOptions>();
        }
    }

    public class AssetLoaderBase : IDisposable
    {
        public static string GetSupportedFileExtensions()
        {
            return "*.fbx;*.obj;*.dae;*.gltf;*.glb;*.3ds;*.stl;*.ply;";
        }

        protected static GameObject Load(string filename, GameObject wrapperGameObject)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                throw new FileNotFoundException("TriLib: file not found", filename);
            }
            var model = new GameObject(Path.GetFileNameWithoutExtension(filename));
            if (wrapperGameObject != null)
            {
                model.transform.SetParent(wrapperGameObject.transform, false);
            }
            return model;
        }

        public void Dispose()
        {
        }
    }

    public class AssetLoader : AssetLoaderBase
    {
        public GameObject LoadFromFile(string filename, AssetLoaderOptions options = null, GameObject wrapperGameObject = null, string basePath = null, LoadTextureDataCallback loadTextureDataCallback = null)
        {
            return Load(filename, wrapperGameObject);
        }
    }

    public class AssetLoaderAsync : AssetLoaderBase
    {
        public void LoadFromFile(string filename, AssetLoaderOptions options = null, GameObject wrapperGameObject = null, ObjectLoadedHandle onAssetLoaded = null, string basePath = null, LoadTextureDataCallback loadTextureDataCallback = null)
        {
            var model = Load(filename, wrapperGameObject);
            onAssetLoaded?.Invoke(model);
        }
    }

    public static class FileUtils
    {
        public static string GetFileExtension(string filename)
        {
            return Path.GetExtension(filename).ToLowerInvariant();
        }

        public static string GetShortFilename(string filename)
        {
            return Path.GetFileName(filename);
        }
    }

    // Editor helper in TriLib; on a player it resolves the directory under Application.dataPath.
    public static class TriLibProjectUtils
    {
        public static string FindPathRelativeToProject(string directory, string filter)
        {
            return Path.Combine(Application.dataPath, directory);
        }
    }

    public static class CameraExtensions
    {
        // Moves the camera back along its view direction to look at the object from the given distance.
        public static void FitToBounds(this Camera camera, Transform transform, float distance)
        {
            camera.transform.position = transform.position - camera.transform.forward * distance;
        }
    }
}

namespace TriLib.Samples
{
    public enum ItemType { ParentDirectory, Directory, File }

    // Stand-in for the TriLib sample file browser: keeps the directory and file the user picked.
    public class FileOpenDialog : MonoBehaviour
    {
        public static FileOpenDialog Instance { get; private set; }

        public string Directory;
        public string Filename;

        void Awake()
        {
            Instance = this;
        }

        public void HandleEvent(ItemType itemType, string filename)
        {
            string directory = string.IsNullOrEmpty(Directory) ? Application.persistentDataPath : Directory;
            switch (itemType)
            {
                case ItemType.ParentDirectory:
                    Directory = Path.GetDirectoryName(directory) ?? directory;
                    break;
                case ItemType.Directory:
                    Directory = Path.Combine(directory, filename);
                    break;
                default:
                    Filename = Path.Combine(directory, filename);
                    break;
            }
        }
    }
}
