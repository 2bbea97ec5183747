using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Data for a message popup with one button. By default the button shows, closes the popup
	/// after its callback, and the close button and Escape also close it.
	/// </summary>
	public class PopupDialogueContent
	{
		public string title;
		public string message;
		public string buttonText;
		public Action buttonCallback;
		public bool showButton = true;
		public bool showCloseButton = true;
		public bool canCloseWithEscape = true;
		public bool closeAfterClick = true;
	}
}
