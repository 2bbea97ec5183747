namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// What TTServerConnection.OnServerEvent reports to the game and its screens.
    /// </summary>
    public enum eServerConnectionEvent
    {
        Connect,
        ConnectTimeout,
        Disconnect,
        FailedToConnect,
        LeftMatchMaking,
        VersionMismatch
    }

    /// <summary>
    /// A connection state's own phase. Declared in connection order: the states time out every
    /// phase from Connecting up to ChallengeResponse by comparing values.
    /// </summary>
    public enum eServerConnectionState
    {
        Disconnected,
        Connecting,
        ConnectionRequest,
        ChallengeResponse,
        Connected,
        Disconnecting
    }

    /// <summary>
    /// The ENet channels a connection reserves. Messages go on Reliable (channel 0).
    /// </summary>
    public enum NetReservedChannelIndex
    {
        Reliable = 0,
        UnreliableSequenced = 1
    }

    /// <summary>
    /// The first byte of a frame packet (the payload of a GameUpdate message).
    /// </summary>
    public enum ePacketTypes : byte
    {
        None = 0,
        GameUpdate = 1
    }
}
