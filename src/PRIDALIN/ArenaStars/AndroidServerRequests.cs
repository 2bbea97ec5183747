/*
 * Serializable request and response payloads for the game server's Android account, login,
 * account-creation and purchase-verification calls. JsonUtility maps their public fields to and
 * from JSON. Requests extend BaseServerRequest, or AuthenticatedServerRequest for link and unlink.
 * Responses extend BaseServerResponse, whose success flag the callers check before reading the
 * other fields.
 */
using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class AndroidLinkAccountRequest : AuthenticatedServerRequest
	{
		public string guid;
		public string googlePlayId;
	}

	[Serializable]
	public class AndroidLinkAccountResponse : BaseServerResponse
	{
		/// <summary>
		/// True when the Google Play id is already tied to another account; returned beside success
		/// to the link caller.
		/// </summary>
		public bool platformIdInUse;
	}

	[Serializable]
	public class AndroidUnlinkAccountRequest : AuthenticatedServerRequest
	{
		public string guid;
		public string googlePlayId;
	}

	[Serializable]
	public class AndroidUnlinkAccountResponse : BaseServerResponse
	{
	}

	[Serializable]
	public class AndroidCheckForAccountRequest : BaseServerRequest
	{
		public string googlePlayId;
	}

	[Serializable]
	public class AndroidCheckForAccountResponse : BaseServerResponse
	{
		/// <summary>
		/// When false, the caller ignores guid and playerData and reports null data and an empty
		/// guid.
		/// </summary>
		public bool foundAccount;
		public string guid;
		public PlayerClientData playerData;
	}

	[Serializable]
	public class AndroidLoadPlayerRequest : BaseServerRequest
	{
		public string guid;
	}

	[Serializable]
	public class AndroidLoadPlayerResponse : BaseServerResponse
	{
		public bool notFound;
		public PlayerClientData playerData;
	}

	[Serializable]
	public class AndroidCreateAccountRequest : BaseServerRequest
	{
		public string guid;
		public string googlePlayId;
		public string name;
		public ArenaStarPlayerSettings settings;
		public long tutorialId;
	}

	[Serializable]
	public class AndroidCreateAccountResponse : BaseServerResponse
	{
		/// <summary>
		/// Either alreadyExists or a non-empty nameErrorToken makes the client discard playerData.
		/// </summary>
		public bool alreadyExists;
		public PlayerClientData  playerData;
		public string guid;
		public string nameErrorToken;
	}

	[Serializable]
	public class AndroidVerifyPurchasePayloadRequest : BaseServerRequest
	{
		/// <summary>
		/// Filled from the logged-in player's id.
		/// </summary>
		public uint pId;
		public string json;
		public string signature;
	}

	[Serializable]
	public class AndroidVerifyPurchasePayloadResponse : BaseServerResponse
	{
		public PurchaseResult purchaseResult;
	}

	/// <summary>
	/// Parsed from the store's purchase payload string; its two fields are copied into the verify
	/// request.
	/// </summary>
	[Serializable]
	public class AndroidPurchasePayload
	{
		public string json;
		public string signature;
	}
}
