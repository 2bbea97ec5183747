using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    public partial class TTServerConnection
    {
        /// <summary>
        /// Connects to the server FindBestServerFromPing picked (bestServerIndex) and starts
        /// match-making there under the given room name. A host not made yet gets the channel
        /// limit given.
        /// </summary>
        public void ConnectToBestServer(List<ServerSettings> servers, string roomHash, int channelLimit)
        {
            ServerList = servers;
            roomName = roomHash ?? string.Empty;

            if (_host == null)
            {
                _host = ENetHost.CreateClient(MAX_PEERS, Math.Max(1, channelLimit));
            }

            SetState(new ConnectToMatchServerState());
        }
    }
}
