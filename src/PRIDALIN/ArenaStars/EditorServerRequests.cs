/*
 * Serializable editor variants of the load-player and create-account messages, like the Android
 * ones but with no Google Play id.
 */
using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class EditorLoadPlayerRequest : BaseServerRequest
	{
		public string guid;
	}

	[Serializable]
	public class EditorLoadPlayerResponse : BaseServerResponse
	{
		public bool notFound;
		public PlayerClientData  playerData;
	}

	[Serializable]
	public class EditorCreateAccountRequest : BaseServerRequest
	{
		public string guid;
		public string name;
		public ArenaStarPlayerSettings settings;
		public long tutorialId;
	}
}
