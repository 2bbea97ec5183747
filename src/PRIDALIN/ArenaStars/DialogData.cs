namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One line of a tutorial dialogue: the localization token of its text and the sound that
	/// plays when it appears (None for silence).
	/// </summary>
	public class DialogData
	{
		public string token;
		public eSoundFXType sound;

		public DialogData(string token, eSoundFXType sound = eSoundFXType.None)
		{
			this.token = token;
			this.sound = sound;
		}
	}
}
