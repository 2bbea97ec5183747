namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The room a match is played in, copied out of the join response's RoomData table.
	/// </summary>
	public class PrincessRoomData
	{
		public ushort arenaId;
		public fb.eGameMode gameMode;

		public PrincessRoomData(fb.RoomData roomData)
		{
			arenaId = roomData.ArenaId;
			gameMode = roomData.GameMode;
		}
	}
}
