// Stand-in for the game server: it runs no game rules. It records every operation it receives and
// pushes the events it is given, with their values' exact types, to the connected client.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace GameServerStandIn
{
    public static class GameServer
    {
        /// <summary>The parameters of each operation received, in order.</summary>
        public static readonly List<Dictionary<byte, object>> Operations = new List<Dictionary<byte, object>>();
        internal static readonly Queue<EventData> Pending = new Queue<EventData>();
        public static event Action<Dictionary<byte, object>> OperationReceived;

        public static void Push(byte code, Dictionary<byte, object> parameters)
        {
            Pending.Enqueue(new EventData { Code = code, Parameters = parameters });
        }

        internal static void Receive(Dictionary<byte, object> parameters)
        {
            Operations.Add(parameters);
            OperationReceived?.Invoke(parameters);
        }

        public static void Reset()
        {
            Operations.Clear();
            Pending.Clear();
        }
    }
}
