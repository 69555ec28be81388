using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TriLib.Samples
{
	/// <summary>
	/// Represents a file text component.
	/// </summary>
	public class FileText : MonoBehaviour, ISelectHandler
	{
		/// <summary>
		/// Gets how much is the Text property.
		/// </summary>
		/// <returns>Retrieves the text from the Text component.</returns>
		public string Text
		{
			// Looks up the Text component on every access, so this object must carry a Text
			// component.
			get
			{
				var text = GetComponent<Text>();
				return text.text;
			}
			set
			{
				var text = GetComponent<Text>();
				text.text = value;
			}
		}

		/// <summary>
		/// The type of item being represented by this object instance.
		/// </summary>
		public ItemType ItemType { get; set; }

		/// <summary>
		/// Gets called when the text is selected.
		/// </summary>
		public void OnSelect(BaseEventData eventData)
		{
			// Passes this entry's type and label to the dialog singleton whenever the entry gains
			// selection.
			FileOpenDialog.Instance.HandleEvent(ItemType, Text);
		}
	}
}
