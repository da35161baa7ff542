// Stand-in for the LeanCloud SDK and its cloud: a small working replacement, in memory, over the data
// in LeanCloudData.json beside it (app_config rows, users with nicknames and world scores). Queries and
// leaderboard rankings are computed for real; the cloud function GetAdValue, the game's own backend,
// answers the ad points the data holds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LeanCloud
{
    public class LCException : Exception
    {
        public int Code { get; }

        public LCException(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}

namespace LeanCloud.Storage
{
    public class LCObject
    {
        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public object this[string key]
        {
            get => data.TryGetValue(key, out object value) ? value : null;
            set => data[key] = value;
        }
    }

    public class LCUser : LCObject
    {
        internal readonly Dictionary<string, double> statistics = new Dictionary<string, double>();

        public string Username => (string)this["username"];

        /// <summary>Signs in with a TapTap account: its own user, made on its first sign-in.</summary>
        public static Task<LCUser> LoginWithTapTap(string accessToken, string macKey)
        {
            var user = LCStore.Users.FirstOrDefault(u => (string)u["taptap"] == accessToken);
            if (user == null)
            {
                user = new LCUser();
                user["username"] = "tap_" + (LCStore.Users.Count + 1);
                user["taptap"] = accessToken;
                LCStore.Users.Add(user);
            }
            return Task.FromResult(user);
        }
    }

    public class LCQuery<T> where T : LCObject
    {
        readonly string className;
        readonly List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();

        public LCQuery(string className)
        {
            this.className = className;
        }

        public LCQuery<T> WhereEqualTo(string key, object value)
        {
            conditions.Add(new KeyValuePair<string, object>(key, value));
            return this;
        }

        public Task<T> First() =>
            Task.FromResult(LCStore.Table(className).OfType<T>().FirstOrDefault(o => conditions.All(c => Equals(o[c.Key], c.Value))));
    }

    public static class LCCloud
    {
        public static bool IsProduction;

        public static Task<Dictionary<string, object>> Run(string name, Dictionary<string, object> parameters = null)
        {
            if (name != "GetAdValue") return Task.FromException<Dictionary<string, object>>(new LCException(404, "no cloud function " + name));
            return Task.FromResult(new Dictionary<string, object> { ["result"] = LCStore.AdPoints });
        }
    }

    public class LCRanking
    {
        public int Rank { get; internal set; }
        public double Value { get; internal set; }
        public LCUser User { get; internal set; }
        public string StatisticName { get; internal set; }
    }

    public class LCLeaderboard
    {
        readonly string statisticName;

        LCLeaderboard(string statisticName)
        {
            this.statisticName = statisticName;
        }

        public static LCLeaderboard CreateWithoutData(string statisticName, string memberType = "_User") => new LCLeaderboard(statisticName);

        /// <summary>
        /// The ranking, highest value first, ranks from 0: `limit` rows centred on aroundUser when
        /// that user is ranked, else from `skip`.
        /// </summary>
        public Task<ReadOnlyCollection<LCRanking>> GetResults(LCUser aroundUser = null, int version = -1, int skip = 0, int limit = 10, List<string> keys = null)
        {
            var ranked = LCStore.Users.Where(u => u.statistics.ContainsKey(statisticName))
                .OrderByDescending(u => u.statistics[statisticName]).ThenBy(u => u.Username)
                .Select((u, i) => new LCRanking { Rank = i, Value = u.statistics[statisticName], User = u, StatisticName = statisticName })
                .ToList();
            int around = ranked.FindIndex(r => r.User == aroundUser);
            int start = around < 0 ? skip : Math.Max(0, Math.Min(around - limit / 2, ranked.Count - limit));
            return Task.FromResult(ranked.Skip(start).Take(limit).ToList().AsReadOnly());
        }

        /// <summary>Adds each value to the user's statistic of that name: the boards sum what they are sent.</summary>
        public static Task UpdateStatistics(LCUser user, Dictionary<string, double> statistics)
        {
            foreach (var statistic in statistics)
            {
                user.statistics.TryGetValue(statistic.Key, out double value);
                user.statistics[statistic.Key] = value + statistic.Value;
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>The cloud's data, loaded from LeanCloudData.json.</summary>
    public static class LCStore
    {
        static List<LCObject> appConfig;
        internal static List<LCUser> Users;
        internal static int AdPoints;

        static LCStore()
        {
            Reset();
        }

        /// <summary>Loads the shipped data again, as a fresh cloud.</summary>
        public static void Reset()
        {
            var json = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LeanCloudData.json")));
            appConfig = json["app_config"].Select(row => Load(new LCObject(), (JObject)row)).ToList();
            Users = json["_User"].Select(row =>
            {
                var user = Load(new LCUser(), (JObject)row);
                user.statistics["world"] = (double)row["world"];
                user.data.Remove("world");
                return user;
            }).ToList();
            AdPoints = (int)json["GetAdValue"];
        }

        static T Load<T>(T target, JObject row) where T : LCObject
        {
            foreach (var property in row.Properties()) target[property.Name] = ((JValue)property.Value).Value;
            return target;
        }

        internal static IEnumerable<LCObject> Table(string className) => className == "_User" ? Users : className == "app_config" ? appConfig : Enumerable.Empty<LCObject>();
    }
}
