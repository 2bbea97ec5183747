using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A Spine animation event read into the game's terms: the event name as an
	/// eSpineAnimationEventType, its values, and the sound a Sound event names.
	/// </summary>
	public class ProcessedSpineEventData
	{
		public eSpineAnimationEventType type;
		public string name;
		public int intValue;
		public float floatValue;
		public string stringValue;
		/// <summary>
		/// For a Sound event: the event's int as an eSoundFXType, or else its string parsed as
		/// one. None for every other event.
		/// </summary>
		public eSoundFXType sound;
		public eSpineAnimationType animation;

		public static ProcessedSpineEventData FromEvent(Spine.Event e, eSpineAnimationType animation = eSpineAnimationType.None)
		{
			var data = new ProcessedSpineEventData
			{
				name = e.Data.Name,
				intValue = e.Int,
				floatValue = e.Float,
				stringValue = e.String,
				animation = animation,
				sound = eSoundFXType.None
			};

			eSpineAnimationEventType type;
			data.type = Enum.TryParse(data.name, true, out type) ? type : eSpineAnimationEventType.None;

			if (data.type == eSpineAnimationEventType.Sound)
			{
				eSoundFXType sound;
				if (data.intValue != 0)
				{
					data.sound = (eSoundFXType)data.intValue;
				}
				else if (!string.IsNullOrEmpty(data.stringValue) && Enum.TryParse(data.stringValue, true, out sound))
				{
					data.sound = sound;
				}
			}
			return data;
		}
	}
}
