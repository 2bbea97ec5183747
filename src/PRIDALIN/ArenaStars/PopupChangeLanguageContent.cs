using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Data for the language picker; callback runs after a language has been chosen and saved.
	/// </summary>
	public class PopupChangeLanguageContent
	{
		public Action callback;
	}
}
