using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TriLib.Samples
{
	/// <summary>
	/// Represents a sample loading files from a user-select from the "Application.persistentDataPath"
	/// </summary>
	public class PersistentDataPathLoadSample : MonoBehaviour
	{
		/// <summary>
		/// The asset files from the persistent data path.
		/// </summary>
		private string[] _files;
		/// <summary>
		/// The currently loaded game object, so we can't load more than one at a time.
		/// </summary>
		private GameObject _loadedGameObject;

		/// <summary>
		/// Lists only the top level of the persistent data path, and only when Start runs. The
		/// filter is a string of "*ext;" entries, so a file matches only when "*" plus its
		/// extension plus ";" occurs in it.
		/// </summary>
		private void Start()
		{
			//Gets all the supported file types
			var filter = AssetLoaderBase.GetSupportedFileExtensions();
			//Gets all the files inside the persistent data path related to the supported file types.
			_files = Directory.GetFiles(Application.persistentDataPath, "*.*").Where(x => filter.Contains("*" + FileUtils.GetFileExtension(x) + ";")).ToArray();
		}
		
		private void OnGUI()
		{
			GUILayout.Label("Listing assets located at:");
			GUILayout.TextField(Application.persistentDataPath);
			//Lists all the files found with buttons
			foreach (var file in _files)
			{
				// Button returns true only on the click event, so each click starts one load even
				// though OnGUI runs several times per frame.
				if (GUILayout.Button(FileUtils.GetShortFilename(file), GUILayout.Width(Screen.width * 0.25f)))
				{
					using (var assetLoader = new AssetLoader())
					{
						// Destroying the previous model first keeps at most one loaded at a time.
						if (_loadedGameObject != null)
						{
							Destroy(_loadedGameObject);
						}
						//Loads the asset file.
						_loadedGameObject = assetLoader.LoadFromFile(file, null, gameObject, null, null);
						// Camera fitting is skipped when the load yields no object.
						if (_loadedGameObject != null)
						{
							//Fits the loaded GameObject into the main camera
							Camera.main.FitToBounds(_loadedGameObject.transform, 3f);
						}
					}
				}
			}
		}
	}
}
