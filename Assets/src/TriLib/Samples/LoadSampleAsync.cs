using System;
using UnityEngine;

namespace TriLib.Samples
{
	/// <summary>
	/// Represents a sample loading the "Bouncing.fbx" file from the Models folder asynchronously.
	/// </summary>
	public class LoadSampleAsync : MonoBehaviour
	{
		/// <summary>
		/// Gets called at the first frame.
		/// </summary>
		protected void Start()
		{
			// Unlike the synchronous sample, LoadFromFile does not hand back the model here; the
			// callback below receives it once loading finishes.
			using (var assetLoader = new AssetLoaderAsync())
			{
				try
				{
					//We'll set up an option to automatically rotate the asset
					var assetLoaderOptions = AssetLoaderOptions.CreateInstance();
					// Degrees about X, Y and Z, applied by the loader to the loaded model.
					assetLoaderOptions.RotationAngles = new Vector3(90, 180, 0);
					//Let's ensure the assets is animated once it is loaded.
					assetLoaderOptions.AutoPlayAnimations = true;
					//We can also ask to use the original position, rotation and scale instead of auto-fitting the asset into our scene.
					assetLoaderOptions.UseOriginalPositionRotationAndScale = true;
					//Let's load the "Bouncing.fbx" model asset.
					//We won't use the configs to get the loaded file path because it won't work with Android. Instead, we're gonna use this sample utility method to get it.
					assetLoader.LoadFromFile(string.Format("{0}/Bouncing.fbx", TriLibProjectUtils.FindPathRelativeToProject("Models", "t:Model Bouncing")),
						assetLoaderOptions,
						null,
						(loadedGameObject) =>
						{
							//We'll shift it to the right for the visualization.
							loadedGameObject.transform.position = new Vector3(128, 0, 0);
						},
						null,
						null);
				}
				catch (Exception exception)
				{
					// Logs exceptions raised while the load is being set up in Start.
					Debug.LogError(exception.ToString());
				}
			}
		}
	}
}
