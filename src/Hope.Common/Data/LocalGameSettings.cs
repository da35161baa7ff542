using System;
using System.IO;
using Newtonsoft.Json;

namespace Hope.Common.Data
{
    /// <summary>The client's settings, from LocalGameSettings.json beside the program.</summary>
    public class LocalGameSettings
    {
        /// <summary>The game web API's base address.</summary>
        public string ApiServer;
        /// <summary>The game server's address, host:port.</summary>
        public string GameServer;
        public int MajorVersion;
        public int MinorVersion;
        public int BuildVersion;
        /// <summary>Whether this build offers paid items.</summary>
        public bool CanPay;

        public string ToVersionString()
        {
            return string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion);
        }

        public static LocalGameSettings Load()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "LocalGameSettings.json");
            return JsonConvert.DeserializeObject<LocalGameSettings>(File.ReadAllText(path));
        }
    }
}
