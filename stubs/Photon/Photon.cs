// Stand-in for the Photon client (ExitGames.Client.Photon): event data and a peer whose server is the
// in-process game-server stand-in (GameServer.cs beside this file).
using System.Collections.Generic;
using GameServerStandIn;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public interface IPhotonPeerListener
    {
        void OnEvent(EventData eventData);
    }

    public class PhotonPeer
    {
        readonly IPhotonPeerListener listener;
        public string ServerAddress { get; private set; }

        public PhotonPeer(IPhotonPeerListener listener)
        {
            this.listener = listener;
        }

        public bool Connect(string serverAddress, string applicationName)
        {
            ServerAddress = serverAddress;
            return true;
        }

        public void Disconnect()
        {
            ServerAddress = null;
        }

        public bool SendOperation(byte operationCode, Dictionary<byte, object> parameters)
        {
            if (ServerAddress == null) return false;
            GameServer.Receive(parameters);
            return true;
        }

        /// <summary>Delivers the events the server has pushed since the last call.</summary>
        public void Service()
        {
            while (ServerAddress != null && GameServer.Pending.Count > 0) listener.OnEvent(GameServer.Pending.Dequeue());
        }
    }
}
