/*
 * Message and error codes with fixed underlying types: NMatchError is a ushort, and NetMessageType
 * is a byte, which caps message codes at 255. Only NONE is given a value explicitly, so each later
 * value equals its position.
 */
namespace PRIDALIN.ArenaStars.fb
{
	//===============================================================================================//
	public enum NMatchError : ushort
	{
		/// <summary>
		/// None is 0, Ping is 1 and ServersDown is 5, all in declaration order.
		/// </summary>
		None,
		Ping,
		Handshake,
		Join,
		VersionMismatch,
		ServersDown
	}
	//===============================================================================================//
	public enum NetMessageType : byte
	{
		NONE = 0,
		/// <summary>
		/// NetMatchErrorResponse is 1 and DebugDataMessage is 32, so inserting a type renumbers
		/// every type after it.
		/// </summary>
		NetMatchErrorResponse,
		NetMatchPingRequest,
		NetMatchPingResponse,
		NetMatchChallengeRequest,
		NetMatchChallengeResponse,
		NetMatchConnectionAccepted,
		NetMatchMatchMakingCriteria,
		NetMatchNumSearchingUpdate,
		NetMatchStartAiMatchRequest,
		NetMatchLeaveMatchMakingRequest,
		NetMatchLeaveMatchMakingResponse,
		NetMatchPracticeRequest,
		KeyExchangeMatchServerKey,
		KeyExchangeMultiServerKey,
		NetMatchRoomReserveRequest,
		NetMatchRoomReserveResponse,
		NetMatchRoomReadyRequest,
		NetMatchRoomReadyResponse,
		NetMatchJoinReservedRoomRequest,
		NetMatchJoinReservedRoomResponse,
		NetMultiJoinRoomRequest,
		NetMultiJoinRoomResponse,
		NetMultiRejoinRoomRequest,
		NetMultiRejoinRoomResponse,
		NetMultiServerHeartbeat,
		ClientReadyRequest,
		GameInput,
		GameUpdate,
		GameResult,
		GameDebug,
		SummonTeamFighterResponse,
		DebugDataMessage
	};
	//===============================================================================================//
}
//===============================================================================================//
