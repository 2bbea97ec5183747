using System;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One match-making server as game/getServers lists it.
    /// </summary>
    [Serializable]
    public class ServerSettings
    {
        public string serverAddress;
        public int serverPort;
    }
}
