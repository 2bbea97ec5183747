using System;
using System.Collections.Generic;

/// <summary>
/// A request to the web API. TinyApiServer fills the routing fields and stamps the id and version
/// when it sends it; the callbacks stay on the client.
/// </summary>
[Serializable]
public class BaseServerRequest
{
	public int requestId;
	public string version;
	public string function;
	public string endpoint;
	[NonSerialized] public string url;
	[NonSerialized] public Action<string> completeCallback;
	[NonSerialized] public Action<string> errorCallback;
}

/// <summary>
/// A request made for a signed-in player; TinyApiServer adds the player's id and session token.
/// </summary>
[Serializable]
public class AuthenticatedServerRequest : BaseServerRequest
{
	public uint playerId;
	public string authToken;
}

/// <summary>
/// What every reply carries: the server's time, the times of a planned maintenance or new version
/// (-1 when none is planned) and, when the session token was rotated, the new one.
/// </summary>
[Serializable]
public class BaseServerResponse
{
	public bool success;
	public int serverTime;
	public int maintenanceStartUnixTime = -1;
	public int newVersionStartUnixTime = -1;
	public string newAuthToken;
}

/// <summary>
/// The flags of a reply that replaces the normal answer: maintenance, high load, an outdated
/// client, an error, an expired session or a ban.
/// </summary>
[Serializable]
public class SpecialCaseServerResponse : BaseServerResponse
{
	public bool inMaintenance;
	public bool highLoad;
	public bool versionMismatch;
	public string currentServerVersion;
	public bool error;
	/// <summary>
	/// When set, message is a localization token rather than text.
	/// </summary>
	public bool localizedMessage;
	public string message;
	public bool invalidSession;
	public bool banned;
	public int bannedPlayerId;
}

/// <summary>
/// How the game hears of the web API's special replies.
/// </summary>
public interface ITinyApiServerCallbacks
{
	void VersionMismatchCallback(string version);
	void ServerErrorCallback(SpecialCaseServerResponse specialResponse);
	void InvalidSessionCallback();
	void HighLoadCallback();
	void InMaintenanceModeCallback();
	void SetMaintenanceModeTime(int maintenanceModeUnixStartTime);
	void SetNewVersionTime(int newVersionUnixStartTime);
	void Banned(int playerId);
}

/// <summary>
/// A finding of the checks run over loaded data.
/// </summary>
public class TinyDataMessage
{
	public string message;

	public TinyDataMessage(string message)
	{
		this.message = message;
	}

	public virtual bool IsError
	{
		get { return false; }
	}

	public override string ToString()
	{
		return message;
	}
}

public class TinyDataErrorMessage : TinyDataMessage
{
	public TinyDataErrorMessage(string message) : base(message)
	{
	}

	public override bool IsError
	{
		get { return true; }
	}
}
