using System;
using UnityEngine;

namespace TriLib.Samples
{
	/// <summary>
	/// Represents a sample loading the "Bouncing.fbx" file from the Models folder.
	/// </summary>
	public class LoadSample : MonoBehaviour
	{
		/// <summary>
		/// Gets called at the first frame.
		/// </summary>
		protected void Start()
		{
			// The using block disposes the loader as soon as the synchronous load returns.
			using (var assetLoader = new AssetLoader())
			{
				try
				{
					//We'll set up an option to automatically rotate the asset
					var assetLoaderOptions = AssetLoaderOptions.CreateInstance();
					// Degrees about X, Y and Z, applied by the loader to the loaded model.
					assetLoaderOptions.RotationAngles = new Vector3(90, 180, 0);
					//Let's ensure the assets is loaded (and animated) when the LoadFromFile function returns.
					assetLoaderOptions.AutoPlayAnimations = true;
					//We can also ask to use the original position, rotation and scale instead of auto-fitting the asset into our scene.
					assetLoaderOptions.UseOriginalPositionRotationAndScale = true;
					//Let's load the "Bouncing.fbx" model asset.
					//We won't use the configs to get the loaded file path because it won't work with Android. Instead, we're gonna use this sample utility method to get it.
					var model = assetLoader.LoadFromFile(string.Format("{0}/Bouncing.fbx", TriLibProjectUtils.FindPathRelativeToProject("Models", "t:Model Bouncing")), assetLoaderOptions, null, null, null);
					//We'll shift it to the right for the visualization.
					model.transform.position = new Vector3(128, 0, 0);
				}
				catch (Exception exception)
				{
					// Any exception inside the block, including one from using the returned model,
					// is logged instead of stopping Start.
					Debug.LogError(exception.ToString());
				}
			}
		}
	}
}
