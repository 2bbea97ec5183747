using System;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The servers game/getServers names: match-making servers to ping and the static URLs the def
    /// data is downloaded from.
    /// </summary>
    [Serializable]
    public class ServerListData
    {
        public ServerSettings[] matchMakingServers = new ServerSettings[0];
        public string[] staticUrls = new string[0];
    }

    [Serializable]
    public class GetServerListResponse : BaseServerResponse
    {
        public ServerListData serverData;
    }
}
