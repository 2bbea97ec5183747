/*
 * Holds a yes/no prompt's four strings, one Action per answer and four flags; showExitButton and
 * tapDimToClose start true.
 */
using System;

namespace PRIDALIN.ArenaStars
{
	public class YesNoContent
	{
		public string title;
		public string message;
		public string yes;
		public string no;
		public Action yesCallback;
		public Action noCallback;
		public bool removeBackButtonMask;
		public bool removeProfileMask;
		public bool showExitButton = true;
		public bool tapDimToClose = true;
	}
}
