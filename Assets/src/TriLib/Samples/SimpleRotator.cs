using UnityEngine;

namespace TriLib.Samples
{
	/// <summary>
	/// Rotates a game object.
	/// </summary>
	public class SimpleRotator : MonoBehaviour
	{
		// Update is called once per frame
		protected void Update()
		{
			// Ten degrees per second about X and Y, independent of frame rate.
			this.transform.Rotate(-10 * Time.deltaTime, -10 * Time.deltaTime, 0f);
		}
	}
}
